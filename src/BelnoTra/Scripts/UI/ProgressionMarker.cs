/*
 * Plays a marker's reveal only once. Reveal moves it from HIDDEN to REVEALING, shows the
 * m_OnComplete object, plays a burst and a sound, then hands OnRevealComplete to BouncyScale if
 * one is attached, or calls it at once. OnRevealComplete sets REVEALED and runs the caller's
 * callback a single time. Other scripts poll CurrentState to learn when the reveal has ended.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionMarker : MonoBehaviour
{
    #region Statics
    public enum eState
    {
        HIDDEN,
        REVEALING,
        REVEALED
    }
    #endregion

    #region Fields
    [SerializeField]
    private GameObject m_OnComplete;
    [SerializeField]
    private ParticleSystem m_BurstParticle;

    private Action m_OnCompleteAction;
    private eState m_CurrentState;
    private BouncyScale m_Bounce;
    #endregion

    #region Properties
    public eState CurrentState
    {
        get { return m_CurrentState; }
    }
    #endregion

    #region Methods
    private void Awake()
    {
        if (m_OnComplete != null)
        {
            m_OnComplete.SetActive(false);
        }

        // Optional. Without it, Reveal reaches REVEALED within the same call.
        m_Bounce = GetComponent<BouncyScale>();
    }

    public void Reveal(Action onCompleteAction = null)
    {
        // Repeated calls do nothing, as does a call when no m_OnComplete object is assigned, so a
        // second call's callback is never stored or run.
        if (m_OnComplete != null && m_CurrentState == eState.HIDDEN)
        {
            m_BurstParticle.Play();
            AudioManager.Instance.PlaySFX("SSCICI_IG_MeterStar");

            m_OnCompleteAction = onCompleteAction;

            m_CurrentState = eState.REVEALING;
            m_OnComplete.SetActive(true);
            if (m_Bounce != null)
            {
                m_Bounce.StartBounce(OnRevealComplete);
            }
            else
            {
                OnRevealComplete();
            }
        }
    }

    private void OnRevealComplete()
    {
        m_CurrentState = eState.REVEALED;
        if (m_OnCompleteAction != null)
        {
            m_OnCompleteAction();
            // Cleared after running so that this callback fires at most once.
            m_OnCompleteAction = null;
        }
    }
    #endregion
}
