/*
 * Binds the sub-map state machine to one SubMapManager, initializes each SubMapState in the
 * context's state list, then enters the intro scroll state. Initialize must run first, since
 * LetterBox, Restart and DisplayUI all go through the stored manager.
 */
using UnityEngine;

public class SubMapContext : Context
{
	public const string FREE_CONTENT_COMPLETE_SAVE_KEY = "FREE_CONTENT_COMPLETE";

	protected SubMapManager m_SubMap;
	protected bool m_NewReveal;

	public LetterBox LetterBox
	{
		get
		{
			return m_SubMap.UIManager.LetterBox;
		}
	}

	public SubMapManager SubMap
	{
		get
		{
			return m_SubMap;
		}
	}

	public SupplyDropRewardInfo MainMenuSupplyDropReward
	{
		get;
		set;
	}

	public MonumentRewardInfo MainMenuMonumentReward
	{
		get;
		set;
	}

	public Transform MonumentRevealAnchor
	{
		get;
		set;
	}

	public bool InIntro
	{
		get;
		set;
	}

	public bool IsRunning
	{
		get
		{
			// A null current state is not a SubMapEndState, so this also reads true before any
			// state is set.
			return !(m_CurrentState is SubMapEndState);
		}
	}

	public void Initialize(SubMapManager subMap)
	{
        // Save all relevant system references
        m_SubMap = subMap;

		foreach (State state in m_States)
		{
			if (state is SubMapState)
			{
				(state as SubMapState).Initialize();
			}
		}
        
		subMap.SkipMarketing = false;

		// Set initial state
		SetCurrentState(eSubMapStateId.INTRO_SCROLL_STATE);
	}

	/// <summary>
	/// Resets all runtime data and begins SubMap from initial state.
	/// </summary>
	public void Restart()
	{
		// Unlike Initialize, this does not re-initialize the states or clear SkipMarketing.
		SetCurrentState(eSubMapStateId.INTRO_SCROLL_STATE);
		m_NewReveal = false;

		m_SubMap.StopVOTimer();
	}

	public void DisplayUI(bool enableColliders, bool immediate = false, float delay = 0f)
	{
		m_SubMap.UIManager.DisplayUI(enableColliders, immediate, delay);
	}
}
