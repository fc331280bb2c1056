using UnityEngine;

/// <summary>
/// Simple class just to top off what our color settings are at the end of the animator
/// </summary>
public class ColorAnimation : MonoBehaviour
{
    public Renderer m_Renderer = null;
    public Renderer[] m_Renderers = null;

    public Color m_Color;

    /// <summary>
    /// LateUpdate runs after the Animator writes, so this color wins over any animated value.
    /// </summary>
    private void LateUpdate()
    {
        if(m_Renderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so other renderers
            // sharing the material are unaffected.
            m_Renderer.material.color = m_Color;
        }

        if(m_Renderers != null)
        {
            for(int i = 0, count = m_Renderers.Length; i < count; ++i)
            {
                m_Renderers[i].material.color = m_Color;
            }
        }
    }
}
