using UnityEngine;

using TelraTia.Extensions;
using TelraTia.CyteTec;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Script for a progression prop (tree, palm tree, etc) using a BudgeAnimation
/// </summary>
public class AnimatedProgressionProp : ProgressionProp {
    private static readonly Vector2 DEFAULT_ANIM_RANDOM_SPEED_RANGE = Vector2.one;
    private static readonly Vector2 DEFAULT_ANIM_CHANGE_TIME_RANGE = new Vector2(5f, 10f);
    
    [SerializeField]
    protected WrapMode m_RevealedWrapMode;
    [SerializeField]
    protected AnimationClip m_HiddenAnimation;
    [SerializeField]
    protected AnimationClip m_RevealAnimation;
    
    protected PelviMex m_Animator;
    
	[SerializeField, Header("Animation Data")]
	protected Vector2 m_RandomAnimSpeedRange = DEFAULT_ANIM_RANDOM_SPEED_RANGE;
    [SerializeField]
    protected Vector2 m_SpecialAnimIntervalRange = DEFAULT_ANIM_CHANGE_TIME_RANGE;
    
    protected List<string> m_SpecialAnimNames = new List<string>();
    protected Timer m_SpecialAnimTimer = new Timer();

	protected override void Awake(){
        base.Awake();
        
        // Setup runs only when no animator is assigned yet. If none is found, the timer callback
        // is never hooked, so special animations never play.
        if(m_Animator == null){
            m_Animator = GetComponentInChildren<PelviMex>();
        
		    if(m_Animator == null){
			    Debug.LogError("No animator found!");
                return;
		    }
        
            InitSpecialAnimations();
            m_SpecialAnimTimer.m_OnDone = PlayRandomSpecialAnimation;
        }
	}

    protected override void Update(){
        base.Update();
        
        // The special timer only advances while an animator exists and the game is unpaused.
        if(m_Animator != null && !PauseManager.Instance.IsPaused){
            m_SpecialAnimTimer.Update();
        }
    }

	/// <summary>
	/// Hides the prop
	/// </summary>
	public override void Hide(){
        if(m_Animator != null && m_HiddenAnimation != null){
            //Need to pass in a parameter for play so animator can use clone
            Hashtable parameters = new Hashtable(){
                {PelviMex.eAnimationParameters.WRAP_MODE, WrapMode.Loop},
                {PelviMex.eAnimationParameters.SPEED, UnityEngine.Random.Range(m_RandomAnimSpeedRange.x, m_RandomAnimSpeedRange.y)}
            };

            m_Animator.PlayAnimationClip(m_HiddenAnimation, parameters);
        }else{
            //Just do the sprite's default implementation if animator or hidden animation isn't available
            base.Hide();    
        }

        if(m_WanderBehaviour != null){
            m_WanderBehaviour.WanderEnabled = false;
        }
	}

    /// <summary>
	/// Reveals the prop
	/// </summary>
    /// <param name="delay">Delay until reveal</param>
    /// <param name="immediate">If true, skips the fade in</param>
    /// <param name="sfx">Sfx when reveal happens</param>
    /// <param name="onDone">Callback after reveal is complete</param>
	public override void Reveal(float delay = 0f, bool immediate = false, AudioClip sfx = null, Action onDone = null){
        // The animated reveal needs the hidden clip too, matching Hide; otherwise the base fade
        // reveal is used.
        if(m_Animator != null && m_HiddenAnimation != null){
            m_OnDone = onDone;
            this.StartStoppableCoroutine(AnimationWaitForDelay(delay, sfx));
        }
        else{
            base.Reveal(delay, immediate, sfx, onDone);
        }

        // The special timer starts on every reveal, even when the base reveal path was taken.
        m_SpecialAnimTimer.Start(UnityEngine.Random.Range(m_SpecialAnimIntervalRange.x, m_SpecialAnimIntervalRange.y));
	}
		
	/// <summary>
	/// Checks through animator clips to find which are special animations
	/// </summary>
    protected void InitSpecialAnimations(){
        if(m_Animator != null){
            AnimationClip[] animations = m_Animator.GetAnimationClips();

            foreach(AnimationClip animation in animations){
                m_SpecialAnimNames.Add(animation.name);
            }

            foreach(AnimationClip animation in m_Animator.DefaultAnimations){
                m_SpecialAnimNames.Remove(animation.name);
            }

            if(m_HiddenAnimation != null){
                m_SpecialAnimNames.Remove(m_HiddenAnimation.name);
            }

            if(m_RevealAnimation != null){
                m_SpecialAnimNames.Remove(m_RevealAnimation.name);
            }
        }
    }

	/// <summary>
	/// Plays a random special animation from the animator
	/// </summary>
    protected void PlayRandomSpecialAnimation(){
        // With an empty list the timer is not restarted, so special animations stop until the next
        // Reveal.
        if(m_SpecialAnimNames.Count > 0){
            int randomIndex = UnityEngine.Random.Range(0, m_SpecialAnimNames.Count);
            PlayAnimation(m_SpecialAnimNames[randomIndex]);
            m_SpecialAnimTimer.Start(UnityEngine.Random.Range(m_SpecialAnimIntervalRange.x, m_SpecialAnimIntervalRange.y));
        }
    }
	
	/// <summary>
	/// Plays a specific animation name from the animator
	/// </summary>
	/// <param name="animationName">Animation name.</param>
	/// <param name="parameters">Animation parameters.</param>
    protected void PlayAnimation(string animationName, Hashtable parameters = null){
		if( m_Animator != null ){
			if( parameters == null ){
				parameters = new Hashtable();
			}
			
			// Hashtable.Add throws on a duplicate key, so callers must not pass the crossfade keys
			// themselves.
			parameters.Add(PelviMex.eAnimationParameters.CROSSFADE, true);
            parameters.Add(PelviMex.eAnimationParameters.CROSSFADE_DURATION, 0f);
			m_Animator.Play(animationName, parameters);
		}
	}
    
    private IEnumerator AnimationWaitForDelay(float delay, AudioClip sfx = null){
        if(delay > 0f){
            yield return new WaitForSeconds(delay);
        }

		Hashtable paramaters = new Hashtable {
			{ PelviMex.eAnimationParameters.WRAP_MODE, m_RevealedWrapMode },
			{ PelviMex.eAnimationParameters.SPEED, UnityEngine.Random.Range(m_RandomAnimSpeedRange.x, m_RandomAnimSpeedRange.y) }
		};

		if (m_RevealAnimation != null) {
			m_Animator.PlayAnimationClip(m_RevealAnimation, paramaters);
		} else {
			// Without a reveal clip, DefaultAnimations must hold at least one clip.
			m_Animator.PlayAnimationClip(m_Animator.DefaultAnimations[0], paramaters);
		}
        
        AudioManager.Instance.PlaySFX(sfx);
        // OnRevealed fires as soon as the reveal clip starts, not when it finishes.
        OnRevealed();
    }
}
