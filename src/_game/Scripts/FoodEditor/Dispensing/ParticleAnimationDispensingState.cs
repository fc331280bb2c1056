/*
 * Drives a dispensing animation with particles and a rising finished product. StartAnimation plays
 * the particles, shows the mask and parks the product anchor at m_HiddenPosition.
 * OnDispensingRatioUpdated then slides the anchor toward its zero local position and stops the
 * particles near the end, and StopAnimation hides everything again. Start hides the mask and the
 * anchor so they appear only while dispensing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleAnimationDispensingState : ApplianceDispensingState
{
    // CONSTANTS
    private const float STOP_PARTICLES_DISPENSING_RATIO = 0.8f;

    // INSPECTOR MEMBER VARIABLES
    [SerializeField] protected Transform m_FinishedProductAnchor = null;
    [SerializeField] protected GameObject m_Mask = null;

    [Header("Particle Animation")]
    [SerializeField] protected List<ParticleSystem> m_ProcessedIngredients = new List<ParticleSystem>();
    /// <summary>
    /// Local offset of the product anchor at ratio 0; it is scaled down to nothing as the ratio
    /// reaches 1.
    /// </summary>
    [SerializeField] protected Vector3 m_HiddenPosition = Vector3.zero;

    // OVERRIDES
    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();
        if (m_Mask != null)
        {
            m_Mask.SetActive(false);
        }

        if (m_FinishedProductAnchor != null)
        {
            m_FinishedProductAnchor.gameObject.SetActive(false);
        }
    }
    #endregion

    #region ApplianceDispensingState
    protected override void StartAnimation()
    {
        base.StartAnimation();
        foreach (var ingredient in m_ProcessedIngredients)
        {
            // Play(true) also starts child particle systems.
            ingredient.Play(true);
        }

        if (m_Mask != null)
        {
            m_Mask.SetActive(true);
        }

        if (m_FinishedProductAnchor != null)
        {
            m_FinishedProductAnchor.localPosition = m_HiddenPosition;
            m_FinishedProductAnchor.gameObject.SetActive(true);
        }
    }

    protected override void StopAnimation()
    {
        base.StopAnimation();
        foreach (var ingredient in m_ProcessedIngredients)
        {
            ingredient.Stop(true);
        }

        if (m_Mask != null)
        {
            m_Mask.SetActive(false);
        }

        if (m_FinishedProductAnchor != null)
        {
            m_FinishedProductAnchor.gameObject.SetActive(false);
        }
    }

    protected override void OnDispensingRatioUpdated(float clampedRatio)
    {
        base.OnDispensingRatioUpdated(clampedRatio);

        foreach (var obj in m_ProcessedIngredients)
        {
            // Particles stop once the clamped ratio reaches 0.8, so the last fifth of dispensing
            // runs without them.
            if (obj.isPlaying && clampedRatio >= STOP_PARTICLES_DISPENSING_RATIO)
            {
                obj.Stop(true);
            }
        }

        if (m_FinishedProductAnchor != null)
        {
            // A linear slide: with m_HiddenPosition (0, -100, 0) and ratio 0.25 the anchor sits at
            // (0, -75, 0), and at 1 it reaches the zero local position.
            m_FinishedProductAnchor.localPosition = m_HiddenPosition * (1.0f - clampedRatio);
        }
    }
    #endregion
}
