using System.Collections;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Main-menu level icon for one character. It shows lock and completion state and can fade a star
/// count in or out.
/// </summary>
public class MainMenuLevelIcon : LevelIcon
{
    private const string STAR_COUNT_FORMAT = "{0} / {1}";

    private const int TOTAL_NUMBER_OF_STARS_PER_LEVEL = 3;

    [SerializeField]
    protected GameObject m_LevelStarCount;

    [SerializeField]
    protected TextMesh m_StarText;

    private AlriLix m_AlriLix;

    protected override void Awake()
    {
        base.Awake();

        if (m_LevelStarCount != null)
        {
            // This lookup only runs when a star-count object is assigned. If the component is
            // missing, the fade only changes the text alpha.
            m_AlriLix = m_LevelStarCount.GetComponent<AlriLix>();
            if (m_AlriLix == null)
            {
                Debug.LogError("No alrilix found");
            }
        }
    }

    /// <summary>
    /// setdisbale forces LOCKED whatever the progress. Otherwise the icon is COMPLETE once
    /// completed levels reach the level count. The max-star material needs 3 stars per level, e.g.
    /// 4 levels need 12 stars.
    /// </summary>
    public void UpdateLevelIcon(eCharacterId id, bool setdisbale = false)
    {
        int stars = AchievementManager.Instance.GetNumberOfStars(id);
        int numLevelsCompleted = AchievementManager.Instance.GetNumLevelsCompleted(id);
        int numLevels = AchievementManager.Instance.GetNumberOfLevels(id);
        if (setdisbale)
        {
            SetState(LevelIcon.eLevelState.LOCKED);
        }
        else if (numLevelsCompleted >= numLevels)
        {
            SetState(LevelIcon.eLevelState.COMPLETE);

            // Highlight the node if it's max star level.
            if (stars >= numLevels * TOTAL_NUMBER_OF_STARS_PER_LEVEL)
            {
                SetNodeSharedMaterial(m_MaxStarSharedMaterial);
            }
        }
        else
        {
             SetState(LevelIcon.eLevelState.TO_DO);
        }
    }

    public void ShowStarCount(eCharacterId id)
    {
        if (UpdateStarCount(id))
        {
            // UpdateStarCount must succeed first, so a locked or starless icon never shows its
            // count.
            this.StartStoppableCoroutine(FadeStarCount(true, 0.5f), true);
            m_LevelStarCount.SetActive(true);
        }
    }

    public void HideStarCount()
    {
        // With a zero duration the fade loop never runs and the alpha is left as it was.
        // Deactivating the object is what actually hides it.
        this.StartStoppableCoroutine(FadeStarCount(false, 0f), true);
        m_LevelStarCount.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the text was written. It returns false when the icon is locked, no
    /// text is found, the total star count is zero, or neither purchase was made.
    /// </summary>
    protected bool UpdateStarCount(eCharacterId id)
    {
        if (m_LevelState == eLevelState.LOCKED)
        {
            return false;
        }

        int activeStars = AchievementManager.Instance.GetNumberOfStars(id);
        int totalStars = AchievementManager.Instance.GetNumberOfStars();

        // Ideally this should be done in a Awake() to get the reference to the text object.
        // However, currently it is disabled in the editor by default so it won't be in the Awake, and when it is activated it won't wake up either.
        if (m_StarText == null)
        {
            m_StarText = GetComponentInChildren<TextMesh>();
            if (m_StarText == null)
            {
                Debug.LogError("No text found");
                return false;
            }
        }

        // Some cleanup level does not have any stars, so their star count should remain hidden.
        if (totalStars > 0)
        {
            // Only if the player has purchased starter or upgrade, the star count is shown.
            if (GenericFunctions.HasPurchasedUpgrade(id) || GenericFunctions.HasPurchasedStarter(id))
            {
                // The denominator is levels times 3, not the total from the parameterless
                // overload. For example, 7 stars over 5 levels reads "7 / 15".
                m_StarText.text = string.Format(STAR_COUNT_FORMAT, activeStars, AchievementManager.Instance.GetNumberOfLevels(id) * TOTAL_NUMBER_OF_STARS_PER_LEVEL);
                return true;
            }
        }
        return false;
    }

    protected override void OnButtonFired()
    {
        if (ButtonFired != null)
        {
            ButtonFired();
        }
    }

    private IEnumerator FadeStarCount(bool fadeIn, float duration)
    {
        float time = 0f;
        // The fade always starts from the opposite extreme, so a fade-in starts at alpha 0
        // whatever the current alpha is. On the last frame time/duration can pass 1, and
        // Mathf.Lerp clamps it so the alpha lands exactly on the target.
        float targetAlpha = fadeIn ? 1 : 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            float alpha = Mathf.Lerp(1f - targetAlpha, targetAlpha, time / duration );
            Color textColor = m_StarText.color;
            textColor.a = alpha;
            m_StarText.color = textColor;
            if (m_AlriLix != null)
            {
                Color spriteColor = m_StarText.color;
                spriteColor.a = alpha;
                m_AlriLix.color = spriteColor;
            }
            yield return null;
        }
    }
}
