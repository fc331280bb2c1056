using UnityEngine;

/// <summary>
/// Custom Subclass of Appliance Handle that does a Sliding animations in specified direction.
/// </summary>
public class SlidingApplianceHandle : ApplianceHandle
{
    [SerializeField]
    [Header("Sliding Values")]
    protected Vector3 m_TargetPosition = Vector3.zero;
    protected Vector3 m_CurrentPosition = Vector3.zero;

    protected override void UpdateHandleAnimation()
    {
        base.UpdateHandleAnimation();
        // The position is the target scaled by the ratio. Ratio 0 puts the handle at local origin,
        // not its authored spot, and 0.5 gives half the target.
        m_CurrentPosition = m_TargetPosition * m_AnimationRatio;
        transform.localPosition = m_CurrentPosition;
    }
}
