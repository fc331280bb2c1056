using UnityEngine;
using TelraTia.CyteTec;
using TelraTia.Extensions;
using System;
using System.Collections.Generic;

/// <summary>
/// Base handling for animated hand hints that show the player what to do in a minigame.
/// </summary>
public class HandHint : MonoBehaviour
{
    protected const string ANIM_NAME_IDLE = "Idle";
    protected const string ANIM_NAME_TOUCH_START = "Hold";
    protected const string ANIM_NAME_TOUCH_END = "Release";
    protected const string ANIM_NAME_TOUCHING = "Hold_Idle";
    protected const string ANIM_NAME_CLICK = "Tap";

    public const string HINT_PREFAB_PATH = "Animations/HandHintsAnimation/Prefab/HandHintsAnimation";

    /// <summary>
    /// Default for m_CenteredOffset. TapHint uses it as the hand's start position.
    /// </summary>
    public static readonly Vector3 POINTING_FINGER_CENTERED_OFFSET = new Vector3(77f, -77f, 0f);
    private const float DELAY_BEFORE_END = 0.5f;

    public bool IsPlaying
    {
        get { return m_IsPlaying; }
    }

    public Action OnStartDelegate
    {
        get { return m_OnStart; }
        set { m_OnStart = value; }
    }
    public Action OnDoneDelegate
    {
        get { return m_OnDone; }
        set { m_OnDone = value; }
    }
    public Action<Vector3> OnUpdateDelegate
    {
        get { return m_OnUpdate; }
        set { m_OnUpdate = value; }
    }

    public Vector3 CenteredOffset
    {
        get { return m_CenteredOffset; }
        set { m_CenteredOffset = value; }
    }

    /// <summary>
    /// Builds the clip dictionary on first read from m_Animator, so it must not be read before
    /// Awake has set the animator.
    /// </summary>
    private Dictionary<string, AnimationClip> AnimationClips
    {
        get
        {
            PopulateAnimationClipDictionary();
            return m_AnimationClips;
        }
    }

    [SerializeField]
    [HeaderAttribute("VO Hint")]
    protected string m_HintVOPath = string.Empty;
    
    [SerializeField]
    [HeaderAttribute("Centered Offset")]
    protected Vector3 m_CenteredOffset = POINTING_FINGER_CENTERED_OFFSET;
    
    protected PelviMex m_Animator;
    protected GameObject m_HandHint;
    protected ParticleSystem m_ParticleTrail;
    protected Timer m_GeneralTimer = new Timer(0f);

    protected Action m_OnStart;
    protected Action<Vector3> m_OnUpdate;
    protected Action m_OnDone;

    protected Vector3 m_StartPosition = Vector3.zero;
    protected Vector3 m_StartScale = Vector3.one;
    protected bool m_IsPlaying = false;

    private Dictionary<string, AnimationClip> m_AnimationClips = null;
    
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected virtual void Awake()
    {
        // An animator already among the children is reused. Otherwise the hint prefab is loaded
        // from Resources and parented here.
        m_Animator = GetComponentInChildren<PelviMex>();
        if(m_Animator == null) // Instantiate if doesn't already exist
        {
            m_HandHint =
                Instantiate(Resources.Load(HINT_PREFAB_PATH), Vector3.zero, Quaternion.identity) as GameObject;
            // Reparent first, then reset the local transform, so the prefab sits at this object's
            // origin wherever it was instantiated.
            m_HandHint.transform.parent = transform;
            m_HandHint.transform.localPosition = Vector3.zero;
            m_HandHint.transform.localEulerAngles = Vector3.zero;
            m_HandHint.transform.localScale = Vector3.one;

            m_Animator = m_HandHint.GetComponent<PelviMex>();
        }
        else
        {
            m_HandHint = m_Animator.gameObject;
        }
        m_Animator.gameObject.ChangeLayersRecursively("UI");
        m_ParticleTrail = m_HandHint.GetComponentInChildren<ParticleSystem>();

        // Rest position and scale are captured once here. The base StartHint restores them on
        // every run.
        m_StartPosition = m_HandHint.transform.localPosition;
        m_StartScale = m_HandHint.transform.localScale;

        // Stays hidden until a hint is started.
        m_HandHint.SetActive(false);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected virtual void Update()
    {
        // While paused the timer is not advanced, so pending animation callbacks and the end delay
        // wait too.
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_GeneralTimer.Update();
    }

    /// <summary>
    /// Start the hint visual animation.
    /// </summary>
    public virtual void StartHint()
    {
        m_IsPlaying = true;

        // Adjust for its parent's transform so that the animation is visible regardless of scale and flipping.
        Vector3 scale = transform.lossyScale;
        // Keeps only the sign of x and y, so a mirrored parent still mirrors the hand at unit
        // size. For example, a lossyScale of (-2, 0.5, 3) becomes (-1, 1, 1).
        scale.x = (scale.x < 0f) ? -1 : 1;
        scale.y = (scale.y < 0f) ? -1 : 1;
        scale.z = 1f;
        transform.SetLossyScale(scale);

        // Setup the hint animation
        m_HandHint.transform.localPosition = m_StartPosition;
        m_HandHint.transform.localScale = m_StartScale;
        m_HandHint.SetActive(true);

        // Play the animation
        Hint();
    }

    /// <summary>
    /// Start the hint visual animation using the designated parameters.
    /// </summary>
    /// <param name="parameters">A dictionary of parameters to plug into the current hint.</param>
    public virtual void StartHint(Dictionary<string, object> parameters)
    {
        // Virtual because not all hints should have this
    }

    /// <summary>
    /// Stop teh currently playing hint, callbacks included.
    /// </summary>
    public void StopHint()
    {
        // This parameterless overload is the one EndHint hands to the timer as its done callback.
        StopHint(true);
    }

    /// <summary>
    /// Stop the currently playing hint.
    /// </summary>
    public virtual void StopHint(bool withCallbacks)
    {
        // Stops the clip, the tween, the visibility and the trail together, so no part keeps
        // running after a stop.
        m_Animator.Stop();
        iTween.Stop(m_HandHint);
        m_HandHint.SetActive(false);
        if(m_ParticleTrail != null)
        {
            m_ParticleTrail.Stop(true);
        }
        // Cleared before m_OnDone runs, so the callback sees IsPlaying as false and may start a
        // new hint.
        m_IsPlaying = false;

        // Passing false resets the hint silently. SinglePathHint does this before each restart.
        if(withCallbacks && m_OnDone != null)
        {
            m_OnDone();
        }
    }

    /// <summary>
    /// The actual hinting that happens after hand hint setup.
    /// </summary>
    protected virtual void Hint()
    {
        OnHintStarted();
        // Default hint is a single tap. The click clip's length decides when OnClickHintDone
        // fires.
        PlayAnimation(ANIM_NAME_CLICK, OnClickHintDone, null, ANIM_NAME_IDLE);
    }

    /// <summary>
    /// Callback for when the hint animation has started.
    /// </summary>
    protected virtual void OnHintStarted()
    {
        if(m_ParticleTrail != null && !m_ParticleTrail.isPlaying)
        {
            m_ParticleTrail.Play(true);
        }

        if (m_OnStart != null)
        {
            m_OnStart();
        }
    }
    /// <summary>
    /// Callback for while the hint animation plays, reports updates of the current hint position.
    /// </summary>
    protected virtual void OnHintUpdated()
    {
        if(m_OnUpdate != null)
        {
            m_OnUpdate(m_HandHint.transform.position);
        }
    }

    /// <summary>
    /// Callback for when the hint animation is done.
    /// </summary>
    protected virtual void OnHintDone()
    {
        if(m_ParticleTrail != null)
        {
            m_ParticleTrail.Stop(true);
        }
    }

    /// <summary>
    /// End the hint.
    /// </summary>
    protected void EndHint()
    {
        // OnDone fires DELAY_BEFORE_END (0.5 s) after the last animation ends. Any pending timer
        // callbacks are replaced.
        StartTimer(DELAY_BEFORE_END, StopHint);
    }

    /// <summary>
    /// Handler function for starting the hinting timer.
    /// </summary>
    /// <param name="time">The length of the timer.</param>
    /// <param name="onDone">Callback for when the timer is done.</param>
    /// <param name="onUpdate">Callback for when the timer updates.</param>
    protected void StartTimer(float time, Timer.OnDone onDone = null, Timer.OnUpdate onUpdate = null)
    {
        // There is one shared timer, so starting it overwrites the callbacks of whatever it was
        // timing.
        m_GeneralTimer.m_OnUpdate = onUpdate;
        m_GeneralTimer.m_OnDone = onDone;
        m_GeneralTimer.Start(time);
    }

    /// <summary>
    /// Helper to play a predetermined animation.
    /// There should never be a time where there are two animations at once to play without one of them being idle for some time.
    /// </summary>
    /// <param name="finiteAnimation">The full, non-repeating animation to play.</param>
    /// <param name="idleAnimation">The animation to autoplay after the finite animation, commonly Idle and shouldn't be
    /// passed if none</param>
    protected void PlayAnimation(string finiteAnimation = "", string idleAnimation = "")
    {
        // Play if animation exists in the animation dictionary
        if (AnimationClips.ContainsKey(idleAnimation))
        {
            // Autoplay is on only when the idle name is in the dictionary. Any other name turns it
            // off.
            m_Animator.PlayAutomatically = true;
            m_Animator.SetIdleAnimations(new AnimationClip[] { AnimationClips[idleAnimation] });
        }
        else // Worst case scenario, none
        {
            m_Animator.PlayAutomatically = false;
        }

        // A finite name missing from the dictionary plays nothing.
        if (AnimationClips.ContainsKey(finiteAnimation))
        {
            m_Animator.PlayAnimationClip(AnimationClips[finiteAnimation], null, true);
        }
        // Speed is reset to 1 on every play.
        m_Animator.Speed = 1f;
    }

    /// <summary>
    /// Helper to play a predetermined animation.
    /// Callback varient.
    /// </summary>
    /// <param name="finiteAnimation">The full, non-repeating animation to play.</param>
    /// <param name="onDone">Callback for when the non-repeating animation is done.</param>
    /// <param name="onUpdate">Callback for during the timer length of hte non-repeating timer.</param>
    /// <param name="idleAnimation">The animation to autoplay after the finite animation, commonly Idle and shouldn't be
    /// passed if none</param>
    protected void PlayAnimation(string finiteAnimation, Timer.OnDone onDone, Timer.OnUpdate onUpdate = null, string idleAnimation = "")
    {
        PlayAnimation(finiteAnimation, idleAnimation);
        // The timer length equals the clip length, so onDone follows the clip's end. A missing
        // clip gives a 0 s timer, so the callbacks are still driven by the timer.
        StartTimer(AnimationClips.ContainsKey(finiteAnimation) ?
            AnimationClips[finiteAnimation].length : 0f, onDone, onUpdate);
    }

    /// <summary>
    /// Helper to get the length of an animation.
    /// </summary>
    /// <param name="animationName">Name of the animation to check.</param>
    /// <returns>Length of the animation.</returns>
    protected float AnimationTime(string animationName)
    {
        // Asks the animator directly rather than the clip dictionary.
        return m_Animator.GetAnimationClipLength(animationName);
    }

    /// <summary>
    /// Callback wrapper for when the needed amount of taps happen.
    /// </summary>
    private void OnClickHintDone()
    {
        OnHintDone();
        EndHint();
    }

    private void PopulateAnimationClipDictionary()
    {
        // Built only once. Later calls reuse the same dictionary.
        if (m_AnimationClips == null)
        {
            m_AnimationClips = GenericFunctions.BuildAnimationClipDictionary(m_Animator, new string[] {
                ANIM_NAME_IDLE,
                ANIM_NAME_TOUCH_START,
                ANIM_NAME_TOUCH_END,
                ANIM_NAME_TOUCHING,
                ANIM_NAME_CLICK
            });
        }
    }
}
