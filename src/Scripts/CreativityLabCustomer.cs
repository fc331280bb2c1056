/*
 * Customer variant that shows coloured particles at its face while eating. Initialize sets a timer
 * to the EATING clip length and makes particle playback the timer's done handler.
 * PlayEatingAnimation starts the looping clip, plays the particles at once and starts the timer,
 * so the particles can play again one clip length later. The timer only advances in unpaused
 * Update, and PlayCorrectTreatAnimation stops it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreativityLabCustomer : Customer
{
    private const string EATING = "EATING";
    private static readonly Vector3 EATING_PARTICLE_OFFSET = new Vector3(25.0f, -40.0f, -1.0f);

    [SerializeField] private List<EatingParticle> m_EatingParticles = null;

    private Timer m_EatingTimer = new Timer(0.0f);

    public float WalkingDepth { get; set; }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_EatingTimer.Update();
    }

    public override void Initialize(CustomerData customerData, List<string> allUsedProps = null)
    {
        base.Initialize(customerData, allUsedProps);

        m_EatingTimer.StartTime = m_Animator.GetAnimationClipLength(EATING);
        m_EatingTimer.m_OnDone = PlayEatingParticles;
    }

    public void SetupEatingParticles(List<Color> colors)
    {
        Transform faceAnchor = GetFaceAnchor();

        for (int i = 0; i < m_EatingParticles.Count; i++)
        {   
            // With fewer colours than particles, the last colour is reused: 3 particles and 2
            // colours give colours 0, 1, 1. A null or empty list leaves the particle colours
            // unchanged.
            if (colors != null && colors.Count > 0)
            {
                m_EatingParticles[i].Initialize(colors[Mathf.Min(i, colors.Count - 1)]);
            }

            // Reparented particles follow the face at a fixed offset. Without an anchor they keep
            // their current parent and placement.
            if (faceAnchor != null)
            {
                m_EatingParticles[i].transform.parent = faceAnchor;
                m_EatingParticles[i].transform.localPosition = EATING_PARTICLE_OFFSET;
                m_EatingParticles[i].transform.localRotation = Quaternion.identity;
                m_EatingParticles[i].transform.localScale = Vector3.one;
            }
        }
    }

    public void PlayEatingAnimation()
    {
        PlayLoopingAnimation(EATING, true);
        PlayEatingParticles();

        m_EatingTimer.Start();
    }

    private void PlayEatingParticles()
    {
        foreach (EatingParticle eatingParticle in m_EatingParticles)
        {
            eatingParticle.Play();
        }
    }

    public override void PlayCorrectTreatAnimation(System.Action<Customer> onCorrectTreatAnimationComplete)
    {
        base.PlayCorrectTreatAnimation(onCorrectTreatAnimationComplete);

        m_EatingTimer.Stop();
    }
} 
