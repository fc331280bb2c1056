/*
 * Turns the shared handle animation ratio into a z rotation of m_Handle, scaled by m_MaxAngle and
 * keeping the x and y angles read at initialization.
 */
using UnityEngine;

/// <summary>
/// Custom Subclass of Appliance Handle that does a rotate animation in specified direction.
/// </summary>
public class RotatingApplianceHandle : ApplianceHandle
{
    [Header("Rotating Handle")]
    [SerializeField]
    protected GameObject m_Handle;

    [SerializeField]
    [Header("Rotation Values")]
    protected float m_MaxAngle = 45;

    protected Vector3 m_CurrentAngle = Vector3.zero;

    protected override void Awake()
    {
        // Falls back to this object when no handle is assigned, before base.Awake runs, so later
        // animation updates have a transform to rotate.
        if (m_Handle == null)
        {
            m_Handle = this.gameObject;
        }

        base.Awake();
    }

    protected override void UpdateHandleAnimation()
    {
        base.UpdateHandleAnimation();
        // With the default 45 and a ratio of 0.5, the handle sits at 22.5 degrees.
        m_CurrentAngle.z = m_MaxAngle * m_AnimationRatio;
        m_Handle.transform.localEulerAngles = m_CurrentAngle;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_CurrentAngle = m_Handle.transform.localEulerAngles;
    }
}
