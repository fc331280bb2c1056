/*
 * A decoration with a looping idle animation and a one-shot tap animation, played through a
 * PelviMex found among its children. The clip lookup is built once from the idle and tap names.
 * Awake records the animator's starting local position so SetEnabled can move it to the hidden
 * position and back. Pausing sets the animator speed to 0 and resuming sets it to 1; the pausable
 * helper is unregistered on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.CyteTec;

public class DecorationAnimated : Decoration, IPausable
{
    [Header("Animations")]
    [SerializeField] protected string m_IdleAnimation = "Idle";
    [SerializeField] protected string m_OnTapAnimation = "Tap";

    protected const string IDLE_ANIM_NAME = "Idle";
    protected const string ON_TAP_ANIM_NAME = "Tap";

    protected PelviMex m_DecorationAnimator;
    protected Dictionary<string, AnimationClip> m_AnimationClips;

    protected PelviMex DecorationAnimator
    {
        get
        {
            if (m_DecorationAnimator == null)
            {
                // Includes inactive children, so the lookup also works while the visual is hidden.
                m_DecorationAnimator = GetComponentInChildren<PelviMex>(true);
            }

            return m_DecorationAnimator;
        }
    }

    protected Dictionary<string, AnimationClip> AnimationClips
    {
        get
        {
            GetAnimationClips();
            return m_AnimationClips;
        }
    }

    protected Vector3 m_InititialPosistion;
    private PausableComponent m_PausableComponent = null;

    protected override void Awake()
    {
        base.Awake();
        // This must run before any SetEnabled(false), which moves the animator away from this
        // position.
        m_InititialPosistion = DecorationAnimator.transform.localPosition;

        m_PausableComponent = new PausableComponent(this);
    }

    protected override void Start()
    {
        base.Start();
        DecorationAnimator.SetIdleAnimations(new AnimationClip[] { AnimationClips[m_IdleAnimation] });
    }

    protected override void OnDestroy()
    {
        if (m_PausableComponent != null)
        {
            m_PausableComponent.Unregister();
        }

        base.OnDestroy();
    }

    public override void SetEnabled(bool isEnabled)
    {
        base.SetEnabled(isEnabled);

        if (!isEnabled)
        {
            DecorationAnimator.transform.localPosition = Decoration.HIDDEN_POSITION;
        }
        else
        {
            DecorationAnimator.transform.localPosition = m_InititialPosistion;
        }
    }

    public override bool OnButtonDown()
    {
        // Nothing is replayed while the tap clip is already the current animation.
        if (base.OnButtonDown() && DecorationAnimator.CurrentAnimation != m_OnTapAnimation)
        {
            DecorationAnimator.PlayAnimationClip(AnimationClips[m_OnTapAnimation]);
            return true;
        }

        return false;
    }

    public void OnPause()
    {
        // Uses the field, so pausing does nothing if the animator was never looked up.
        if (m_DecorationAnimator != null)
        {
            m_DecorationAnimator.Speed = 0;
        }
    }
    public void OnResume()
    {
        if (m_DecorationAnimator != null)
        {
            m_DecorationAnimator.Speed = 1;
        }
    }

    protected void GetAnimationClips()
    {
        if (m_AnimationClips == null)
        {
            // Built on first access only; later changes to the clip names are not picked up.
            m_AnimationClips = GenericFunctions.BuildAnimationClipDictionary(DecorationAnimator, new string[] { m_IdleAnimation, m_OnTapAnimation });
        }
    }
};
