using System;
using System.Collections.Generic;

using TelraTia.Extensions;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxContext"/>'s state to add the flavour ice-cream to the prepartion station's treat container.
/// </summary>
public class IceCreamFlavourFtuxState : TreatBuildingFtuxState {

  #region TreatBuildingFtuxState Overrides

  public override void OnEnd() {
    base.OnEnd();
    if (m_TreatContainer != null) {
      m_TreatContainer.IsDraggable = true;
    }
  }

  /// <summary>
  /// Only the first prep station whose treat has a free flavour slot is used. Slots from stations
  /// with no flavour slot are filtered out before the next station is checked.
  /// </summary>
  protected override void FindTargetSlots() {
    List<PrepStation> prepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
    for (int i = 0; i < prepStations.Count; ++i) {
      if (prepStations[i].TreatSlot.Item != null) {
        m_TargetSlots.AddRange(prepStations[i].TreatSlot.Item.GetAllAvailableSlots(FtuxContext.TreatType));
        m_TargetSlots.RemoveAll(x => x.AcceptedType != eFoodItemType.FLAVOUR);
        if (m_TargetSlots.Count > 0) {
          m_TreatContainer = prepStations[i].TreatSlot.Item as TreatContainer;
          // Make food items in the prep station not draggable as we want the player to start with the flavour.
          m_TreatContainer.IsDraggable = false;
          break;
        }
      }
    }
  }

  protected override void FindMissingFoodItems() {
    base.FindMissingFoodItems();
    // Only flavour items are kept, plus ids missing from GET_TYPE, because the ContainsKey check
    // does not remove those.
    m_MissingFoodItems.RemoveAll(x => eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] != eFoodItemType.FLAVOUR);
  }

  protected override bool HasMoreAnchorsOfType() {
    //Check if there's any flavor left.
    int isThereAnyFlavorLeft = m_MissingFoodItems.FindIndex(x => eFoodItemId.GET_TYPE.ContainsKey(x) && eFoodItemId.GET_TYPE[x] == eFoodItemType.FLAVOUR);
    if (isThereAnyFlavorLeft >= 0)
      return true;

    return base.HasMoreAnchorsOfType();
  }

  protected override void PlayVO() {
    // The call count is sent before it is incremented, so the first VO receives 0.
    GameEvents.Fire(GameEvent.OnInGameAddIceCreamFTUX, this, FtuxContext.TreatType, new Action<VoiceoverResource>(OnVODone), m_NumberOfPlayVOCalls);
    ++m_NumberOfPlayVOCalls;
  }
  #endregion
}
