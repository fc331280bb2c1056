/*
 * Shows the star total as a counter that can lag behind the true total: the text comes from a
 * saved displayed count, and RevealSequence later counts it up to the real value one tick at a
 * time. Start hides the god rays and adds their renderers to the fade list, fills the text, shows
 * or hides the anchor and hooks the button, which triggers the star menu flow action.
 * RefreshSparkles switches sparkles and god rays on when a delivered, unfinished chest reward is
 * affordable. OnDestroy saves the true total as the displayed count, so the next counter starts
 * from it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;
using System;
using System.Collections.Generic;
using TelraTia.Extensions;

public class StarCounter : MonoBehaviour
{
    public const string STAR_MENU_KEY = "GO_TO_STAR_MENU_POPUP";
    public const string DISPLAYED_STAR_COUNT_KEY = "DisplayedStarCount";
    private const float DELAY_PER_TICK = 0.3f;
    private const float RAY_REVEAL_TIME = 0.25f;
    [SerializeField]
    protected GameObject m_Anchor;
    [SerializeField]
    protected TextMeshPro m_Amount;
    [SerializeField]
    protected List<Renderer> m_AssetRenderers;
    [SerializeField]
    protected BoxCollider m_Collider;
    [SerializeField]
    protected GodRays m_GodRays;
    [SerializeField]
    protected ParticleSystem m_Sparkles;
    [SerializeField]
    protected ParticleSystem m_RevealBurst;
    [SerializeField]
    protected UIButton m_Button;
    [SerializeField]
    protected List<AudioClip> m_Sfxs = new List<AudioClip>();
    /// <summary>
    /// Value currently shown in the text; RevealSequence counts up from it.
    /// </summary>
    protected int m_CurrentStarCount;
    public GameObject Scene 
    {
        get;
        set;
    }

    // My methods

    protected void Start()
    {
        if (m_GodRays != null)
        {
            // God ray renderers join the fade list before the rays are hidden, so Fade covers them
            // too.
            m_AssetRenderers.AddRange(m_GodRays.GetComponentsInChildren<Renderer>(true));
            m_GodRays.gameObject.SetActive(false);
        }
        UpdateText();
        ShowStarCount();
        if (m_Button != null)
        {
            m_Button.ButtonFiredResponse += new UIButtonResponse(OnButtonFired);
        }
    }

    protected void OnDestroy()
    {
        // Save the "displayed" star count to be equal to the "true" star count
        int num = AchievementManager.Instance.GetNumberOfStars();
        SaveManager.Instance.Save(DISPLAYED_STAR_COUNT_KEY, num);
        if (m_Button != null)
        {
            // Removing a new delegate for the same method and target detaches the handler added in
            // Start.
            m_Button.ButtonFiredResponse -= new UIButtonResponse(OnButtonFired);
        }
    }

    public void EnableButton(bool enable)
    {
        if (m_Button != null)
        {
            m_Button.SetEnabled(enable);
        }
    }

    public void Hide()
    {
        m_Anchor.SetActive(false);
    }

    public void ShowStarCount()
    {
        // The anchor appears only once at least one star is earned; otherwise the whole counter is
        // hidden.
        if (AchievementManager.Instance.GetNumberOfStars() >= 1)
        {
            if (m_Anchor != null)
            {
                m_Anchor.SetActive(true);
            }
            UpdateText();
            RefreshSparkles();
        }
        else
        {
            Hide();
        }
    }

    public void UpdateText()
    {
        // Getting the amount from the displayed count will prevent the num from going down in the UI prematurely
        m_CurrentStarCount = SaveManager.Instance.Load(DISPLAYED_STAR_COUNT_KEY, 0);
        if (m_Amount != null)
        {
            m_Amount.text = m_CurrentStarCount.ToString();
        }
    }

    public void Fade(float targetAlpha, float duration, bool enableCollider = false, float delay = 0f)
    {
        this.StartStoppableCoroutine(GenericFunctions.FadeTextMeshPro(m_Amount.renderer, targetAlpha, duration, delay));
        this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(m_AssetRenderers, targetAlpha, duration, delay));
        if (m_Collider != null)
        {
            // The collider follows the argument, so a fade called with the default turns the
            // collider off.
            m_Collider.enabled = enableCollider;
        }
    }

    public void RevealNewStarCount(Action onDone = null)
    {
        StartCoroutine(RevealSequence(onDone));
    }

    public void RefreshSparkles()
    {
        int num = AchievementManager.Instance.GetNumberOfStars();
        foreach (eCharacterId item in eCharacterId.STRAWBERRY.Values)
        {
            List<ChestRewardInfo> chestRewardsForCharacter = AchievementManager.Instance.GetChestRewardsForCharacter(item);
            foreach (ChestRewardInfo item2 in chestRewardsForCharacter)
            {
                // The first delivered, uncompleted reward whose star cost fits within the total
                // switches both effects on and ends the search; if none match, both are switched
                // off.
                if (item2.HasBeenDelivered && !item2.Achievement.IsCompleted && item2.StarCost <= num)
                {
                    EnableSparkles(true);
                    EnableGodRays(true);
                    return;
                }
            }
        }
        EnableSparkles(false);
        EnableGodRays(false);
    }

    // Support methods

    private void OnButtonFired()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // With a scene object attached, the game is paused with VOPausable set to false and the
        // object is passed to the star menu, which loads additively.
        if (this.Scene != null)
        {
            PauseManager.Instance.VOPausable = false;
            PauseManager.Instance.Pause();
            parameters.Add("Scene_Object", this.Scene);
        }
        FlowManager.Instance.TriggerAction(STAR_MENU_KEY, parameters, null, LoadSceneMode.Additive);
    }

    private void EnableSparkles(bool enable)
    {
        if (m_Sparkles != null)
        {
            if (enable)
            {
                m_Sparkles.Play();
            }
            else
            {
                m_Sparkles.Stop();
            }
        }
    }

    private void EnableGodRays(bool enable)
    {
        if (m_GodRays != null)
        {
            // Checking activeSelf keeps a repeated call from replaying the scale tween on rays
            // already in the wanted state.
            if (enable && !m_GodRays.gameObject.activeSelf)
            {
                m_GodRays.gameObject.SetActive(true);
                m_GodRays.transform.localScale = Vector3.zero;
                Hashtable args = new Hashtable();
                args.Add("scale", Vector3.one);
                args.Add("time", RAY_REVEAL_TIME);
                args.Add("easetype", iTween.EaseType.easeInOutQuad);
                iTween.ScaleTo(m_GodRays.gameObject, args);
            }
            else if (!enable && m_GodRays.gameObject.activeSelf)
            {
                Hashtable args = new Hashtable();
                args.Add("scale", Vector3.zero);
                args.Add("time", RAY_REVEAL_TIME);
                args.Add("easetype", iTween.EaseType.easeInOutQuad);
                // iTween calls DisableGodRays by name on this object after the shrink, so the rays
                // are deactivated only once scaled to zero.
                args.Add("oncomplete", nameof(DisableGodRays));
                args.Add("oncompletetarget", this.gameObject);
                iTween.ScaleTo(m_GodRays.gameObject, args);
            }
        }
    }

    private void DisableGodRays()
    {
        m_GodRays.gameObject.SetActive(false);
    }

    private void AppendLeft(GameObject left, GameObject right, float offset = 0f)
    {
        if (left != null && right != null)
        {
            Renderer rightRenderer = right.GetComponent<Renderer>();
            Renderer leftRenderer = left.GetComponent<Renderer>();
            if (rightRenderer != null && leftRenderer != null)
            {
                float rightMinX = rightRenderer.bounds.min.x;
                // halfWidth is the distance from the left object's pivot to its right edge.
                // Example: right min x 2, left bounds max x 1.5 with pivot at 1 and offset 0.1
                // gives halfWidth 0.5 and a new x of 1.4, putting the left object's right edge at
                // 1.9.
                float halfWidth = leftRenderer.bounds.max.x - leftRenderer.transform.position.x;
                left.transform.position = new Vector3(rightMinX - halfWidth - offset, left.transform.position.y, left.transform.position.z);
            }
        }
    }

    private IEnumerator RevealSequence(Action onDone = null)
    {
        // calculate total stars
        int totalStars = AchievementManager.Instance.GetNumberOfStars();
        // The displayed count is saved as the true total before the animation, so a counter
        // created later shows the full total even if this one stops midway.
        SaveManager.Instance.Save(DISPLAYED_STAR_COUNT_KEY, totalStars);
        // play burst
        if (totalStars > 0)
        {
            if (m_RevealBurst != null)
            {
                m_RevealBurst.Play();
            }
            // iterate through amount of new stars
            if (m_Amount != null)
            {
                // Example: shown 3, total 6 gives three ticks of 0.3 seconds each, playing clips
                // 0, 1, 0 when there are two; a difference of zero or less runs no ticks.
                int difference = totalStars - m_CurrentStarCount;
                for (int i = 0; i < difference; i++)
                {
                    yield return new WaitForSeconds(DELAY_PER_TICK);
                    // play corresponding sfx
                    if (m_Sfxs.Count > 0)
                    {
                        AudioManager.Instance.PlaySFX(m_Sfxs[i % m_Sfxs.Count]);
                    }
                    // increment star count
                    m_CurrentStarCount++;
                    // update text
                    m_Amount.text = m_CurrentStarCount.ToString();
                }
            }
        }
        // do onDone after loop
        if (onDone != null)
        {
            onDone.Invoke();
        }
    }
}
