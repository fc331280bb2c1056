/*
 * Replaces the slotted food item with a final asset that grows into place while a wave animation
 * plays. Awake caches the final asset's scale and position and hides it, and slotting initialises
 * the wave and shows the asset at zero scale. Each dispensing update scales and slides the asset
 * by the ratio, plays the wave start once, and plays the end once the ratio reaches
 * m_RatioToStopAnimation. ResetWave runs on Awake and on removal and re-arms both plays.
 */
using UnityEngine;

public class WaveDispensingSlotHandler : ApplianceSlotHandler
{
    [SerializeField, Header("Final Assets")] protected GameObject m_FinalAsset = null;

    [Header("Wave")]
    [SerializeField] private WaveDispensingAnimation m_WaveAnimation = null;
    /// <summary>
    /// With the default of 0, the end animation plays in the same update as the start.
    /// </summary>
    [SerializeField, Range(0, 1)] protected float m_RatioToStopAnimation = 0;

    /// <summary>
    /// Offset from the cached start position at ratio 0, shrinking to none at 1.
    /// </summary>
    [SerializeField] protected Vector3 m_HiddenPosition = Vector3.zero;

    protected bool m_HasStartedAnimation = false;
    protected bool m_HasStoppedAnimation = false;

    private Vector3 m_StartScale = Vector3.one;
    private Vector3 m_StartPosition = Vector3.zero;

    // Functions.
    protected virtual void Awake()
    {
        ResetWave();

        // Start with assets hidden.
        if (m_FinalAsset != null)
        {
            // Cached before hiding, so dispensing can scale and place the asset relative to its
            // authored values.
            m_StartScale = m_FinalAsset.transform.localScale;
            m_StartPosition = m_FinalAsset.transform.localPosition;
            m_FinalAsset.gameObject.SetActive(false);
        }
    }

    // Overrides.
    #region ApplianceSlotHandler.
    public override void OnItemSlotted(FoodItem foodItem)
    {
        // Initialize wave anim and start.
        base.OnItemSlotted(foodItem);
        if (m_WaveAnimation != null)
        {
            m_WaveAnimation.Initialize(foodItem);
        }

        // Hide asset.
        m_FoodItem.gameObject.SetActive(false);

        // Reset final asset.
        if (m_FinalAsset != null)
        {
            m_FinalAsset.gameObject.SetActive(true);
            // Zero scale keeps the now-active asset invisible until dispensing grows it.
            m_FinalAsset.transform.localScale = Vector3.zero;
        }
    }

    public override void OnItemRemoved()
    {
        // Remove animations.
        ResetWave();

        if (m_FinalAsset != null)
        {
            m_FinalAsset.gameObject.SetActive(false);
        }

        // Make sure fod item is set to active.
        if (m_FoodItem != null)
        {
            m_FoodItem.gameObject.SetActive(true);
        }

        base.OnItemRemoved();
    }

    public override void OnDispensingFromSlot(float completionRatio)
    {
        // Increase the size of the final asset with respect to the completion ratio.
        base.OnDispensingFromSlot(completionRatio);

        if (m_FinalAsset != null)
        {
            // For example, ratio 0.5 with start scale (2, 2, 2) and m_HiddenPosition (0, -10, 0)
            // gives scale (1, 1, 1) and an offset of (0, -5, 0).
            m_FinalAsset.transform.localScale = m_StartScale * completionRatio;
            m_FinalAsset.transform.localPosition = m_StartPosition + m_HiddenPosition * (1 - completionRatio);
        }

        // Wave start anim.
        if (!m_HasStartedAnimation)
        {
            if (m_WaveAnimation != null)
            {
                m_WaveAnimation.gameObject.SetActive(true);
                m_WaveAnimation.PlayStartAnimation();
                // This is set only when an animation is assigned, so without one neither the start
                // nor the end plays.
                m_HasStartedAnimation = true;
            }
        }

        // Wave end anim.
        if (m_HasStartedAnimation && 
            !m_HasStoppedAnimation && 
            completionRatio >= m_RatioToStopAnimation)
        {
            if (m_WaveAnimation != null)
            {
                // Both flags stay set until ResetWave runs on removal, so each animation plays
                // once per slotted item.
                m_HasStoppedAnimation = true;
                m_WaveAnimation.PlayEndAnimation();
            }
        }
    }
    #endregion

    // Functions.
    protected virtual void ResetWave()
    {
        // Remove animations.
        if (m_WaveAnimation != null)
        {
            m_WaveAnimation.gameObject.SetActive(false);
        }
        m_HasStartedAnimation = false;
        m_HasStoppedAnimation = false;
    }
}
