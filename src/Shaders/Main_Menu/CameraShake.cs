/*
 * Shakes the transform's local position around a rest point using a trauma value that decays each
 * frame. Locked axes are masked out, and the rest position is restored once trauma reaches zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    const float INITIAL_TRAUMA_LEVEL = 1f;

    [SerializeField]
    [Header("Axis Lock")]
    bool m_LockXAxis;
    [SerializeField]
    bool m_LockYAxis;
    [SerializeField]
    bool m_LockZAxis;
    
    float m_TraumaLevel;
    bool m_IsRunning;

    [SerializeField]
    [Header("Shake Values")]
    private float m_Amplitutde = 2f;
    [SerializeField]
    private float m_Recovery = 1f;

    Vector3 m_StartPosition = Vector3.zero;

    Vector3 LockedAxes
    {
        // Each axis gets 1 to keep it or 0 to remove it when the offset is scaled.
        get { return new Vector3(m_LockXAxis ? 0 : 1, m_LockYAxis ? 0 : 1, m_LockZAxis ? 0 : 1); }
    }

    void Update()
    {
        if (m_TraumaLevel > 0)
        {
            Vector3 rand = Random.insideUnitSphere * (m_TraumaLevel * m_Amplitutde);
            rand.Scale(LockedAxes);
            transform.localPosition = m_StartPosition + rand;
            // Trauma falls by m_Recovery per second and is clamped to 0..1; for example, recovery
            // 0.5 empties full trauma in 2 s.
            m_TraumaLevel = Mathf.Clamp01(m_TraumaLevel - m_Recovery * Time.deltaTime);
        }
        else if(m_IsRunning)
        {
            m_IsRunning = false;
            transform.localPosition = m_StartPosition;
        }
    }

    [ContextMenu("Shake Camera")]
    public void StartShake()
    {
        // Rest position is captured only when not already shaking, so a restart mid-shake does not
        // adopt a displaced position.
        if (m_TraumaLevel <= 0)
        {
            m_StartPosition = transform.localPosition;
        }

        // Stacked calls add trauma, but Update clamps it back to at most 1 after one frame.
        m_TraumaLevel++;
        m_IsRunning = true;
    }

    public void StartShake(float amplitude, float recovery, bool xAxisLocked = false, bool yAxisLocked = false, bool zAxisLocked = false)
    {
        m_Amplitutde = amplitude;
        m_Recovery = recovery;

        m_LockXAxis = xAxisLocked;
        m_LockYAxis = yAxisLocked;
        m_LockZAxis = zAxisLocked;

        StartShake();
    }

    public void StopShake()
    {
        // On the next frame Update sees the running flag and puts the transform back at its rest
        // position.
        m_TraumaLevel = 0;
    }
}
