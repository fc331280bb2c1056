using UnityEngine;

/// <summary>
/// Controls the conveyor belt gear.
/// </summary>
public class ConveyorBeltGear : MonoBehaviour
{
    #region Members

    /// <summary>
    /// The speed of rotation for the gear.
    /// </summary>
    [SerializeField]
    private float m_Speed = 0.0f;

    #endregion

    #region Private Members

    private Vector3 m_RotationVector = Vector3.zero;

    #endregion

    #region Class API

    /// <summary>
    /// Takes no setup; ConveyorBelt calls it on every copy after duplication.
    /// </summary>
    public void Initialize()
    {
    }

    public void ApplyMovement(float amount)
    {
        // Each call adds amount * m_Speed degrees around z. For example, 0.2 * 90 gives 18
        // degrees.
        m_RotationVector.z = (amount * m_Speed);
        transform.localEulerAngles += m_RotationVector;
    }

    #endregion
}
