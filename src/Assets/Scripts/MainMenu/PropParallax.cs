/*
 * Sets a prop's x from the main camera's x so the prop scrolls at its own rate; y and z keep their
 * start values.
 */
using UnityEngine;

public class PropParallax : MonoBehaviour {

    [SerializeField]
    protected float m_ParallaxRatio = 1f;

    private float m_InitialPosition;
    private Vector3 m_CurrentPosition;
    private Transform m_CameraTransform;

    private void Start() {
        m_InitialPosition = transform.position.x;
        m_CurrentPosition = transform.position;
        m_CameraTransform = CameraManager.Instance.MainCamera.transform;
    }

    public void Update () {
        if (m_CameraTransform == null)
        {
            m_CameraTransform = CameraManager.Instance.MainCamera.transform;
        }
        // For example, ratio 0.5, start x 2 and camera x 10 give x 7.
        m_CurrentPosition.x = m_InitialPosition + (m_CameraTransform.position.x * m_ParallaxRatio);
        transform.position = m_CurrentPosition;
    }
}
