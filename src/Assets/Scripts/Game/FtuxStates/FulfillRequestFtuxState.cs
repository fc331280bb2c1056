using System.Collections.Generic;
using UnityEngine;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to force the player to complete a request.
/// </summary>
public class FulfillRequestFtuxState : InGameFtuxState {

  /// <summary>
  /// All <see cref="PrepStation"/>'s slots containing eligible treats.
  /// </summary>
  private List<FoodItemSlot> m_PrepStationSlots = new List<FoodItemSlot>();

  /// <summary>
  /// Whether a valid request has been found yet (i.e. if there is an eligible treat in the prep station).
  /// </summary>
  private bool m_HasValidRequest;
  private int m_SlotHintIndex;
  private Transform m_HintEnd;


  #region InGameFtuxState Overrides

  /// <summary>
  /// OnBegin drops the slots and result of any earlier run, so a reused state does not keep stale
  /// prep station slots.
  /// </summary>
  public override void OnBegin() {
    base.OnBegin();
    m_HasValidRequest = false;
    m_PrepStationSlots.Clear();
    FindValidRequest();
  }

  /// <summary>
  /// The search is retried every update until a prep station treat satisfies the request. After
  /// that, the state ends when the focused customer goes away or when any stored slot becomes
  /// empty.
  /// </summary>
  public override void UpdateState() {
    base.UpdateState();
    if (!m_HasValidRequest) {
      FindValidRequest();
    }
    else if (FtuxContext.CustomerInFocus == null || m_PrepStationSlots.FindIndex(x => x.Item == null) >= 0) {
      // There isn't a valid request/customer or an eligible treat has left the prep station.
      SingletonComponent<HintManager>.Instance.StopReminder(HintManager.eReminderType.HAND_HINTS);
      // One emptied slot is enough to end the state, even if other eligible treats are still in
      // place.
      m_IsStateDone = true;
    }
  }

  public override void OnEnd() {
    base.OnEnd();

    // If the customer is still in focus, it means that the player did not decomplete the
    // request out of the customer's complete spot.
    if (FtuxContext.CustomerInFocus != null && !FtuxContext.CustomerInFocus.IsRequestCompletionPaused) {
      FtuxContext.CustomerInFocus = null;
    }

    // These undo what FindValidRequest locked. They run even when no valid request was found, in
    // which case they only re-enable things.
    SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
    FtuxContext.EnableTreatDisposalUnit(true);
  }
  #endregion

  #region InGameFtuxState Abstracts

  protected override void PlayHint() {
    if (m_PrepStationSlots.Count > 0 && m_HintEnd != null) {
      SingletonComponent<HintManager>.Instance.ShowDragHint(
          m_PrepStationSlots[m_SlotHintIndex].Item.ReminderAnchor.position,
          m_HintEnd.position,
          OnHintDone);

      // The drag hint cycles through the stored slots one per call. For example, with 3 slots it
      // starts from slot 0, then 1, then 2, then 0 again.
      m_SlotHintIndex = (m_SlotHintIndex + 1) % m_PrepStationSlots.Count;
    }
  }

  protected override void PlayVO() {
    GameEvents.Fire(GameEvent.OnInGameGiveToCustomerFTUX, this, new System.Action<VoiceoverResource>(OnVODone));
  }
  #endregion

  /// <summary>
  /// Locates a request that can be fulfilled by a <see cref="PrepStation"/>'s treat.
  /// Also stores the relevant <see cref="PrepStation"/>'s slot in a list.
  /// </summary>
  protected void FindValidRequest() {
    Request request = null;

    //If we don't know yet which customer we will be supplying, look for one.
    if (FtuxContext.CustomerInFocus == null) {
      // Only here, when no customer is in focus yet, is a new customer chosen. Otherwise the
      // customer picked by an earlier state is kept.
      request = FtuxContext.FindFirstRequestOfType(ignoreRequestType: true);
      if (request != null)
        FtuxContext.CustomerInFocus = FtuxContext.SlotController.GetSlotForRequest(request);
    }
    else
      request = FtuxContext.CustomerInFocus.Request;

    if (request != null) {
      List<PrepStation> prepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
      for (int i = 0; i < prepStations.Count; ++i) {
        if (request.IsSatisfiedByTreat(prepStations[i].TreatSlot.Item as TreatContainer)) {
          // The treat is made draggable again, since building states lock the prep station treat.
          prepStations[i].TreatSlot.Item.IsDraggable = true;
          m_PrepStationSlots.Add(prepStations[i].TreatSlot);
          m_HasValidRequest = true;
        }
      }
    }

    // m_HintEnd must be set before PlayHint, because PlayHint does nothing while it is null.
    if (m_HasValidRequest) {
      m_HintEnd = FtuxContext.CustomerInFocus.Customer.transform;
      FtuxContext.EnableTreatDisposalUnit(false);
      SingletonComponent<HintManager>.Instance.ReminderType = HintManager.eReminderType.HAND_HINTS;
      SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
      PlayVO();
      PlayHint();
    }
  }
}
