/*
 * Tutorial step in which the player taps an appliance button to start dispensing. It blocks
 * dispenser touches, hooks the appliance context's dispensing callbacks, and checks each frame
 * until some button is enabled. It then shows a repeating hand tap hint at that button, together
 * with a voiceover. The hint is hidden when dispensing starts, and the state is done when
 * dispensing finishes. OnEnd unhooks the callbacks and restores dispenser touches.
 */
using System;
using UnityEngine;
using VoiceoverResource = TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource;

public class StartDispensingFtuxState : InGameApplianceFtuxState
{
	private const HintManager.eTapHintType TAP_HINT_TYPE = HintManager.eTapHintType.HAND_HINT;

	protected ApplianceButton[] m_ApplianceButtons;

	protected bool m_IsButtonEnabled;

	protected Vector3 m_HintPosition = Vector3.zero;

	protected ApplianceButton[] ApplianceButtons
	{
		get
		{
			if (m_ApplianceButtons == null)
			{
				// The true argument also finds buttons on inactive objects; the array is fetched
				// only once.
				m_ApplianceButtons = base.FtuxContext.GetComponentsInChildren<ApplianceButton>(true);
			}
			return m_ApplianceButtons;
		}
	}

	public override void OnBegin()
	{
		base.OnBegin();
		SingletonComponent<HintManager>.Instance.DisableDispenserTouches();
		if ((UnityEngine.Object)base.ApplianceContext != (UnityEngine.Object)null)
		{
			ApplianceContext applianceContext = base.ApplianceContext;
			applianceContext.OnDispensingStartedCallback = (Action)Delegate.Combine(applianceContext.OnDispensingStartedCallback, new Action(OnDispensingStarted));
			ApplianceContext applianceContext2 = base.ApplianceContext;
			applianceContext2.OnDispensingDoneCallback = (Action)Delegate.Combine(applianceContext2.OnDispensingDoneCallback, new Action(OnDispensingDone));
		}
		TryStartHintSequence();
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (!m_IsButtonEnabled)
		{
			TryStartHintSequence();
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		if ((UnityEngine.Object)base.ApplianceContext != (UnityEngine.Object)null)
		{
			ApplianceContext applianceContext = base.ApplianceContext;
			// Removing a new delegate for the same method on this instance unhooks the one added
			// in OnBegin.
			applianceContext.OnDispensingStartedCallback = (Action)Delegate.Remove(applianceContext.OnDispensingStartedCallback, new Action(OnDispensingStarted));
			ApplianceContext applianceContext2 = base.ApplianceContext;
			applianceContext2.OnDispensingDoneCallback = (Action)Delegate.Remove(applianceContext2.OnDispensingDoneCallback, new Action(OnDispensingDone));
		}
		SingletonComponent<HintManager>.Instance.EnableDispenserTouches();
	}

	protected void TryStartHintSequence()
	{
		// With no buttons, the sequence starts anyway, and the hint appears at m_HintPosition's
		// starting zero vector.
		if (ApplianceButtons.Length == 0)
		{
			Debug.LogWarning("No appliance buttons specified for dispensing FTUX.");
			m_IsButtonEnabled = true;
		}
		for (int i = 0; i < m_ApplianceButtons.Length; i++)
		{
			if (m_ApplianceButtons[i].IsEnabled)
			{
				m_IsButtonEnabled = true;
				m_HintPosition = m_ApplianceButtons[i].TapHintPosition;
				break;
			}
		}
		// Once a button has been found the flag stays set, so UpdateState stops checking and the
		// hint and voiceover start only once.
		if (m_IsButtonEnabled)
		{
			PlayHint();
			PlayVO();
		}
	}

	protected override void PlayHint()
	{
		SingletonComponent<HintManager>.Instance.ShowTapHint(m_HintPosition, OnHintDone, HintManager.eTapHintType.HAND_HINT);
	}

	protected void OnDispensingStarted()
	{
		SingletonComponent<HintManager>.Instance.HideTapHint(HintManager.eTapHintType.HAND_HINT);
	}

	protected void OnDispensingDone()
	{
		m_IsStateDone = true;
	}

	protected override void PlayVO()
	{
		GameEvents.Fire(GameEvent.OnInGameGetStartMachineFTUX, this, base.FtuxContext.TreatType, new Action<VoiceoverResource>(base.OnVODone));
	}
}
