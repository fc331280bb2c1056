/*
 * Drives the smoothie fill visual for a slot. Slotting hides the food item, turns on only the slot
 * icon whose name matches the item id, and prepares the smoothie renderer with the item's colour
 * ramp and colour, clipped to empty. Dispensing raises the upper clip from the lower limit toward
 * the upper limit, shrinks the dispensing anchor and starts the shake animations once. Removal
 * undoes all of this. Initialize runs once, from Awake or lazily from SetupVisual, and only when a
 * smoothie renderer is assigned.
 */
using UnityEngine;

/// <summary>
/// Base Class for Smoothies Slots. Contains the main clipping properties required to trigger the Clipped animation.
/// </summary>
public class SmoothieSlotHandler : ApplianceSlotHandler
{
    protected const string SHADER_NAME = "TelraTia/Color Ramped Clip Width Alpha";
    protected const string RAMP_PROPERTY = "_RampTex";
    protected const string UPPER_CLIPPING_PROPERTY = "_PositionUpper";
    protected const string LOWER_CLIPPING_PROPERTY = "_PositionLower";

    [SerializeField]
    [Header("Smoothie Asset")]
    protected Renderer m_SmoothieVisual;

    /// <summary>
    /// Guards both the one-time setup and the dispensing and removal work that depends on the
    /// smoothie renderer and shader.
    /// </summary>
    protected bool m_IsInitialized = false;

    [Header("Animation")]
    [SerializeField]
    protected Transform m_DispensingAnimAnchor;

    protected ShakeAnimation[] m_ShakeAnimations;
    /// <summary>
    /// Makes the shake animations start only on the first dispensing update after each slotting;
    /// removal clears it.
    /// </summary>
    protected bool m_HasDispensingStarted = false;


    [Header("Particles")]
    [SerializeField]
    protected ParticleSystem m_Particles;

    [SerializeField]
    [Header("Clipping")]
    protected Transform m_UpperClipLimit;

    [SerializeField]
    protected Transform m_LowerClipLimit;

    [SerializeField]
    protected Transform m_CurrentClipLimit;

    /// <summary>
    /// Filled lazily by SlotIcons, including renderers on inactive children, and cached for the
    /// handler's lifetime.
    /// </summary>
    protected Renderer[] m_SlotIcons;

    protected Renderer[] SlotIcons
    {
        get
        {
            if (m_SlotIcons == null)
            {
                m_SlotIcons = GetComponentsInChildren<Renderer>(true);
            }

            return m_SlotIcons;
        }
    }

    protected void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Called when an item is slotted into the Handler.
    /// </summary>
    public override void OnItemSlotted(FoodItem foodItem)
    {
        base.OnItemSlotted(foodItem);

        // The real item is hidden while slotted and shown again in OnItemRemoved.
        m_FoodItem.gameObject.SetActive(false);

        for (int i = 0; i < SlotIcons.Length; i++)
        {
            // Exactly those icons whose object name compares equal to the item id stay enabled;
            // all others are turned off.
            if (SlotIcons[i].name.CompareTo(m_FoodItem.FoodItemId) == 0)
            {
                SlotIcons[i].enabled = true;
            }
            else
            {
                SlotIcons[i].enabled = false;
            }
        }

        SetupVisual();
    }

    /// <summary>
    /// Called when an item is removed from the Handler.
    /// </summary>
    public override void OnItemRemoved()
    {
        HideSlotIcons();

        if (m_IsInitialized)
        {
            m_SmoothieVisual.enabled = false;
            m_HasDispensingStarted = false;
            if (m_DispensingAnimAnchor != null)
            {
                // Restores full scale after dispensing shrank the anchor.
                m_DispensingAnimAnchor.localScale = Vector3.one;
            }

            if (m_ShakeAnimations != null)
            {
                for (int i = 0; i < m_ShakeAnimations.Length; i++)
                {
                    m_ShakeAnimations[i].StopAnimating();
                }
            }
        }

        if (m_FoodItem != null)
        {
            m_FoodItem.gameObject.SetActive(true);
        }

        // The base handling runs last, after the hidden item has been reactivated.
        base.OnItemRemoved();
    }

    public override void OnDispensingFromSlot(float completionRatio)
    {
        base.OnDispensingFromSlot(completionRatio);

        if (m_IsInitialized)
        {
            // Calculate Clip Limits.
            m_CurrentClipLimit.position = Vector3.LerpUnclamped(m_LowerClipLimit.position, m_UpperClipLimit.position, completionRatio);

            m_SmoothieVisual.material.SetFloat(UPPER_CLIPPING_PROPERTY, m_CurrentClipLimit.position.y);

            if (!m_HasDispensingStarted)
            {
                m_HasDispensingStarted = true;
                if (m_ShakeAnimations != null)
                {
                    for (int i = 0; i < m_ShakeAnimations.Length; i++)
                    {
                        m_ShakeAnimations[i].StartAnimating();
                    }
                }
            }

            if (m_DispensingAnimAnchor != null)
            {
                // The anchor shrinks as the slot empties, so a ratio of 0.25 gives a scale of
                // 0.75.
                m_DispensingAnimAnchor.localScale = Vector3.one * (1f-completionRatio);
            }
        }
    }

    protected void HideSlotIcons()
    {
        for (int i = 0; i < SlotIcons.Length; i++)
        {
            SlotIcons[i].enabled = false;
        }
    }

    // Protected Methods.
    protected void Initialize()
    {
        // Runs its body at most once and only after a smoothie renderer exists, so repeated calls
        // from SetupVisual are harmless.
        if (!m_IsInitialized && m_SmoothieVisual != null)
        {
            m_IsInitialized = true;
            m_SmoothieVisual.enabled = false;

            // Swaps the renderer's material to the clipping shader and sets its clip bounds to the
            // two limit positions.
            m_SmoothieVisual.material.shader = Shader.Find(SHADER_NAME);
            m_SmoothieVisual.material.SetFloat(UPPER_CLIPPING_PROPERTY, m_UpperClipLimit.position.y);
            m_SmoothieVisual.material.SetFloat(LOWER_CLIPPING_PROPERTY, m_LowerClipLimit.position.y);

            if (m_DispensingAnimAnchor != null)
            {
                m_ShakeAnimations = m_DispensingAnimAnchor.GetComponentsInChildren<ShakeAnimation>(true);
            }

            HideSlotIcons();
        }
    }

    protected void SetupVisual()
    {
        // Ensures the shader and clip bounds exist even if Awake skipped setup.
        Initialize();

        if (m_SmoothieVisual != null)
        {

            m_SmoothieVisual.material.SetTexture(RAMP_PROPERTY, m_FoodItem.ColourRamp);

            // Set the vertex color
            Color targetColor = GenericFunctions.GetMultiColorRampColor(m_FoodItem.ColourRampIndex, m_FoodItem.ColourRampAmount);
            AlriLix alriLix = m_SmoothieVisual.GetComponent<AlriLix>();

            // The item colour goes to the AlriLix colour when present; otherwise it is written
            // into every vertex of the mesh.
            if (alriLix != null)
            {
                alriLix.color = targetColor;
            }
            else
            {
                Mesh mesh = m_SmoothieVisual.GetComponent<MeshFilter>().mesh;
                Color[] meshColors = new Color[mesh.vertexCount];

                for (int i = 0; i < mesh.vertexCount; i++)
                {
                    meshColors[i] = targetColor;
                }

                mesh.colors = meshColors;
            }

            // Moving the current clip to the lower limit makes the smoothie start empty until
            // dispensing raises it.
            m_CurrentClipLimit.position = m_LowerClipLimit.position;

            m_SmoothieVisual.material.SetFloat(UPPER_CLIPPING_PROPERTY, m_CurrentClipLimit.position.y);
            m_SmoothieVisual.material.SetFloat(LOWER_CLIPPING_PROPERTY, m_LowerClipLimit.position.y);

            m_SmoothieVisual.enabled = true;
        }

        if (m_Particles != null)
        {
            Renderer particleRenderer = m_Particles.GetComponentInChildren<Renderer>();

            particleRenderer.material.SetTexture(RAMP_PROPERTY, m_FoodItem.ColourRamp);

            Color targetColor = GenericFunctions.GetMultiColorRampColor(m_FoodItem.ColourRampIndex, m_FoodItem.ColourRampAmount);
            var mainModule = m_Particles.main;
            ParticleSystem.MinMaxGradient color = mainModule.startColor;
            // Particle start colours vary only in green, between 0.2 and 0.9, and keep the target
            // colour's red and blue.
            color.colorMin = new Color(targetColor.r, 0.2f, targetColor.b);
            color.colorMax = new Color(targetColor.r, 0.9f, targetColor.b);
            mainModule.startColor = color;
        }
    }
}
