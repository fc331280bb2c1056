/*
 * Slides a belt line opposite to each applied movement, scaled by m_Speed, and wraps it between
 * two limits. Initialize must supply both limits before the first ApplyMovement.
 */
using UnityEngine;

/// <summary>
/// Controls the conveyor belt line.
/// </summary>
public class ConveyorBeltLine : MonoBehaviour
{
    #region Members

    /// <summary>
    /// The speed of movement.
    /// </summary>
    [SerializeField]
    private float m_Speed = 0.0f;

    #endregion

    #region Private Members

    private Transform m_LeftLimit = null;
    private Transform m_RightLimit = null;
    private Vector3 m_PositionVector = Vector3.zero;

    #endregion

    #region Class API

    public void Initialize(Transform leftLimit, Transform rightLimit)
    {
        m_LeftLimit = leftLimit;
        m_RightLimit = rightLimit;
    }

    public void ApplyMovement(float amount)
    {
        m_PositionVector.x = -(amount * m_Speed);

        // A step that would cross a limit is shifted by the full span so the line wraps. With
        // limits 0 and 10, x at 9.5 and a step of 1, the step becomes -9 and the line lands at
        // 0.5.
        if (transform.position.x + m_PositionVector.x > m_RightLimit.position.x)
        {
            m_PositionVector.x -= m_RightLimit.transform.position.x - m_LeftLimit.transform.position.x;
        }
        else if (transform.position.x + m_PositionVector.x < m_LeftLimit.position.x)
        {
            m_PositionVector.x += m_RightLimit.transform.position.x - m_LeftLimit.transform.position.x;
        }

        transform.position += m_PositionVector;
    }

    #endregion
}
