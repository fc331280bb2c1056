/*
 * Animates a slotted banana split item on two anchors while it dispenses. Slotting hides the food
 * item, resets the movement anchor to the origin with the rotation anchor at 80 degrees, and shows
 * the anchor; removal hides the anchor and restores the item. During dispensing the ratio is eased
 * first. The item drops along y for the whole run, starts moving along x past about 0.53, and
 * straightens its rotation to 0 past about 0.84.
 */
using UnityEngine;

public class BananaSplitSlotHandler : ApplianceSlotHandler
{
    // Constants.
    private const float TARGET_POSITION_X = -34.0f;
    private const float TARGET_POSITION_Y = -272.5f;
    /// <summary>
    /// These thresholds are compared with the eased ratio, not the raw completion ratio.
    /// </summary>
    private const float RATIO_TO_START_HORIZONTAL_MOVT = 0.5321101f;
    private const float RATIO_TO_START_ROTATION = 0.8440367f;
    private const float START_ROTATION_Z = 80.0f; // Stands up at the start of rotation.

    // Inspector-ready variables.
    [SerializeField] protected Transform m_MovementAnchor = null;
    [SerializeField] protected Transform m_RotationAnchor = null;

    // Member variables.
    protected Vector3 m_CurrentPosition = Vector3.zero;
    protected Vector3 m_CurrentRotation = Vector3.zero;

    // Unity Functions.
    #region MonoBehaviour.
    protected void Awake()
    {
        // Remove anchors.
        if (m_MovementAnchor != null)
        {
            // The anchor stays hidden until an item is slotted.
            m_MovementAnchor.gameObject.SetActive(false);
        }
    }
    #endregion

    // Overrides.
    #region ApplianceSlotHandler.
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);

        // Hide asset.
        m_FoodItem.gameObject.SetActive(false);

        // Reset to initial position.
        m_CurrentPosition = Vector3.zero;
        SetPosition();

        // Reset to "starting position".
        SetRotation(START_ROTATION_Z);

        // "Activate" animation by bringing back animation anchor.
        if (m_MovementAnchor != null)
        {
            m_MovementAnchor.gameObject.SetActive(true);
        }
    }

    public override void OnItemRemoved()
    {
        // Remove animations.
        if (m_MovementAnchor != null)
        {
            m_MovementAnchor.gameObject.SetActive(false);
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
        base.OnDispensingFromSlot(completionRatio);

        // Ease out the completion ratio.
        completionRatio = Mathf.Lerp(InterpolateValue.GetValue(InterpolateValue.EaseType.Linear, completionRatio, 1.0f, 0.0f),
                                     InterpolateValue.GetValue(InterpolateValue.EaseType.CubeIn, completionRatio, 1.0f, 0.0f),
                                     completionRatio);

        // Animate rotation.
        float additionalRatio = 0;
        // The eased ratio blends the Linear and CubeIn results of InterpolateValue.GetValue, using
        // the ratio itself as the weight, so it leans toward CubeIn near the end. Past 0.844 the
        // remaining span is rescaled to 0..1; for example, an eased 0.922 gives about 0.5 and an
        // angle of 40 degrees.
        if (completionRatio >= RATIO_TO_START_ROTATION)
        {
            additionalRatio = (completionRatio - RATIO_TO_START_ROTATION) / (1 - RATIO_TO_START_ROTATION);
            SetRotation(START_ROTATION_Z * (1 - additionalRatio));
        }

        // Animate horizontal movement.
        if (completionRatio >= RATIO_TO_START_HORIZONTAL_MOVT)
        {
            // The same rescale is applied to x: an eased 0.766 gives about 0.5, so x is about -17.
            // Below the threshold x keeps its last value, which OnItemSlotted resets to 0.
            additionalRatio = (completionRatio - RATIO_TO_START_HORIZONTAL_MOVT) / (1 - RATIO_TO_START_HORIZONTAL_MOVT);
            m_CurrentPosition.x = TARGET_POSITION_X * additionalRatio;
        }

        // Animate vertical movement.
        m_CurrentPosition.y = TARGET_POSITION_Y * completionRatio;

        // Set position.
        SetPosition();
    }
    #endregion

    // Functions.
    // Update local position.
    protected void SetPosition()
    {
        if (m_MovementAnchor != null)
        {
            m_MovementAnchor.localPosition = m_CurrentPosition;
        }
    }

    // Update local rotation.
    protected void SetRotation(float angle)
    {
        // Only z is ever written, so x and y of the rotation stay 0.
        m_CurrentRotation.z = angle;
        if (m_RotationAnchor != null)
        {
            m_RotationAnchor.localEulerAngles = m_CurrentRotation;
        }
    }
}
