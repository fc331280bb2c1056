/*
 * Every frame, in edit and play mode, copies the local position, rotation and scale of
 * m_LinkedTransform onto this transform, and does nothing while it is unset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LinkTransforms : MonoBehaviour
{
    public Transform m_LinkedTransform;

    void Update()
    {
        if (m_LinkedTransform != null)
        {
            this.transform.localPosition = m_LinkedTransform.localPosition;
            this.transform.localEulerAngles = m_LinkedTransform.localEulerAngles;
            this.transform.localScale = m_LinkedTransform.localScale;
        }
    }
}
