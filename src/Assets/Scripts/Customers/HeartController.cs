/*
 * Shows a customer's patience as a row of hearts that drain one at a time, from the end of the
 * list toward index 0. Initialize spawns the hearts and lays them out. SetCustomerHearts sets the
 * time per heart and the minimum, and shows or hides the hearts. StartDepletingHearts starts the
 * first drain. After that, OnHeartDepleted starts the next drain and passes the remaining count to
 * the owner, while OnHeartReachedRatio lets heart 0 notify the owner instead of pulsing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the hearts that will deplete relative to the patience of a customer
/// </summary>
public class HeartController : MonoBehaviour
{
    private const string NUMBER_OF_HEARTS_KEY = "NumberOfHeartrs";
    private const string HEART_DEPLETION_FACTOR_KEY = "HeartDepletionFactor";

    /// <summary>
    /// Static and shared by every controller. While it is true, the drain chain never starts heart
    /// 0.
    /// </summary>
    public static bool m_FtuxHeartRestriction = false;

    private const float MIN_HEART_DEPLETION_TIME = 0.5f;

    private const int DEFAULT_NUMBER_OF_HEARTS = 3;
    private const float HEART_SPACING = 60.0f;
    private const float HEART_Z_OFFSET = -0.2f;

    private const float NORMAL_PULSE_RATIO = 0.25f;
    private const float LAST_HEART_PULSE_RATIO = 0.5f;

    /// <summary>
    /// Static, so it is read from configuration on the first SetCustomerHearts call of any instance
    /// and then reused by all of them.
    /// </summary>
    private static float m_HeartDepletionFactor = 1.0f;
    private static bool m_HeartDepletionFactorInitialized = false;

    private System.Action m_OnLastHeartReachedRatio;
    private System.Action<int> m_OnCustomerHeartDepleted;

    private List<CustomerHeart> m_Hearts = new List<CustomerHeart>();
    [SerializeField] private CustomerHeart m_BaseHeart = null;
    [SerializeField] private Transform m_HeartAnchor = null;

    private float m_TimePerHeart = 1f;
    private int m_MinHearts = 0;

    public int NumHeartsLeft
    {
        get
        {
            var numHeartsLeft = 0;
            for (var i = 0 ; i < m_Hearts.Count ; i ++)
            {
                if (m_Hearts[i].HeartIsActive)
                {
                    numHeartsLeft++;
                }
            }
            return numHeartsLeft;
        }
    }

    public float HeartsRatio
    {
        get
        {
            var ratio = 0.0f;
            for (var i = 0 ; i < m_Hearts.Count ; i ++)
            {
                ratio += m_Hearts[i].HeartRatio;
            }
            // Average of each heart's HeartRatio. With no hearts it returns 0, so the division is
            // skipped.
            return m_Hearts.Count == 0 ? 0.0f : ratio / m_Hearts.Count;
        }
    }

    public Vector3 HeartsWorldPosition
    {
        get
        {
            return m_HeartAnchor.position;
        }
    }

    public void Initialize(System.Action onLastHeartReachedRatio, System.Action<int> onCustomerHeartDepleted)
    {
        m_OnLastHeartReachedRatio = onLastHeartReachedRatio;
        m_OnCustomerHeartDepleted = onCustomerHeartDepleted;

        var numberOfHearts = ConfigurationManager.Instance.GetIntValue(NUMBER_OF_HEARTS_KEY, DEFAULT_NUMBER_OF_HEARTS);
        for (var i = 0 ; i < numberOfHearts ; i ++)
        {
            var newHeart = Instantiate(m_BaseHeart);
            newHeart.transform.parent = m_HeartAnchor;

            var heartPos = Vector3.zero;
            // Hearts sit 60 units apart, centred on the anchor: with 3 hearts x is -60, 0 and 60,
            // and z is 0, -0.2 and -0.4. Heart 0 gets the larger pulse ratio because it is the
            // last to drain.
            heartPos.x = -(HEART_SPACING * (numberOfHearts - 1) / 2.0f) + (i * HEART_SPACING);
            heartPos.z = i * HEART_Z_OFFSET;
            newHeart.transform.localPosition = heartPos;
            newHeart.Initialize(
                i == 0 ? LAST_HEART_PULSE_RATIO : NORMAL_PULSE_RATIO, 
                OnHeartDepleted);

            m_Hearts.Add(newHeart);
        }
    }

    public void SetCustomerHearts(float timePerHeart, int minHearts)
    {
        if (!m_HeartDepletionFactorInitialized)
        {
            // The current static value is the fallback, so a missing key keeps 1.
            m_HeartDepletionFactor = ConfigurationManager.Instance.GetFloatValue(HEART_DEPLETION_FACTOR_KEY, m_HeartDepletionFactor);
            m_HeartDepletionFactorInitialized = true;
        }

        if (timePerHeart > 0f)
        {
            // Clamped below at 0.5 s: 2 s with a factor of 0.2 gives 0.4, which becomes 0.5.
            m_TimePerHeart = Mathf.Max(timePerHeart * m_HeartDepletionFactor, MIN_HEART_DEPLETION_TIME);
            m_MinHearts = minHearts;

            foreach (var heart in m_Hearts)
            {
                heart.DisplayHeart(OnHeartReachedRatio);
            }
        }
        else
        {
            // A non-positive time hides every heart and leaves the previous time and minimum
            // unchanged.
            m_Hearts.ForEach(x => x.HideHeart());
        }
    }

    public void StartDepletingHearts()
    {
        if (m_Hearts.Count > 0)
        {
            if (NumHeartsLeft > m_MinHearts)
            {
                m_Hearts[m_Hearts.Count - 1].StartDepletion(m_TimePerHeart);
            }
        }
    }

    public void RequestComplete()
    {
        for (var i = 0 ; i < m_Hearts.Count ; i ++)
        {
            m_Hearts[i].RequestComplete();
        }
    }

    private void OnHeartReachedRatio(CustomerHeart heart)
    {
        // Heart 0 hands off to the owner when a callback is set. Any other heart, or heart 0
        // without a callback, pulses instead.
        if (heart == m_Hearts[0] && m_OnLastHeartReachedRatio != null)
        {
            m_OnLastHeartReachedRatio();
        }
        else
        {
            heart.StartPulsing();
        }
    }

    private void OnHeartDepleted()
    {
        var numHeartLeft = NumHeartsLeft;

        // Example with 3 hearts and a minimum of 1: after the first drain 2 are active, so index 1
        // starts. After that 1 is active, which is not above the minimum, so the chain stops. The
        // owner is told the count either way.
        if (numHeartLeft > m_MinHearts)
        {
            if (!m_FtuxHeartRestriction || numHeartLeft > 1)
            {
                m_Hearts[numHeartLeft - 1].StartDepletion(m_TimePerHeart);
            }
        }

        if (m_OnCustomerHeartDepleted != null)
        {
            m_OnCustomerHeartDepleted(numHeartLeft);
        }
    }
}
