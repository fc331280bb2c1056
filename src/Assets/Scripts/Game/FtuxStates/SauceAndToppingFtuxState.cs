using System.Linq;
using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// <see cref="InGameFtuxState"/> for the player to add toppings, sauces and fruit slices
/// onto the prep station's treat (in that order).
/// </summary>
public class SauceAndToppingFtuxState : TreatBuildingFtuxState {
  // The order specified will determine the FTUX order
  private static readonly List<eFoodItemType> ACCEPTED_TYPES =
      new List<eFoodItemType>() {
        eFoodItemType.TOPPING,
        eFoodItemType.SAUCE,
        eFoodItemType.FRUIT_SLICE
      };

  #region TreatBuildingFtuxState Overrides

  public override void OnEnd() {
    base.OnEnd();
    if (m_TreatContainer != null) {
      m_TreatContainer.IsDraggable = true;
    }
  }

  /// <summary>
  /// Same approach as the flavour state: the first prep station whose treat has a topping, sauce or
  /// fruit slice slot becomes the target.
  /// </summary>
  protected override void FindTargetSlots() {
    List<PrepStation> prepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
    for (int i = 0; i < prepStations.Count; ++i) {
      if (prepStations[i].TreatSlot.Item != null) {
        m_TargetSlots.AddRange(prepStations[i].TreatSlot.Item.GetAllAvailableSlots(FtuxContext.TreatType));
        m_TargetSlots.RemoveAll(x => !IsAcceptedType(x.AcceptedType));
        if (m_TargetSlots.Count > 0) {
          m_TreatContainer = prepStations[i].TreatSlot.Item as TreatContainer;
          // Make food items in the prep station not draggable as we want the player to follow the toppings order.
          m_TreatContainer.IsDraggable = false;
          break;
        }
      }
    }
  }

  protected override void FindMissingFoodItems() {
    base.FindMissingFoodItems();
    // Unlike the flavour state, ids missing from GET_TYPE are removed here too. This matters
    // because SortByAcceptedTypes indexes GET_TYPE without checking.
    m_MissingFoodItems.RemoveAll(x => !IsAcceptedType(x));
    // Sort FoodItemId based on the order specified in ACCEPTED_TYPES
    m_MissingFoodItems.Sort(SortByAcceptedTypes);
  }

  protected override void PlayVO() {
    // The VO receives the sorted list, so it can name the items in teaching order.
    GameEvents.Fire(GameEvent.OnInGameToppingsFTUX, this, FtuxContext.TreatType, new System.Action<VoiceoverResource>(OnVODone), m_MissingFoodItems, m_NumberOfPlayVOCalls);
    ++m_NumberOfPlayVOCalls;
  }
  #endregion

  /// <summary>
  /// Checks whether a <see cref="eFoodItemId"/> is an accepted <see cref="eFoodItemType"/>.
  /// </summary>
  private bool IsAcceptedType(eFoodItemId foodItemId) {
    if (eFoodItemId.GET_TYPE.ContainsKey(foodItemId)) {
      return IsAcceptedType(eFoodItemId.GET_TYPE[foodItemId]);
    }
    return false;
  }

  /// <summary>
  /// Checks whether a <see cref="eFoodItemType"/> is in <see cref="ACCEPTED_TYPES"/>.
  /// </summary>
  private bool IsAcceptedType(eFoodItemType foodItemType) {
    return ACCEPTED_TYPES.Contains(foodItemType);
  }

  /// <summary>
  /// Sorts <see cref="eFoodItemId"/>s by <see cref="eFoodItemType"/> that we
  /// want to teach to the player in <see cref="ACCEPTED_TYPES"/>.
  /// </summary>
  private static int SortByAcceptedTypes(eFoodItemId a, eFoodItemId b) {
    // The indexer throws for unknown ids. FindMissingFoodItems filters those out before sorting,
    // so that filter must stay first.
    eFoodItemType aType = eFoodItemId.GET_TYPE[a];
    eFoodItemType bType = eFoodItemId.GET_TYPE[b];
    // After that filter this returns 0 only for unexpected types. List.Sort is not stable, so such
    // items have no guaranteed order.
    if (!ACCEPTED_TYPES.Contains(aType) || !ACCEPTED_TYPES.Contains(bType)) {
      return 0;
    }
    // For example, SAUCE (index 1) against TOPPING (index 0) compares as 1, which puts TOPPING
    // first.
    return ACCEPTED_TYPES.IndexOf(aType).CompareTo(ACCEPTED_TYPES.IndexOf(bType));
  }
}
