/*
 * Two Subject subclasses pass input on to observers: TruckSign relays a child UIButton press and
 * sends itself, and AnimationEventTrigger relays an animation event and sends its ID.
 */
using UnityEngine;

public class TruckSign : Subject {
  #region members
  private UIButton m_Button;
  #endregion

  #region MonoBehaviour functions
  private void Awake() {
    m_Button = GetComponentInChildren<UIButton>();
    if(m_Button != null) {
      m_Button.ButtonFiredResponse += OnButtonFired;
    }
  }

  /// <summary>
  /// Unsubscribing here keeps a button that outlives this sign from calling into it.
  /// </summary>
  protected override void OnDestroy() {
    base.OnDestroy();
    if(m_Button != null) {
      m_Button.ButtonFiredResponse -= OnButtonFired;
    }
  }
  #endregion

  #region protected functions
  private void OnButtonFired() {
    NotifyObservers(this);
  }
  #endregion
}

public class AnimationEventTrigger : Subject {
  #region constants
  /// <summary>
  /// Matches the method name below, for events that call it by name.
  /// </summary>
  public const string ANIMATION_EVENT_FUNCTION_NAME = "OnAnimationEvent";
  #endregion

  #region properties
  public int ID { get; set; }
  #endregion

  #region public functions
  public void OnAnimationEvent(){
    NotifyObservers(ID);
   }
  #endregion
}
