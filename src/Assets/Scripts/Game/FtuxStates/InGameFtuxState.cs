/*
 * Base class for the in-game tutorial states. Subclasses set m_IsStateDone, and each
 * LateUpdateState then checks whether the state may finish. If m_RequiresLockToFinish is set, the
 * context must also hold the lock. Only then is m_IsDone set, after stopping voiceovers when
 * configured. OnEnd releases the lock when m_ReleasesLockOnFinish is set.
 */
using TelraTia.Voiceovers;
using System;
using UnityEngine;
using VoiceoverResource = TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource;

public abstract class InGameFtuxState : State
{
	[TypeSafeEnum(typeof(eInGameFtuxStateId))]
	[Header("State Progression")]
	public string m_CoreFtuxStateId;

	[TypeSafeEnum(typeof(eInGameFtuxStateId))]
	public string m_NextFtuxStateId;

	protected bool m_IsStateDone;

	protected int m_NumberOfPlayVOCalls;

	[Header("FTUX Lock Properties")]
	[SerializeField]
	private bool m_RequiresLockToFinish;

	[SerializeField]
	private bool m_ReleasesLockOnFinish;

	[SerializeField]
	private bool m_StopVOOnEnd = true;

	private InGameFtuxContext m_FtuxContext;

	protected InGameFtuxContext FtuxContext
	{
		get
		{
			if ((UnityEngine.Object)m_FtuxContext == (UnityEngine.Object)null)
			{
				m_FtuxContext = (base.m_CurrentContext as InGameFtuxContext);
			}
			return m_FtuxContext;
		}
	}

	protected virtual void Awake()
	{
		// The state's id is taken from the serialized core id.
		base.StateId = m_CoreFtuxStateId;
	}

	public override void OnBegin()
	{
		base.OnBegin();
		m_IsStateDone = false;
	}

	public override void OnEnd()
	{
		base.OnEnd();
		if (m_ReleasesLockOnFinish)
		{
			FtuxContext.ReleaseLock();
		}
	}

	public override void LateUpdateState()
	{
		base.LateUpdateState();
		TryEndState();
	}

	public override string GetNextStateId()
	{
		return m_NextFtuxStateId;
	}

	protected virtual void PlayVO()
	{
		// Without an override, the voiceover counts as finished at once.
		OnVODone(null);
	}

	protected virtual void StopVO()
	{
		SingletonComponent<VoiceoverManager>.Instance.StopCurrent();
		SingletonComponent<VoiceoverManager>.Instance.ClearQueued();
	}

	protected virtual void OnVODone(VoiceoverResource vo)
	{
	}

	protected abstract void PlayHint();

	protected virtual void OnHintDone()
	{
		// Shows the hint again each time one finishes, so hints repeat.
		PlayHint();
	}

	private void TryEndState()
	{
		if (m_IsStateDone && (!m_RequiresLockToFinish || FtuxContext.HasLock()))
		{
			if (m_StopVOOnEnd)
			{
				StopVO();
			}
			m_IsDone = true;
		}
	}
}
