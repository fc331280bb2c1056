/*
 * Guides the player to drag the treat's container onto an empty prep station. While no station is
 * free, the state rescans on each update instead of running the base update. Once free slots are
 * found, it blocks the disposal unit, locks the treats already on stations and plays the hint.
 * OnEnd makes the items on the stations draggable again.
 */
using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to place the treat's container on an available prep station.
/// </summary>
public class TreatContainerFtuxState : TreatBuildingFtuxState {
  private bool m_WaitingForFreeStation;


  #region TreatBuildingFtuxState Overrides

  public override void UpdateState() {
    if (m_WaitingForFreeStation) {
      FindTargetSlots();
    }
    else {
      base.UpdateState();
    }
  }

  public override void OnEnd() {
    base.OnEnd();
    List<PrepStation> prepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
    for (int i = 0; i < prepStations.Count; ++i) {
      if (prepStations[i].TreatSlot.Item != null) {
        prepStations[i].TreatSlot.Item.IsDraggable = true;
      }
    }
  }

  protected override void FindTargetSlots() {
    List<PrepStation> prepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
    for (int i = 0; i < prepStations.Count; ++i) {
      if (prepStations[i].TreatSlot.Item == null) {
        m_TargetSlots.Add(prepStations[i].TreatSlot);
      }
    }
    // An empty result, for example when every station holds a treat, puts the state into waiting
    // mode, so UpdateState scans again on the next update.
    m_WaitingForFreeStation = m_TargetSlots.Count == 0;

    if (!m_WaitingForFreeStation) {
      FtuxContext.EnableTreatDisposalUnit(false);
      // We want the player to drag the container instead of the current treat that's in the prep station.
      for (int i = 0; i < prepStations.Count; ++i) {
        if (prepStations[i].TreatSlot.Item != null) {
          prepStations[i].TreatSlot.Item.IsDraggable = false;
        }
      }
      PlayHint();
    }
  }

  protected override void FindMissingFoodItems() {
    // The missing item is the container id mapped from the context's treat type. A treat type with
    // no mapped container adds nothing, which leaves the missing list empty.
    if (eTreatType.GET_CONTAINER_ID.ContainsKey(FtuxContext.TreatType)) {
      m_MissingFoodItems.Add(eTreatType.GET_CONTAINER_ID[FtuxContext.TreatType]);
    }
  }

  protected override void PlayVO() {
    GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, FtuxContext.TreatType, new System.Action<VoiceoverResource>(OnVODone));
  }
  #endregion
}
