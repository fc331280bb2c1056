using UnityEngine;

/// <summary>
/// A little bouncy rotation. You have to call initialize to set it up and you have to call play to actually run it.
/// </summary>
public class BouncyRotation : MonoBehaviour {
  #region members
  private bool m_IsSwinging;
  private bool m_IsDone;
  private System.Action m_OnDone;

  [SerializeField]
  private float m_StartRotation = 90;

  [SerializeField]
  private float m_Dampening = .5f;

  [SerializeField]
  private float m_Speed = 10f;

  private Vector3 m_CurrentRotation = Vector3.zero;

  private InterpolateValue m_Interpolation = new InterpolateValue();
  #endregion

  #region MonoBehaviour functions
  /// <summary>
  /// While paused, both the swing and any wind-up interpolation freeze in place.
  /// </summary>
  private void Update() {
    if(PauseManager.Instance.IsPaused) {
      return;
    }

    if(m_IsSwinging) {
      // Only z is driven; x and y stay zero and overwrite any authored local x and y rotation.
      m_CurrentRotation.z = m_Interpolation.GetValue();
      transform.localEulerAngles = m_CurrentRotation;

      // When a leg ends, the swing either finishes, if that leg was the return to 0, or starts the
      // next smaller leg.
      if(!m_Interpolation.IsInterpolating) {
        if(m_IsDone) {
          m_IsSwinging = false;
          if(m_OnDone != null) {
            // The callback is cleared after it fires, so it runs only once per Play.
            m_OnDone();
            m_OnDone = null;
          }
        } else {
          ChangeRotationDirection();
        }
      }
    } else {
      // Outside a swing, this plays the Initialize wind-up toward m_StartRotation.
      if(m_Interpolation.IsInterpolating) {
        m_CurrentRotation.z = m_Interpolation.GetValue();
        transform.localEulerAngles = m_CurrentRotation;
      }
    }
  }
  #endregion

  #region public functions
  /// <summary>
  /// Set up the initial values for this rotation (assume the rotation you put in the base is 0)
  /// </summary>
  public void Initialize() {
    SetInitialRotation();
  }

  /// <summary>
  /// Start the swinging
  /// </summary>
  /// <param name="onDone">Called when the swing stops. </param>
  public void Play(System.Action onDone) {
    // Calls made mid-swing are ignored, and the first leg starts from whatever z the wind-up has
    // reached.
    if(m_IsSwinging == false) {
      m_OnDone = onDone;
      m_IsSwinging = true;
      m_IsDone = false;
      ChangeRotationDirection();
    }
  }

  /// <summary>
  /// Stop immediately. Set it to 0 rotation. 
  /// </summary>
  public void Stop() {
    // The done callback is not invoked here; the next Play replaces it.
    m_Interpolation.StopInterpolation();
    m_IsSwinging = false;
    m_IsDone = true;
    m_CurrentRotation.z = 0f;
    transform.localEulerAngles = m_CurrentRotation;
  }
  #endregion

  #region protected functions
  private void SetInitialRotation() {
    // The wind-up runs at twice the swing speed with an ease-in, from the current z.
    m_Interpolation.StartSpeedInterpolation(m_CurrentRotation.z, m_StartRotation, m_Speed * 2f, InterpolateValue.EaseType.QuadIn);
  }

  private void ChangeRotationDirection() {
    // Each leg overshoots to the opposite side, scaled down. With 90 and 0.5 the legs go to -45,
    // 22.5 and -11.25; the next, 5.625, is at most 10, so the swing eases to 0 and finishes.
    float newRotation = m_CurrentRotation.z * -m_Dampening;
    if(Mathf.Abs(newRotation) <= 10f) {
      m_IsDone = true;
      m_Interpolation.StartSpeedInterpolation(m_CurrentRotation.z, 0, m_Speed, InterpolateValue.EaseType.QuadInOut);
    } else {
      m_Interpolation.StartSpeedInterpolation(m_CurrentRotation.z, m_CurrentRotation.z * -m_Dampening, m_Speed, InterpolateValue.EaseType.QuadInOut);
    }
  }
  #endregion
}
