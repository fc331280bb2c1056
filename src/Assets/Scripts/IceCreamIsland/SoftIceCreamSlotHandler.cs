/*
 * Drives the look of a soft-serve slot. When a food item is slotted, it hides the item and shows
 * the slot's own ice cream renderer, tinted from the item's colour ramp. It also copies an active
 * topping overlay onto the cone and glass chipits and recolours the final asset's sprite. While
 * dispensing, it slides the visual down between two clip-limit transforms by the completion ratio.
 * On removal it hides the extras, shows the item again and puts the visual back at its start.
 * Initialize runs from Awake and again from SetupVisual, and does its work once, only when
 * m_IceCreamVisual is assigned.
 */
using TelraTia.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SoftIceCreamSlotHandler : WaveDispensingSlotHandler
{
    #region Variables

    protected const string CONE_SHADER_NAME = "TelraTia/Color Ramp Alpha Multi";
    protected const string RAMP_PROPERTY = "_RampTex";
    protected const string OVERLAY_NAME = "Asset_Dragged_Overlay";

    [Header("Placed Visuals")]
    [SerializeField] protected Renderer m_IceCreamVisual;
    [SerializeField] protected Transform m_UpperClipLimit;
    [SerializeField] protected Transform m_LowerClipLimit;
    [SerializeField] protected Transform m_InitialPosition;
    /// <summary>
    /// The vertical gap from the initial position up to the upper clip limit. It is subtracted
    /// during dispensing so the visual starts at its initial height.
    /// </summary>
    protected float m_UpperLimitAndInitialPosDifference;

    [Header("Chipits")]
    [SerializeField] protected AlriLix m_GlassChipits;
    [SerializeField] protected AlriLix m_ConeChipits;

    /// <summary>
    /// Set once Initialize has found m_IceCreamVisual; while it is false, the renderer toggles and
    /// the dispensing move are skipped.
    /// </summary>
    protected bool m_IsInitialized;

    #endregion // Variables


    #region MonoBehaviour Functions

    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }

    #endregion // MonoBehaviour Functions


    #region DropZoneEventHandler Interface

    public override void OnItemSlotted( FoodItem foodItem )
    {
        // The base call runs first; the code after it reads m_FoodItem.
        base.OnItemSlotted( foodItem );

        SetupVisual();
        m_FoodItem.gameObject.SetActive( false );

        if( m_FoodItem.ColourRamp != null && m_FinalAsset != null )
        {
            // Searches inactive children too and takes the first sprite found.
            AlriLix sprite = m_FinalAsset.GetComponentInChildren<AlriLix>( true );
            if( sprite != null )
            {
                //colour
                sprite.color = GenericFunctions.GetMultiColorRampColor( m_FoodItem.ColourRampIndex, m_FoodItem.ColourRampAmount );

                //texture
                sprite.MeshRenderer.material.shader = Shader.Find( CONE_SHADER_NAME );
                sprite.MeshRenderer.material.SetTexture( RAMP_PROPERTY, m_FoodItem.ColourRamp );
            }
        }
    }

    public override void OnItemRemoved()
    {
        if( m_IsInitialized )
        {
            m_IceCreamVisual.enabled = false;
        }

        if( m_FoodItem != null )
        {
            m_FoodItem.gameObject.SetActive( true );
        }
        // The chipits are hidden whether or not SetupVisual copied a topping onto them.
        m_ConeChipits.gameObject.SetActive( false );
        m_GlassChipits.MeshRenderer.enabled = false;

        // Puts the visual back at its start height so the next dispense begins there.
        m_IceCreamVisual.transform.position = m_InitialPosition.position;

        // The base call runs last, after the food item has been shown again.
        base.OnItemRemoved();
    }

    public override void OnDispensingFromSlot( float completionRatio )
    {
        base.OnDispensingFromSlot( completionRatio );

        if( m_IsInitialized )
        {
            // At ratio 0 the point is the upper limit minus the gap, which is the initial height;
            // at ratio 1 it is the lower limit minus the same gap. LerpUnclamped carries ratios
            // outside 0 to 1 on past the limits.
            Vector3 position = Vector3.LerpUnclamped( m_UpperClipLimit.position, m_LowerClipLimit.position, completionRatio );
            position.y -= m_UpperLimitAndInitialPosDifference;

            m_IceCreamVisual.gameObject.transform.position = position;
        }
    }

    #endregion // DropZoneEventHandler Interface


    #region Private/Protected Functions

    protected void Initialize()
    {
        if( !m_IsInitialized && m_IceCreamVisual != null )
        {
            m_IsInitialized = true;
            m_IceCreamVisual.enabled = false;

            // Measured once, from the scene positions at initialisation.
            m_UpperLimitAndInitialPosDifference = m_UpperClipLimit.position.y - m_InitialPosition.position.y;

            // The shader is set once here; SetupVisual later sets its ramp texture.
            m_ConeChipits.MeshRenderer.material.shader = Shader.Find( CONE_SHADER_NAME );
            m_GlassChipits.MeshRenderer.enabled = false;
            m_ConeChipits.gameObject.SetActive( false );
        }
    }

    protected void SetupVisual()
    {
        Initialize();

        if( m_IsInitialized )
        {
            m_IceCreamVisual.material.SetTexture( RAMP_PROPERTY, m_FoodItem.ColourRamp );
            Color color = GenericFunctions.GetMultiColorRampColor( m_FoodItem.ColourRampIndex, m_FoodItem.ColourRampAmount );

            // Uses the sprite's colour when the component exists; otherwise writes the colour into
            // every vertex of the mesh.
            AlriLix visual = m_IceCreamVisual.GetComponent<AlriLix>();
            if( visual != null )
            {
                visual.color = color;
            }
            else
            {
                Mesh visualMesh = m_IceCreamVisual.GetComponent<MeshFilter>().mesh;
                Color[] colours = new Color[visualMesh.vertexCount];
                for( int i = 0; i < visualMesh.vertexCount; ++i )
                {
                    colours[i] = color;
                }
                visualMesh.colors = colours;
            }
            m_IceCreamVisual.enabled = true;

            List<Transform> possibleToppings = new List<Transform>();
            // Looks for an overlay under the food item. Only the first match counts, and only if
            // its own object is active.
            GenericFunctions.FindAllTransformsContainingName( OVERLAY_NAME, m_FoodItem.transform, ref possibleToppings, false );
            if( possibleToppings.Count > 0 && possibleToppings[0].gameObject.activeSelf )
            {
                AlriLix overlay = possibleToppings[0].GetComponent<AlriLix>();
                if( overlay != null )
                {
                    //chip it
                    m_ConeChipits.color = overlay.color;
                    // Both chipits copy the overlay's colour and ramp texture so the topping
                    // matches on the cone and the glass.
                    m_ConeChipits.MeshRenderer.material.SetTexture( RAMP_PROPERTY, overlay.MeshRenderer.material.GetTexture( RAMP_PROPERTY ) );
                    m_ConeChipits.gameObject.SetActive( true );

                    m_GlassChipits.color = overlay.color;
                    m_GlassChipits.MeshRenderer.material.SetTexture( RAMP_PROPERTY, overlay.MeshRenderer.material.GetTexture( RAMP_PROPERTY ) );
                    m_GlassChipits.MeshRenderer.enabled = true;
                }
            }
        }
    }

    #endregion // Private/Protected Functions
}
