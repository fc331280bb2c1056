using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Handler for the Milk Dispensing action in the MilkShake appliance.
/// Key thing to keep in mind is that Milk is a Treat, and can be slotted independantly of the rest of the milkshake.
/// </summary>
public class MilkshakeMilkSlotHandler : ApplianceSlotHandler
{
    /// <summary>
    /// Total Animation Time.
    /// </summary>
    private const float TOTAL_ANIM_TIME = 2.0f;

    private const float START_MASK_HEIGHT = -160.0f;
    private const float TARGET_MASK_HEIGHT = -55.0f;
    /// <summary>
    /// Equals TARGET_MASK_HEIGHT minus START_MASK_HEIGHT (-55 - -160 = 105), the distance the mask
    /// travels over a full pour.
    /// </summary>
    private const float INTERPOLATION_MODIFIER = 105.0f;

    private static readonly Vector3 TARGET_ROTATION = new Vector3(0.0f, 0.0f, -45.0f);
    /// <summary>
    /// Time the Pouring should take to Start Pouring (Swift Approaching Target Pour).
    /// </summary>
    private const float TIME_TO_ROTATE = 0.2f;

    [SerializeField]
    [Header("Milk Assets")]
    private Renderer m_MilkAsset;

    [SerializeField]
    private Transform m_MilkMask;

    [Header("Pouring Assets")]
    [SerializeField]
    private Transform m_MilkContainer;

    [SerializeField]
    private ParticleSystem m_MilkParticles;

    private Renderer m_MilkContainerRenderer;
    private Vector3 m_MaskPosition = Vector3.zero;

    /// <summary>
    /// Hides the container and the milk until a pour starts. It also caches the mask position so
    /// later code only changes its y.
    /// </summary>
    private void Awake()
    {
        m_MilkContainerRenderer = m_MilkContainer.GetComponentInChildren<Renderer>();
        m_MilkContainerRenderer.enabled = false;

        if (m_MilkAsset != null)
        {
            m_MilkAsset.enabled = false;
        }

        m_MaskPosition = m_MilkMask.localPosition;
        InitializeMilkVisuals();
    }

    /// <summary>
    /// When Milk is slotted, start out pouring!
    /// </summary>
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);

        // Start Automated Pour!
        this.StartStoppableCoroutine(PourMilk(), true);
    }

    /// <summary>
    /// When Milk is no longer solted, disable the Milk Asset but preserve the level of the Pouring.
    /// </summary>
    public override void OnItemRemoved()
    {
        base.OnItemRemoved();

        if (m_MilkAsset != null)
        {
            m_MilkAsset.enabled = false;
        }
    }

    /// <summary>
    /// When Milk Container is Removed, reset levels.
    /// </summary>
    public override void OnContainerRemoved()
    {
        base.OnContainerRemoved();
        InitializeMilkVisuals();
    }

    public override void OnContainerDragged(TouchableItem.eTouchState state, bool isContainerEmpty)
    {
        base.OnContainerDragged(state, isContainerEmpty);
        if (!isContainerEmpty)
        {
            // While a non-empty container is dragged, the mask drops to the empty height on touch
            // begin and shows the full height for any other state.
            m_MaskPosition.y = (state == TouchableItem.eTouchState.TOUCH_BEGIN) ? START_MASK_HEIGHT : TARGET_MASK_HEIGHT;
            m_MilkMask.localPosition = m_MaskPosition;
        }
    }

    #region Private Methods.

    private IEnumerator PourMilk()
    {
        // Stays true for the whole pour, including the rotate-back, and is cleared only after the
        // container is hidden.
        m_IsAnimating = true;

        // Play Pouring Particles.
        if (m_MilkParticles != null)
        {
            m_MilkParticles.Play();
        }

        // We can now enable Milk visibility.
        if (m_MilkAsset != null)
        {
            m_MilkAsset.enabled = true;
        }

        // Enable Container.
        m_MilkContainerRenderer.enabled = true;

        // Reset the value of the Mask Back to Empty.
        m_MaskPosition.y = START_MASK_HEIGHT;

        // The tilt uses t / 0.2, which Vector3.Lerp clamps at 1. The container tilts to -45 within
        // 0.2 s and holds there for the rest of the 2 s while the mask rises.
        for (float t = 0.0f; t <= TOTAL_ANIM_TIME; t += Time.deltaTime)
        {
            // Calculate the Rotation
            m_MilkContainer.localEulerAngles = Vector3.Lerp(Vector3.zero, TARGET_ROTATION, t / TIME_TO_ROTATE);

            // The ease is given the start height and the 105 span, and the ratio t / 2.0 runs from
            // 0 toward 1 over the loop.
            m_MaskPosition.y = InterpolateValue.GetValue(InterpolateValue.EaseType.Linear, t / TOTAL_ANIM_TIME, INTERPOLATION_MODIFIER, START_MASK_HEIGHT);
            m_MilkMask.localPosition = m_MaskPosition;

            yield return null;
        }

        // Rotate Back!
        for (float t = 0.0f; t <= TIME_TO_ROTATE; t += Time.deltaTime)
        {
            m_MilkContainer.localEulerAngles = Vector3.Lerp(TARGET_ROTATION, Vector3.zero, t / TIME_TO_ROTATE);
            yield return null;
        }

        // Release Milk.
        m_MilkContainerRenderer.enabled = false;

        m_IsAnimating = false;
    }

    /// <summary>
    /// Only y is reset. x and z keep the values cached in Awake.
    /// </summary>
    private void InitializeMilkVisuals()
    {
        // Initialize the Empty value for the Milk Level mask.
        m_MaskPosition.y = START_MASK_HEIGHT;
        m_MilkMask.localPosition = m_MaskPosition;
    }

    /// <summary>
    /// Play The milk pouring sound effect instead.
    /// </summary>
    protected override void PlayItemDroppedSFX(FoodItem food)
    {
        //Play Sound Of Milk Pouring.
        AudioManager.Instance.PlaySFX("SSCICI_IG_MilkPoured", false, 0.0f, 1.0f);
    }

    #endregion
}
