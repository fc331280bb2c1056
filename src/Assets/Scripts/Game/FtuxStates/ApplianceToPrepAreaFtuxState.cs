/*
 * Guides the player to drag a finished treat from the appliance's treat slot onto a free prep
 * station. OnBegin picks where the hint starts and searches the prep stations for empty treat
 * slots. If none is free, UpdateState repeats the search each frame; once slots are found, it
 * watches them and ends the state when any one holds an item. While the hint runs, treats already
 * on prep stations cannot be dragged and the disposal unit is off; OnEnd turns both back on and
 * re-enables dispenser touches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VoiceoverResource = TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource;

public class ApplianceToPrepAreaFtuxState : InGameApplianceFtuxState
{
	/// <summary>
	/// True when the last search found no empty prep station treat slot; UpdateState then repeats
	/// FindTargetSlots instead of checking the slots.
	/// </summary>
	private bool m_WaitingForFreeStation;

	private Transform m_HintStart;

	private List<FoodItemSlot> m_TargetSlots = new List<FoodItemSlot>();

	public override void OnBegin()
	{
		base.OnBegin();
		SingletonComponent<HintManager>.Instance.ReminderType = HintManager.eReminderType.HAND_HINTS;
		SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
		if ((UnityEngine.Object)base.FtuxContext.CustomerInFocus != (UnityEngine.Object)null)
		{
			if ((UnityEngine.Object)base.ApplianceContext != (UnityEngine.Object)null && base.ApplianceContext is TreatApplianceContext)
			{
				// The drag hint starts at this treat slot's reminder anchor. If the context is not
				// a TreatApplianceContext, this stays null and PlayHint shows nothing.
				m_HintStart = (base.ApplianceContext as TreatApplianceContext).TreatSlot.ReminderAnchor;
			}
			FindTargetSlots();
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (m_WaitingForFreeStation)
		{
			FindTargetSlots();
			return;
		}
		for (int i = 0; i < m_TargetSlots.Count; i++)
		{
			if ((UnityEngine.Object)m_TargetSlots[i].Item != (UnityEngine.Object)null)
			{
				SingletonComponent<HintManager>.Instance.StopReminder(HintManager.eReminderType.HAND_HINTS);
				m_IsStateDone = true;
			}
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		List<PrepStation> hintablesOfType = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
		for (int i = 0; i < hintablesOfType.Count; i++)
		{
			if ((UnityEngine.Object)hintablesOfType[i].TreatSlot.Item != (UnityEngine.Object)null)
			{
				hintablesOfType[i].TreatSlot.Item.IsDraggable = true;
			}
		}
		SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
		base.FtuxContext.EnableTreatDisposalUnit(true);
	}

	protected void FindTargetSlots()
	{
		List<PrepStation> hintablesOfType = SingletonComponent<HintManager>.Instance.GetHintablesOfType<PrepStation>();
		for (int i = 0; i < hintablesOfType.Count; i++)
		{
			if ((UnityEngine.Object)hintablesOfType[i].TreatSlot.Item == (UnityEngine.Object)null)
			{
				m_TargetSlots.Add(hintablesOfType[i].TreatSlot);
			}
		}
		// An empty list means every station is occupied, so the hint, the voiceover and the drag
		// locks wait for a later search.
		m_WaitingForFreeStation = (m_TargetSlots.Count == 0);
		if (!m_WaitingForFreeStation)
		{
			base.FtuxContext.EnableTreatDisposalUnit(false);
			for (int j = 0; j < hintablesOfType.Count; j++)
			{
				if ((UnityEngine.Object)hintablesOfType[j].TreatSlot.Item != (UnityEngine.Object)null)
				{
					hintablesOfType[j].TreatSlot.Item.IsDraggable = false;
				}
			}
			PlayHint();
			PlayVO();
		}
	}

	protected override void PlayHint()
	{
		if ((UnityEngine.Object)m_HintStart != (UnityEngine.Object)null)
		{
			// Each run picks a random free slot as the drag target, and OnHintDone calls PlayHint
			// again, so the hint repeats with a new target.
			SingletonComponent<HintManager>.Instance.ShowDragHint(m_HintStart.position, m_TargetSlots[UnityEngine.Random.Range(0, m_TargetSlots.Count)].ReminderAnchor.position, OnHintDone);
		}
	}

	protected override void PlayVO()
	{
		GameEvents.Fire(GameEvent.OnInGameTreatToPrepFTUX, this, base.FtuxContext.TreatType, new Action<VoiceoverResource>(OnVODone));
	}
}
