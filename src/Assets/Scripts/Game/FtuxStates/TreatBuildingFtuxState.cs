/*
 * Base class for tutorial steps in which the player fills slots with the items a customer's
 * request still lacks. OnBegin takes the focused customer's request and lets subclasses choose the
 * target slots and missing items. It then allows only those items' dispensers and turns off their
 * multi-touch. UpdateState drops each filled slot, and the item it received, from their lists; the
 * state is done when either list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TreatBuildingFtuxState : InGameFtuxState
{
	protected Request m_CurrentRequest;

	protected TreatContainer m_TreatContainer;

	protected int m_CurrentIndex;

	[Header("Hint Properties")]
	[SerializeField]
	protected HintManager.eReminderType m_ReminderType = HintManager.eReminderType.HAND_HINTS;

	protected List<FoodItemSlot> m_TargetSlots = new List<FoodItemSlot>();

	protected List<eFoodItemId> m_MissingFoodItems = new List<eFoodItemId>();

	public override void OnBegin()
	{
		base.OnBegin();
		m_CurrentIndex = 0;
		m_CurrentRequest = null;
		m_TargetSlots.Clear();
		m_MissingFoodItems.Clear();
		SingletonComponent<HintManager>.Instance.ReminderType = m_ReminderType;
		SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
		if ((UnityEngine.Object)base.FtuxContext.CustomerInFocus != (UnityEngine.Object)null)
		{
			m_CurrentRequest = base.FtuxContext.CustomerInFocus.Request;
			FindTargetSlots();
			FindMissingFoodItems();
			SingletonComponent<HintManager>.Instance.EnableDispenserTouches(m_MissingFoodItems);
			SingletonComponent<HintManager>.Instance.DisableDispenserMultiTouch(m_MissingFoodItems);
			PlayHint();
			PlayVO();
		}
		else
		{
			// Without a focused customer there is nothing to guide, so the state ends at once.
			m_IsStateDone = true;
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		bool flag = false;
		int num = 0;
		while (num < m_TargetSlots.Count)
		{
			if (IsSlotEmpty(m_TargetSlots[num]))
			{
				num++;
				continue;
			}
			eFoodItemId foodItemId = m_TargetSlots[num].Item.FoodItemId;
			// The index is not advanced after RemoveAt, because the next slot moves into this
			// position.
			m_TargetSlots.RemoveAt(num);
			m_MissingFoodItems.Remove(foodItemId);
			// Only one occurrence is removed. With missing [A, A, B], a filled A leaves [A, B] and
			// A's dispenser stays on; a second A turns that dispenser off and cancels touches.
			if (!m_MissingFoodItems.Contains(foodItemId))
			{
				SingletonComponent<TouchManager>.Instance.CancelAllTouches();
				SingletonComponent<HintManager>.Instance.DisableDispenserTouches(new List<eFoodItemId>
				{
					foodItemId
				});
				flag = true;
			}
		}
		if (m_TargetSlots.Count == 0 || m_MissingFoodItems.Count == 0)
		{
			SingletonComponent<HintManager>.Instance.StopReminder(m_ReminderType);
			m_IsStateDone = true;
		}
		if (!m_IsStateDone && flag)
		{
			PlayVO();
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
		SingletonComponent<HintManager>.Instance.EnableDispenserMultiTouch();
	}

	public override string GetNextStateId()
	{
		if (HasMoreAnchorsOfType())
		{
			// This same state repeats while a subclass reports more anchors.
			return base.StateId;
		}
		return base.GetNextStateId();
	}

	protected abstract void FindTargetSlots();

	protected virtual bool IsSlotEmpty(FoodItemSlot slot)
	{
		return (UnityEngine.Object)slot.Item == (UnityEngine.Object)null;
	}

	protected override void PlayHint()
	{
		if (m_TargetSlots.Count > 0 && m_MissingFoodItems.Count > 0)
		{
			// The index is raised before use, so the first hint uses index 1: with two slots and
			// three items, it pairs slot 1 with item 1, then slot 0 with item 2.
			m_CurrentIndex++;
			if (!SingletonComponent<HintManager>.Instance.ShowReminderForSlot(m_TargetSlots[m_CurrentIndex % m_TargetSlots.Count], m_MissingFoodItems[m_CurrentIndex % m_MissingFoodItems.Count], OnHintDone))
			{
				// If no reminder could be shown, the next pairing is tried right away.
				OnHintDone();
			}
		}
	}

	protected virtual void FindMissingFoodItems()
	{
		if ((UnityEngine.Object)m_TreatContainer == (UnityEngine.Object)null)
		{
			m_MissingFoodItems = m_CurrentRequest.GetMissingRequests(m_CurrentRequest.TreatType, null);
			if (m_MissingFoodItems == null)
			{
				m_MissingFoodItems = new List<eFoodItemId>();
			}
		}
		else
		{
			List<eFoodItemId> missingRequests = m_CurrentRequest.GetMissingRequests(m_CurrentRequest.TreatType, m_TreatContainer.FoodItems);
			m_MissingFoodItems = m_TreatContainer.ParseFoodItemIds(missingRequests);
		}
	}

	protected virtual bool HasMoreAnchorsOfType()
	{
		return false;
	}
}
