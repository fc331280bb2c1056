/*
 * Tutorial step in which the player places a container into an empty treat slot of the appliances.
 * FindTargetSlots switches off every prep station zone and unlocks each empty appliance treat
 * slot. The only missing item is the container mapped to the tutorial's treat type. On end, the
 * first appliance context whose slot now holds an item becomes the target context, and the zones
 * are switched back on.
 */
using System.Collections.Generic;
using VoiceoverResource = TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource;

public class ApplianceTreatContainerFtuxState : ApplianceTreatBuildingFtuxState
{
	private List<TreatApplianceContext> m_TargetSlotContexts = new List<TreatApplianceContext>();

	private List<PrepStation> m_PrepStations = new List<PrepStation>();

	public override void OnEnd()
	{
		for (int i = 0; i < m_TargetSlotContexts.Count; i++)
		{
			if ((UnityEngine.Object)m_TargetSlotContexts[i].TreatSlot.Item != (UnityEngine.Object)null)
			{
				if (base.FtuxContext is ApplianceFtuxContext)
				{
					(base.FtuxContext as ApplianceFtuxContext).SetTargetContext(m_TargetSlotContexts[i]);
				}
				break;
			}
		}
		for (int j = 0; j < m_PrepStations.Count; j++)
		{
			m_PrepStations[j].Zone.IsActive = true;
		}
		base.OnEnd();
	}

	protected override void FindTargetSlots()
	{
		m_TargetSlotContexts.Clear();
		m_PrepStations.Clear();
		// The zones of the stations returned here stay inactive until OnEnd.
		m_PrepStations = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
		for (int i = 0; i < m_PrepStations.Count; i++)
		{
			m_PrepStations[i].Zone.IsActive = false;
		}
		if (base.FtuxContext is ApplianceFtuxContext)
		{
			ApplianceContext[] applianceContexts = (base.FtuxContext as ApplianceFtuxContext).ApplianceContexts;
			foreach (ApplianceContext applianceContext in applianceContexts)
			{
				if ((UnityEngine.Object)applianceContext != (UnityEngine.Object)null && applianceContext is TreatApplianceContext)
				{
					FoodItemSlot treatSlot = (applianceContext as TreatApplianceContext).TreatSlot;
					if ((UnityEngine.Object)treatSlot.Item == (UnityEngine.Object)null)
					{
						treatSlot.Lock = false;
						m_TargetSlots.Add(treatSlot);
						m_TargetSlotContexts.Add(applianceContext as TreatApplianceContext);
					}
				}
			}
		}
	}

	protected override void FindMissingFoodItems()
	{
		if (eTreatType.GET_CONTAINER_ID.ContainsKey(base.FtuxContext.TreatType))
		{
			// If the treat type has no container mapping, the list stays empty, and the base
			// UpdateState ends the state on its first update.
			m_MissingFoodItems.Add(eTreatType.GET_CONTAINER_ID[base.FtuxContext.TreatType]);
		}
	}

	protected override void PlayVO()
	{
		GameEvents.Fire(GameEvent.OnInGameGetContainerFTUX, this, base.FtuxContext.TreatType, new System.Action<VoiceoverResource>(base.OnVODone));
		m_NumberOfPlayVOCalls++;
	}
}
