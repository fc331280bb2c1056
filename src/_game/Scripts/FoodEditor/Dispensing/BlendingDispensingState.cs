/*
 * A blender version of the dispensing state. In Awake it raises the paddle and gives every
 * particle material that uses the ramp shader a private copy, so shader values can be set at run
 * time. With a paddle, a coroutine lowers it over the first 20% of the dispensing time, blends,
 * and raises it over the last 20%. Without a paddle, blending runs for the whole state. Progress
 * is remapped to the middle 60% before it reaches the particle shader and the base class, and
 * blending tints the particles from the flavour ingredient's colour ramp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class BlendingDispensingState
    : ApplianceDispensingState
{
    #region Constants
    /// <summary>
    /// The share of the dispensing time used by each paddle move; the remap in
    /// OnDispensingRatioUpdated uses it as well.
    /// </summary>
    private const float BLENDER_TRANSLATION_TIME_RATIO = 0.2f;

    // Particle Shader
    private const string PARTICLE_SHADER = "Landano Studios/Color Ramp Alpha Color Slider";
    private const string PARTICLE_SHADER_COLOUR_RAMP_PROPERTY = "_RampTex";
    private const string PARTICLE_SHADER_RATIO_PROPERTY = "_Ratio";
    #endregion

    #region Serialized Fields
    [SerializeField]
    [Header( "Blending Paddle" )]
    protected Transform m_Paddle;

    [SerializeField]
    protected float m_PaddleUpPosition;

    [SerializeField]
    protected float m_PaddleBlendingPosition;

    [SerializeField]
    protected List<ParticleSystem> m_Particles = new List<ParticleSystem>();

    [SerializeField]
    protected List<ShakeAnimation> m_ShakableObjects = new List<ShakeAnimation>();
    #endregion

    protected List<Material> m_ParticleMaterials = new List<Material>();

    #region Unity
    protected override void Awake()
    {
        base.Awake();

        if( m_Paddle != null )
        {
            Vector3 paddlePosition = m_Paddle.localPosition;
            paddlePosition.y = m_PaddleUpPosition;

            m_Paddle.localPosition = paddlePosition;
        }

        // Maps each source material to its copy, so particles sharing a material share one copy.
        // Example: three particles using two materials produce two copies.
        Dictionary<Material, Material> materialToAssignedMaterial = new Dictionary<Material, Material>();
        // Create a single instance for all the particles
        for( int i = 0; i < m_Particles.Count; i++ )
        {
            Renderer rendererToUpdate = m_Particles[ i ].GetComponent<Renderer>();
            // Materials with any other shader are left alone and are not in m_ParticleMaterials,
            // so the ratio and ramp are never set on them.
            if( rendererToUpdate.sharedMaterial.shader.name == PARTICLE_SHADER )
            {
                if( !materialToAssignedMaterial.ContainsKey( rendererToUpdate.sharedMaterial ) )
                {
                    materialToAssignedMaterial.Add( rendererToUpdate.sharedMaterial, new Material( rendererToUpdate.sharedMaterial ) );
                }
                rendererToUpdate.sharedMaterial = materialToAssignedMaterial[ rendererToUpdate.sharedMaterial ];
            }
        }

        m_ParticleMaterials = new List<Material>( materialToAssignedMaterial.Values );
    }
    #endregion

    protected override void StartAnimation()
    {
        base.StartAnimation();

        if( m_Paddle != null )
        {
            // The coroutine is not kept or stopped in StopAnimation; it runs its own timing and
            // stops blending itself.
            this.StartStoppableCoroutine( Blend() );
        }
        else
        {
            StartBlending();
        }
    }

    protected override void StopAnimation()
    {
        base.StopAnimation();

        if( m_Paddle == null )
        {
            StopBlending();
        }
    }

    protected override void OnDispensingRatioUpdated( float clampedRatio )
    {
        // Maps the ratio r to (r - 0.2)/0.6, clamped to 0..1. For example, r = 0.2 gives 0, r =
        // 0.5 gives 0.5 and r = 0.8 gives 1, so the context sees 0 while the paddle descends and 1
        // while it rises.
        clampedRatio -= BLENDER_TRANSLATION_TIME_RATIO;
        clampedRatio = Mathf.Clamp01( clampedRatio / ( 1f - ( BLENDER_TRANSLATION_TIME_RATIO * 2f ) ) );

        for( int i = 0; i < m_ParticleMaterials.Count; i++ )
        {
            m_ParticleMaterials[ i ].SetFloat( PARTICLE_SHADER_RATIO_PROPERTY, clampedRatio );
        }

        base.OnDispensingRatioUpdated( clampedRatio );
    }

    #region Animations
    private IEnumerator Blend()
    {
        Vector3 blenderPosition = m_Paddle.localPosition;

        float t = 0.0f;
        // t measures the share of m_TargetTime that has passed, built up from deltaTime rather
        // than taken from m_CurrentTime. Over the descent, t/0.2 runs from 0 to 1.
        while( t <= BLENDER_TRANSLATION_TIME_RATIO )
        {
            blenderPosition.y = Mathf.LerpUnclamped( m_PaddleUpPosition, m_PaddleBlendingPosition, ( t / BLENDER_TRANSLATION_TIME_RATIO ) );
            m_Paddle.localPosition = blenderPosition;

            yield return null;
            t += ( Time.deltaTime / m_TargetTime );
        }

        // Snaps the paddle to its exact blending position, since the loop stops at its last step
        // at or below 0.2.
        blenderPosition.y = m_PaddleBlendingPosition;
        m_Paddle.localPosition = blenderPosition;
        StartBlending();

        // Keeps blending until t reaches 0.8, the start of the final 20%.
        while( t < ( 1f - BLENDER_TRANSLATION_TIME_RATIO ) )
        {
            t += ( Time.deltaTime / m_TargetTime );
            yield return null;
        }
        StopBlending();

        while( t <= 1.0f )
        {
            // (1 - t)/0.2 gives 1 at t = 0.8, with the paddle at its blending position, and 0 at t
            // = 1, with the paddle up.
            blenderPosition.y = Mathf.LerpUnclamped( m_PaddleUpPosition, m_PaddleBlendingPosition, ( 1f - t ) / BLENDER_TRANSLATION_TIME_RATIO );
            m_Paddle.localPosition = blenderPosition;

            yield return null;
            t += ( Time.deltaTime / m_TargetTime );
        }

        blenderPosition.y = m_PaddleUpPosition;
        m_Paddle.localPosition = blenderPosition;
    }
    #endregion

    #region Blending
    private void StartBlending()
    {
        // Uses the first slot that accepts a FLAVOUR item. If there is none, the particles keep
        // their current ramp and colours but still play.
        int flavourSlotIndex = m_ApplianceContext.IngredientSlots.FindIndex( x => { return x.AcceptedType == eFoodItemType.FLAVOUR; } );

        if( flavourSlotIndex >= 0 )
        {
            Texture textureToAssign = m_ApplianceContext.IngredientSlots[flavourSlotIndex].Item.ColourRamp;
            for( int i = 0; i < m_ParticleMaterials.Count; i++ )
            {
                m_ParticleMaterials[ i ].SetTexture( PARTICLE_SHADER_COLOUR_RAMP_PROPERTY, textureToAssign );
                m_ParticleMaterials[ i ].SetFloat( PARTICLE_SHADER_RATIO_PROPERTY, 0.0f );
            }

            Color colorToAssign = GenericFunctions.GetMultiColorRampColor( m_ApplianceContext.IngredientSlots[flavourSlotIndex].Item.ColourRampIndex
                                                                            , m_ApplianceContext.IngredientSlots[flavourSlotIndex].Item.ColourRampAmount );
            for( int i = 0; i < m_Particles.Count; i++ )
            {
               // MainModule writes through to the particle system, while MinMaxGradient is a
               // struct, so it is copied, changed and assigned back.
               ParticleSystem.MainModule main = m_Particles[ i ].main;

               ParticleSystem.MinMaxGradient startColor = main.startColor;

               // Red and blue come from the ramp colour, and green is 0.2 for the minimum and 0.9
               // for the maximum. Alpha is 1 from the three-argument Color constructor.
               startColor.colorMin = new Color( colorToAssign.r
                                                , BLENDER_TRANSLATION_TIME_RATIO
                                                , colorToAssign.b );

               startColor.colorMax = new Color( colorToAssign.r
                                                , 0.9f
                                                , colorToAssign.b );

               main.startColor = startColor;
            }
        }

        // Start Shaking
        for( int i = 0; i < m_Particles.Count; i++ )
        {
            m_Particles[ i ].Play();
        }

        for( int i = 0; i < m_ShakableObjects.Count; i++)
        {
            m_ShakableObjects[ i ].StartAnimating();
        }
    }

    /// <summary>
    /// Called from StopAnimation without a paddle, or by Blend when t reaches 0.8.
    /// </summary>
    private void StopBlending()
    {
        // Stop Shaking
        for( int i = 0; i < m_Particles.Count; i++ )
        {
            m_Particles[ i ].Stop();
        }

        for( int i = 0; i < m_ShakableObjects.Count; i++)
        {
            m_ShakableObjects[ i ].StopAnimating();
        }
    }
    #endregion
}
