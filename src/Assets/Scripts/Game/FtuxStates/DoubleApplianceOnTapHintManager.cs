/*
 * Gives hints when the player taps a disabled appliance button at a station with a left and a
 * right appliance. It observes one or two ApplianceButton subjects, and a button shared by both
 * sides is registered only once. On a tap notification, it stops the reminder bubbles and asks the
 * left appliance for a hint. It turns to the right appliance only when the left one plays none.
 */
using System;
using UnityEngine;

public class DoubleApplianceOnTapHintManager : Observer
{
	[SerializeField]
	protected ApplianceButton m_ApplianceButtonLeft;

	[SerializeField]
	protected TreatApplianceContext m_ApplianceContextLeft;

	[SerializeField]
	protected ApplianceButton m_ApplianceButtonRight;

	[SerializeField]
	protected TreatApplianceContext m_ApplianceContextRight;

	/// <summary>
	/// True when both sides use the same button, so Awake registered it only once.
	/// </summary>
	private bool m_SharedButton;

	protected void Awake()
	{
		if ((UnityEngine.Object)m_ApplianceButtonLeft == (UnityEngine.Object)m_ApplianceButtonRight && (UnityEngine.Object)m_ApplianceButtonLeft != (UnityEngine.Object)null)
		{
			m_ApplianceButtonLeft.RegisterObserver(this);
			m_SharedButton = true;
		}
		else
		{
			if ((UnityEngine.Object)m_ApplianceButtonLeft != (UnityEngine.Object)null)
			{
				m_ApplianceButtonLeft.RegisterObserver(this);
			}
			if ((UnityEngine.Object)m_ApplianceButtonRight != (UnityEngine.Object)null)
			{
				m_ApplianceButtonRight.RegisterObserver(this);
			}
		}
	}

	protected override void OnDestroy()
	{
		if (m_SharedButton || (UnityEngine.Object)m_ApplianceButtonLeft != (UnityEngine.Object)null)
		{
			m_ApplianceButtonLeft.UnregisterObserver(this);
		}
		if ((UnityEngine.Object)m_ApplianceButtonRight != (UnityEngine.Object)null)
		{
			m_ApplianceButtonRight.UnregisterObserver(this);
		}
		base.OnDestroy();
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		if (subject is ApplianceButton && args.ToString().CompareTo("APPLIANCE_BUTTON_TAPPED") == 0)
		{
			// Taps on an enabled button are ignored, so hints only answer taps on disabled
			// buttons.
			if (subject is ApplianceButton && ((ApplianceButton)(object)subject).IsEnabled)
			{
				return;
			}
			SingletonComponent<HintManager>.Instance.StopReminder(HintManager.eReminderType.REMINDER_BUBBLES);
			// When requests are respected, the contexts' reminder hint is used; otherwise the
			// current ApplianceState plays a random hint.
			if (SingletonComponent<HintManager>.Instance.IsRespectingRequests)
			{
				if (!m_ApplianceContextLeft.PlayReminderHint())
				{
					m_ApplianceContextRight.PlayReminderHint();
				}
			}
			else
			{
				ApplianceState applianceState = m_ApplianceContextLeft.CurrentState as ApplianceState;
				if ((UnityEngine.Object)applianceState != (UnityEngine.Object)null && !applianceState.PlayRandomHint(true))
				{
					applianceState = (m_ApplianceContextRight.CurrentState as ApplianceState);
					if ((UnityEngine.Object)applianceState != (UnityEngine.Object)null)
					{
						applianceState.PlayRandomHint(true);
					}
				}
			}
		}
	}
}
