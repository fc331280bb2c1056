using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Controls the chain lock UIButton.
/// </summary>
public class CreativityLabChain : UIButton
{
    #region Members

    #region Positions

    /// <summary>
    /// The local offset of the hint particles.
    /// </summary>
    private static readonly Vector3 HINT_OFFSET = new Vector3(0, -180, -2);

    /// <summary>
    /// Where the handle is positioned when hidden.
    /// </summary>
    [SerializeField]
    [Header("Movement")]
    private Vector3 m_HiddenPosition;

    /// <summary>
    /// Where the handle is positioned when shown.
    /// </summary>
    [SerializeField]
    private Vector3 m_ShownPosition;

    /// <summary>
    /// Where the handle is positioned when pulled.
    /// </summary>
    [SerializeField]
    private Vector3 m_PulledPosition;

    #endregion

    #region Speeds

    [SerializeField]
    [Header("iTween Speeds")]
    private float m_ShowSpeed;

    [SerializeField]
    private float m_HideSpeed;

    [SerializeField]
    private float m_PullSpeed;

    [SerializeField]
    private float m_PullToShownSpeed;

    [SerializeField]
    private float m_PullToHiddenSpeed;

    #endregion

    #region Misc

    [SerializeField]
    private CreativityLabFtuxHelper m_FtuxHelper = null;

    [SerializeField]
    private AudioClip m_OnChainShowSFX = null;

    #endregion

    /// <summary>
    /// Whether the handle is shown.
    /// </summary>
    private bool m_IsShown = false;

    /// <summary>
    /// Whether the handle is shown.
    /// </summary>
    public bool IsShown { get { return m_IsShown; } }

    /// <summary>
    /// Whether the handle is pulled.
    /// </summary>
    private bool m_IsPulled = false;

    /// <summary>
    /// The action to perform when the chain is pulled.
    /// </summary>
    private Action m_OnChainButtonDown = null;

    #endregion

    #region UIButton API

    protected override void Awake()
    {
        base.Awake();
        // Starts hidden whatever its scene placement. The positions are in world space.
        transform.position = m_HiddenPosition;
        m_IsShown = false;
    }

    public void Initialize(Action onChainButtonDown)
    {
        m_OnChainButtonDown = onChainButtonDown;
    }

    public void Show()
    {
        m_IsShown = true;
        GameEvents.Fire(GameEvent.OnCreativityLabChainAppears, this);

        AudioManager.Instance.PlaySFX(m_OnChainShowSFX);

        // Enables button input so the chain can be pulled.
        m_IsEnabled = true;
        MoveChain(m_ShownPosition, m_ShowSpeed, iTween.EaseType.easeOutBounce);
    }

    public void Hide()
    {
        m_IsShown = false;
        m_IsEnabled = false;
        // While pulled, no hide tween starts; OnChainReachedPullPosition sees m_IsShown is false
        // and moves to the hidden position.
        if (!m_IsPulled)
        {
            MoveChain(m_HiddenPosition, m_HideSpeed, iTween.EaseType.easeInBack, null);
        }
    }

    public override bool OnButtonDown()
    {
        // Presses are ignored unless shown. The method always returns false.
        if (m_IsShown)
        {
            base.OnButtonDown();

            if (m_OnChainButtonDown != null)
            {
                m_OnChainButtonDown();
            }

            // The flag is set before the tween so that a Hide during the pull does not start a
            // competing tween.
            m_IsPulled = true;
            MoveChain(m_PulledPosition, m_PullSpeed, iTween.EaseType.easeOutQuad, OnChainReachedPullPosition);

            m_FtuxHelper.CompleteFTUX();
        }

        return false;
    }

    #endregion

    #region Class API

    public void PlayHint(ParticleSystem particleSystem)
    {
        if (particleSystem != null)
        {
            particleSystem.transform.parent = this.transform;
            // The offset is local, so the particles follow the chain as it moves.
            particleSystem.transform.localPosition = HINT_OFFSET;
            particleSystem.Play();
        }
    }

    
    #endregion

    #region Misc

    /// <summary>
    /// A wrapper for iTween's MoveTo because we call it often with varying parameters.
    /// </summary>
    /// <param name="position">The position to move it to.</param>
    /// <param name="speed">The speed to move to the position.</param>
    /// <param name="easetype">The ease type to move to the position.</param>
    /// <param name="onComplete">The action to perform when the movement is finished.</param>
    private void MoveChain(Vector3 position, float speed, iTween.EaseType easetype, Action onComplete = null)
    {
        Hashtable moveProps = new Hashtable();

        moveProps.Add("position", position);
        moveProps.Add("speed", speed);
        moveProps.Add("easetype", easetype);

        if (onComplete != null)
        {
            // iTween invokes the callback by name on oncompletetarget. It must be a method of a
            // component on this GameObject; a lambda's name matches no method there.
            moveProps.Add("oncomplete", onComplete.Method.Name);
            moveProps.Add("oncompletetarget", gameObject);
        }
        iTween.MoveTo(gameObject, moveProps);
    }

    /// <summary>
    /// Called after the chain is pulled completely upwards.
    /// </summary>
    private void OnChainReachedPullPosition()
    {
        m_IsPulled = false;
        // Returns to the shown or hidden position depending on whether Hide ran during the pull.
        MoveChain(m_IsShown ? m_ShownPosition : m_HiddenPosition, m_IsShown ? m_PullToShownSpeed : m_PullToHiddenSpeed,
            m_IsShown ? iTween.EaseType.easeOutBounce : iTween.EaseType.easeInBack, null);
    }

    #endregion
}
