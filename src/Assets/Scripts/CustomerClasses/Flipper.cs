/*
 * Turns an object about Y between a recorded original angle and that angle plus 180. It then
 * rewrites each child renderer's world Z so the turn does not reverse their front-to-back
 * layering. Initialize records the original angle, either on Awake or when called.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flipper : MonoBehaviour
{
    private Renderer[] m_Renderers;
    private float m_InitialRotation;

    [SerializeField]
    private bool m_InitializeOnAwake = true;

    private Dictionary<Transform, float> m_NewPositionDepth = new Dictionary<Transform, float>();


    private void Awake()
    {
        if(m_InitializeOnAwake)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        m_Renderers = GetComponentsInChildren<Renderer>();
        m_NewPositionDepth.Clear();
        m_InitialRotation = transform.eulerAngles.y;
    }

    [ContextMenu("Flip To Original")]
    public void FlipToOriginal()
    {
        Flip(m_InitialRotation);
    }

    [ContextMenu("Flip To Reverse")]
    public void FlipToReverse()
    {
        Flip(m_InitialRotation + 180);
    }

    public void Flip(float rotation)
    {
        Vector3 targetDirection = transform.eulerAngles;
        targetDirection.y = rotation;

        // This skip matters because each run of the depth rewrite mirrors the depths again.
        if(Quaternion.Euler(targetDirection) != transform.rotation)
        {
            if(m_Renderers == null || m_Renderers.Length == 0)
            {
                m_Renderers = GetComponentsInChildren<Renderer>();
            }

            Vector3 newDirection = transform.eulerAngles;
            newDirection.y = rotation;

            transform.eulerAngles = newDirection;

            m_NewPositionDepth.Clear();

            for(int i = 0; i < m_Renderers.Length; i++)
            {
                if(m_Renderers[i] != null)
                {

                    // Depths are read after the turn. In a pure 180-degree Y turn, a renderer 0.2
                    // in front of the object ends up 0.2 behind it, and this step reflects it
                    // back: with the object at z 5 and the renderer now at 4.8, the new depth is 5
                    // - (4.8 - 5) = 5.2.
                    m_NewPositionDepth.Add(m_Renderers[i].transform, transform.position.z - (m_Renderers[i].transform.position.z - transform.position.z));
                }
            }

            ApplyDepthOnChildren(transform);
        }
    }

    /// <summary>
    /// Recurses through the whole hierarchy, setting world Z only on transforms recorded in Flip.
    /// </summary>
    private void ApplyDepthOnChildren(Transform transform)
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            if(m_NewPositionDepth.ContainsKey(child))
            {
                Vector3 position = child.position;

                position.z = m_NewPositionDepth[child];

                child.position = position;
            }

            ApplyDepthOnChildren(child);
        }
    }
}
