/*
 * Runs the stage where the player taps a supply drop container open. On begin it loads the reveal
 * popup, fires the first-crate event and subscribes to the break-open button. Each tap plays the
 * next configured tap animation, and once the taps equal the number of animations the achievement
 * is marked complete and the state is done, leading to the reveal state. While running, a
 * ten-second inactivity timer fires an event and a 3.5-second timer restarts the tap hint; taps
 * reset both.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupplyDropRewardBreakOpenState : SupplyDropRewardState
{
	#region Type Defs

    /// <summary>
    /// One tap's animation step: its clips are looked up by name on the container animator during
    /// Initialize, and Play runs them.
    /// </summary>
    [System.Serializable]
    protected class OnTapAnimation
    {
        [SerializeField]
        private string m_OnTapAnimationName = string.Empty;
        
        [SerializeField]
        private string m_IdleAnimationName = string.Empty;
        
        [SerializeField]
        private AudioClip m_SFXAudioClip = default(AudioClip);
        
        private TelraTia.CyteTec.PelviMex m_Animator = default(TelraTia.CyteTec.PelviMex);
        
        private AnimationClip m_OnTapClip = default(AnimationClip);
        
        private AnimationClip m_IdleClip = default(AnimationClip);

        #region Public Methods

        public void Initialize(TelraTia.CyteTec.PelviMex animator)
        {
            m_Animator = animator;

            if(m_Animator != null)
            {
                if(!string.IsNullOrEmpty(m_OnTapAnimationName))
                {
                    m_OnTapClip = m_Animator.GetAnimationClip( m_OnTapAnimationName, false );
                }

                if(!string.IsNullOrEmpty(m_IdleAnimationName))
                {
                    m_IdleClip = m_Animator.GetAnimationClip( m_IdleAnimationName, false );
                }
            }
        }

        public void Play()
        {
            // With an idle clip, that clip becomes the animator's only default clip and automatic
            // play is turned on; without one, automatic play is turned off. The sound effect plays
            // only together with a tap clip.
            if(m_IdleClip != null)
            {
                m_Animator.DefaultAnimations = new AnimationClip[]{ m_IdleClip };
                m_Animator.PlayAutomatically = true;
            }
            else
            {
                m_Animator.PlayAutomatically = false;
            }

            if(m_OnTapClip != null)
            {
                m_Animator.PlayAnimationClip( m_OnTapClip, null, true);
                if(m_SFXAudioClip != null)
                {
                    AudioManager.Instance.PlaySFX(m_SFXAudioClip);
                }
            }
        }

        #endregion
    }

	#endregion
	#region Const

    protected const float VO_WAIT_TIME = 10f;
    protected const float HINT_WAIT_TIME = 3.5f;

    #endregion

	#region Serialized

    [SerializeField]
    protected UIButton m_BreakOpenButton = default(UIButton);
	
    [SerializeField]
    protected SubMapTapHint m_Hint = default(SubMapTapHint);

	
	[SerializeField]
    protected List<OnTapAnimation> m_OnTapAnimations = new List<OnTapAnimation>();


	#endregion

	#region Member Variables
	
	protected int m_CurrentTapCount = 0;
    protected float m_Timer = 0.0f;
    protected float m_HintTimer = 0f;
	
	#endregion

	#region State

	protected override void OnDestroy()
	{
		base.OnDestroy();
	    if(m_BreakOpenButton != null)
	    {
	        m_BreakOpenButton.ButtonFiredResponse -= OnButtonTapped;
	    }
	}

	public override void OnBegin()
	{
		base.OnBegin();
		
        m_SupplyDropRewardContext.LoadRewardRevealPopup();
        GameEvents.Fire(GameEvent.OnSubMapFirstCrate, this, m_SupplyDropRewardContext);

        m_CurrentTapCount = 0;

        // Without a button or any tap animations there is nothing to tap, so the state is finished
        // at once.
        if(m_BreakOpenButton != null && m_OnTapAnimations.Count > 0)
        {
            m_BreakOpenButton.ButtonFiredResponse += OnButtonTapped;

            for(int i = 0; i < m_OnTapAnimations.Count; i++)
            {
                m_OnTapAnimations[i].Initialize(RewardContainerAnimator);
            }
        }
        else
        {
	        m_IsDone = true;
        }
	}


	public override void UpdateState()
	{
		base.UpdateState();	

        if (!PauseManager.Instance.IsPaused)
        {
            m_Timer += Time.deltaTime;

            // m_Timer is reset by every tap and after each event, so the event repeats every ten
            // seconds while the player stays idle. It is not reset in OnBegin.
            if(m_Timer >= VO_WAIT_TIME)
            {
                GameEvents.Fire(GameEvent.OnSubMapCrateInactivity, this, m_CurrentTapCount);
                RestartTimer();
            }

            m_HintTimer += Time.deltaTime;

            if (m_HintTimer >= HINT_WAIT_TIME)
            {
                m_HintTimer = 0.0f;

                if (m_Hint != null)
                {
                    m_Hint.StartHint();
                }
            }
        }
	}
	
	public override void OnEnd()
	{
		base.OnEnd();

        if(m_BreakOpenButton != null)
        {
		    // Unsubscribing here and in OnDestroy keeps the button from calling back after the
		    // state ends. Removing a handler that is not attached has no effect.
		    m_BreakOpenButton.ButtonFiredResponse -= OnButtonTapped;
            m_BreakOpenButton.SetEnabled(false);
        }
	}
	
	public override string GetNextStateId()
	{
		return eSupplyDropRewardStateId.REVEAL_STATE;
	}
	
	#endregion
	
    #region Animation 

    protected void RestartTimer()
    {
        m_Timer = 0f;
    }

    #endregion

    #region Button Callbacks

    protected virtual void OnButtonTapped()
    {
        RestartTimer();
        // The bound check keeps extra taps from indexing past the list. With three animations,
        // taps one to three play indices 0, 1 and 2, and the third tap brings the count to 3,
        // completing the state.
        if (m_CurrentTapCount < m_OnTapAnimations.Count)
        {
            m_OnTapAnimations[m_CurrentTapCount].Play();
        }
        
        if (m_Hint != null)
        {
            m_HintTimer = 0f;
            m_Hint.StopHint();
        }

        m_CurrentTapCount++;
	    if(m_CurrentTapCount >= m_OnTapAnimations.Count)
	    {
            m_SupplyDropRewardContext.SupplyDropInfo.Achievement.IsCompleted = true;
            AchievementManager.Instance.OnRewardInfoUpdated();
            m_IsDone = true;
	    }
    }

    #endregion
}
