/*
 * Narrows the inherited treat-building FTUX state to one ingredient type, given by
 * m_IngredientType. FindTargetSlots unlocks and targets only the current appliance's ingredient
 * slots that accept that type. FindMissingFoodItems drops items known to be of another type. A
 * 10-second timer starts in OnBegin, is ticked from UpdateState and stops in OnEnd. Each time it
 * expires, OnTimerDone fires an inactivity event and restarts the timer, so the reminder repeats
 * every 10 seconds while the state is active.
 */
using UnityEngine;
using TelraTia.Voiceovers;
using VoiceoverResources = TelraTia.Voiceovers.VoiceoverResources;

public class ApplianceIngredientFtuxState : ApplianceTreatBuildingFtuxState
{
	[Header("Ingredient Info")]
	[TypeSafeEnumAttribute(typeof(eFoodItemType))]
	[SerializeField] protected string m_IngredientType = eFoodItemType.FLAVOUR.ToString();
	
	private const float DEFAULT_REMINDER_TIME = 10f;
	
	Timer m_VOTimer = new Timer(DEFAULT_REMINDER_TIME);
	
	protected override void Awake()
	{
		base.Awake();
		// Subscribed here and removed in OnDestroy, so the handler lives exactly as long as the
		// component.
		m_VOTimer.m_OnDone += OnTimerDone;
		m_VOTimer.IsHandlingPauseManager = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_VOTimer.m_OnDone -= OnTimerDone;
	}

	public override void OnBegin()
	{
		base.OnBegin();
		m_VOTimer.Start();
	}
	
	public override void UpdateState()
	{
		base.UpdateState();
		m_VOTimer.Update();
	}

	public override void OnEnd()
	{
		base.OnEnd();
		m_VOTimer.Stop();
	}
	
	protected override void FindTargetSlots()
	{
		// With no appliance chosen yet, no slots are added and PlayVO takes its empty branch.
		if (ApplianceContext != null)
		{
			for (int i = 0; i < ApplianceContext.IngredientSlots.Count; i++)
			{
				if ((string)ApplianceContext.IngredientSlots[i].AcceptedType == m_IngredientType)
				{
					ApplianceContext.IngredientSlots[i].Lock = false;
					m_TargetSlots.Add(ApplianceContext.IngredientSlots[i]);
				}
			}
		}
	}
	
	protected override void FindMissingFoodItems()
	{
		base.FindMissingFoodItems();
		RemoveUnwantedMissingFoodItems();
	}
	
	protected virtual void RemoveUnwantedMissingFoodItems()
	{
		// Items missing from GET_TYPE are kept; only items whose known type differs from
		// m_IngredientType are removed.
		m_MissingFoodItems.RemoveAll(x => { return eFoodItemId.GET_TYPE.ContainsKey(x) && 
		                                           (string)eFoodItemId.GET_TYPE[x] != m_IngredientType; });
	}
	
	protected override void PlayVO()
	{
		if (m_TargetSlots.Count > 0)
		{
			// The slot cycles through the targets. For example, with m_CurrentIndex 3 and two
			// targets, 3 % 2 picks the second slot.
			FoodItemSlot currentFoodSlotSelected = m_TargetSlots[m_CurrentIndex % m_TargetSlots.Count];
			GameEvents.Fire(GameEvent.OnInGameGetFillingsFTUX, this, FtuxContext.TreatType, (System.Action<VoiceoverResources.VoiceoverResource>)OnVODone, currentFoodSlotSelected, m_NumberOfPlayVOCalls);
		}
		else
		{
			// With no targets, OnVODone is called directly so the voiceover flow still advances
			// without firing an event.
			OnVODone(null);
		}
		// Counted on both branches, so the call count passed to the event includes calls that
		// found no targets.
		m_NumberOfPlayVOCalls++;
	}
	
	private void OnTimerDone()
	{
		GameEvents.Fire(GameEvent.OnInGameInactivityFTUX, this, FtuxContext.TreatType, m_TargetSlots.Count);
		m_VOTimer.Restart();
	}
}
