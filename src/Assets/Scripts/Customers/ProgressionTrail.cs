/*
 * Flies a heart sprite along a Bezier curve from this object to a target point, fading and scaling
 * it in and out, then reports completion. PlayTrailSequence builds the curve, caches its sampled
 * world points and length, and starts FollowTrailAndReveal. That coroutine walks those points
 * frame by frame and calls OnDone at the end, which hides the heart, stops the particles and
 * invokes OnSequenceDone. OnPause and OnResume act only on the particle trail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MonoBehaviourExtensions = TelraTia.Extensions.MonoBehaviourExtensions;

//This class represents the trail of hearts left by the customer when the player serves them
[RequireComponent(typeof(BezierPath))]
public class ProgressionTrail : MonoBehaviour, IPausable
{
    private const float HEART_REVEAL_RATIO      = 0.50f;
    private const float HEART_DISAPPEAR_RATIO   = 0.80f;

    private const float HEART_SCALE_MIN         = 0.30f;
    private const float HEART_SCALE_MAX         = 0.80f;

    private const float HEART_SFX_DELAY_LENGTH  = 50f;

    [SerializeField] protected Renderer m_HeartRenderer;
    [SerializeField] protected Transform m_LeftTrailAnchor;
    [SerializeField] protected Transform m_RightTrailAnchor;

    protected BezierPath m_Path;
    protected ParticleSystem m_ParticleTrail;
    protected List<Vector3> m_PathPoints;
    protected float m_PathLength;

    protected System.Action m_OnSequenceDone;

    public System.Action OnSequenceDone
    {
        get { return m_OnSequenceDone; }
        set { m_OnSequenceDone = value; }
    }

    [SerializeField]
    protected float m_FollowTrailSpeed = 2f;

    /// <summary>
    /// Fetched lazily. RequireComponent ensures a BezierPath exists on this object.
    /// </summary>
    protected BezierPath Path
    {
        get
        {
            if (m_Path == null)
            {
                m_Path = GetComponent<BezierPath>();
            }

            return m_Path;
        }
    }

    protected void Awake()
    {
        // The heart stays hidden until a sequence's start delay has passed.
        m_HeartRenderer.enabled = false;
        m_ParticleTrail = GetComponentInChildren< ParticleSystem >( true );
    }

    public void PlayTrailSequence(Vector3 endPosition, float delay, int heartNumber)
    {
        // Resetting to the parent's origin makes every sequence start from the same spot.
        transform.localPosition = Vector3.zero;

        //Determine which anchor the heart will use for the intermediary step of the trail (for the bezier curve)
        var anchorPosition = (transform.position.x > endPosition.x) ? m_LeftTrailAnchor.position : m_RightTrailAnchor.position;

        //Generate the bezier curve
        GenericFunctions.GenerateFourPointBezier(Path, new List<Vector3> { transform.position, anchorPosition, endPosition }, 0f, Space.World);

        // Points must be sampled before PathWorldPoints and Length are read. The coroutine walks
        // these cached values.
        Path.PreCalculatePoints();
        m_PathPoints = Path.PathWorldPoints;
        m_PathLength = Path.Length;

        //Start the sequence
        MonoBehaviourExtensions.StartStoppableCoroutine(this, FollowTrailAndReveal(delay, heartNumber), true);
    }

    /// <summary>
    /// Waits delay seconds of frame time, then advances t from 0 toward 1 at m_FollowTrailSpeed per
    /// second. A speed of 2 takes about half a second.
    /// </summary>
    protected IEnumerator FollowTrailAndReveal(float delay, int heartNumber)
    {
        var rendererTransform = m_HeartRenderer.transform;
        var rendererMaterial = m_HeartRenderer.material;
        var currentPosition = transform.position;

        var targetLength = 0f;
        var currentLength = 0f;
        var deltaLength = 0f;
        var currentPointIndex = 0;

        var currentPoint = Vector3.zero;
        var nextPoint = Vector3.zero;

        var rendererColor = m_HeartRenderer.material.color;
        var rendererScale = m_HeartRenderer.transform.localScale;

        float revealRatio = 0f;
        if (delay > 0f)
        {
            float elapsedTime = 0f;
            while (elapsedTime < delay)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
            }
        }

        m_HeartRenderer.enabled = true;
        if( m_ParticleTrail != null )
        {
            m_ParticleTrail.Play( true );
        }

        bool playedSFX = false;
        for (var t = 0f; t < 1f; t += Time.deltaTime * m_FollowTrailSpeed)
        {
            targetLength = t * m_PathLength;

            // The sound plays once, on the first frame the walked distance passes 50 units. On a
            // path no longer than that, it never plays.
            if( currentLength > HEART_SFX_DELAY_LENGTH && !playedSFX )
            {
                playedSFX = true;
                PlaySFX( heartNumber );
            }

            // Steps forward segment by segment until the segment ahead reaches targetLength.
            // currentLength is the distance to that segment's start and deltaLength is its length.
            // The index stops at the last point.
            while (currentPointIndex < m_PathPoints.Count - 1 && currentLength + deltaLength < targetLength)
            {
                currentLength += deltaLength;
                currentPoint = m_PathPoints[currentPointIndex];
                nextPoint = m_PathPoints[currentPointIndex + 1];
                deltaLength = Vector3.Distance(currentPoint, nextPoint);
                currentPointIndex += 1;
            }

            // This is the fraction within the segment: at targetLength 30, on a segment running
            // from 25 to 35, the heart sits halfway. A zero-length segment would divide by zero,
            // so the point is used directly.
            if (deltaLength > 0)
            {
                currentPosition = Vector3.LerpUnclamped(currentPoint, nextPoint, Mathf.Clamp01((targetLength - currentLength) / deltaLength));
            }
            else
            {
                currentPosition = currentPoint;
            }

            
            // Only x and y follow the curve; depth keeps its current value.
            currentPosition.z = transform.position.z;
            transform.position = currentPosition;

            // Alpha and scale ramp up over the first half of t, hold at full from 0.5 to 0.8, and
            // fall over the last 0.2. At t = 0.9 the ratio is 0.5, giving alpha 0.5 and scale
            // 0.55.
            if (t <= HEART_REVEAL_RATIO)
            {
                revealRatio = Mathf.Clamp01(t / HEART_REVEAL_RATIO);
            }
            else if (t >= HEART_DISAPPEAR_RATIO)
            {
                revealRatio = Mathf.Clamp01((1 - t) / (1f - HEART_DISAPPEAR_RATIO));
            }
            else
            {
                revealRatio = 1f;
            }
            rendererColor.a = revealRatio;
            rendererScale.x = rendererScale.y = Mathf.LerpUnclamped(HEART_SCALE_MIN, HEART_SCALE_MAX, revealRatio);

            rendererMaterial.color = rendererColor;
            rendererTransform.localScale = rendererScale;

            yield return null;
        }

        // Reached once t passes 1, one frame after the last drawn step.
        OnDone();
    }

    protected void OnDone()
    {
        m_HeartRenderer.enabled = false;
        if( m_ParticleTrail != null )
        {
            m_ParticleTrail.Stop( true );
        }

        if (m_OnSequenceDone != null)
        {
            m_OnSequenceDone();
        }
    }

    private void PlaySFX( int heartNumber )
    {
        // A heartNumber of 0 or below, exactly 1, and anything higher each pick their own sound.
        if( heartNumber <= 0 )
        {
            AudioManager.Instance.PlaySFX("SSCICI_IG_HeartToMeter_1");
        }
        else if( heartNumber == 1 )
        {
            AudioManager.Instance.PlaySFX("SSCICI_IG_HeartToMeter_2");
        }
        else
        {
            AudioManager.Instance.PlaySFX("SSCICI_IG_HeartToMeter_3");
        }
    }

    public void OnPause()
    {
        if( m_ParticleTrail != null )
        {
            m_ParticleTrail.Pause( true );
        }
    }

    public void OnResume()
    {
        if( m_ParticleTrail != null )
        {
            m_ParticleTrail.Play( true );
        }
    }
}
