/*
 * Builds an outline for a text renderer: at the end of a frame, a dedicated orthographic camera
 * renders the text once into a render texture, and that texture is applied to a separate outline
 * renderer. SetupOutline disables the camera so it draws only on demand. It then either starts the
 * capture or, if the target is inactive, hides the outline. The target moves onto the TextOutline
 * layer for the capture and is put back afterwards. The render texture is released when this
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class DiscountTextOutline : MonoBehaviour
{
    private const string OUTLINE_LAYER = "TextOutline";

    private static Vector3 OUTLINE_OFFSET = new Vector3(0, 0f, 0.01f);
    private const float OUTLINE_BUFFER = 30f;

    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private Renderer m_OutlineRenderer;
    [SerializeField]
    private Renderer m_RendererToOutline;

    [SerializeField]
    private float m_XBuffer = OUTLINE_BUFFER;
    [SerializeField]
    private float m_YBuffer = OUTLINE_BUFFER;

    private RenderTexture m_RenderTexure;

    void OnDestroy()
    {
        if (m_RenderTexure != null)
        {
            m_RenderTexure.Release();
        }
    }

    public void SetupOutline()
    {
        m_Camera.enabled = false;

        if (m_RendererToOutline.gameObject.activeSelf)
        {
            StartCoroutine(RenderOutline());
        }
        else
        {
            m_OutlineRenderer.gameObject.SetActive(false);
        }
    }

    IEnumerator RenderOutline()
    {
        // Deferring to the end of the frame runs the capture after this frame has been rendered.
        yield return new WaitForEndOfFrame();

        int outlineLayer = LayerMask.NameToLayer(OUTLINE_LAYER);
        int currentLayer = m_RendererToOutline.gameObject.layer;

        // Moving the text onto its own layer lets the camera pick it out by layer. Its original
        // layer is restored at the end.
        m_RendererToOutline.gameObject.layer = outlineLayer;

        Vector3 position = m_RendererToOutline.transform.position;
        position.z = m_Camera.transform.position.z;
        m_Camera.transform.position = position;

        Bounds bounds = m_RendererToOutline.bounds;

        // Example: bounds of 200 by 50 with both buffers at 30 give orthographic size 40 and
        // aspect 230/80 = 2.875. The view then covers the text plus 15 units of margin on each
        // side.
        m_Camera.orthographicSize = (bounds.size.y + m_YBuffer) / 2f;
        m_Camera.aspect = (bounds.size.x + m_XBuffer) / (bounds.size.y + m_YBuffer);

        // The texture size follows the unbuffered bounds, rounded to the nearest power of two, so
        // 200 becomes 256 and 50 becomes 64.
        int renderWidth = Mathf.ClosestPowerOfTwo((int)bounds.size.x);
        int renderHeight = Mathf.ClosestPowerOfTwo((int)bounds.size.y);

        m_RenderTexure = new RenderTexture(renderWidth, renderHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);

        m_RenderTexure.Create();
        m_Camera.targetTexture = m_RenderTexure;

        m_Camera.Render();

        m_OutlineRenderer.material.SetTexture("_MainTex", m_RenderTexure);
        m_OutlineRenderer.transform.parent = m_RendererToOutline.transform;
        m_OutlineRenderer.transform.localPosition = OUTLINE_OFFSET;
        // Scaling by the buffered size makes the outline span the same area the camera captured.
        m_OutlineRenderer.transform.localScale = new Vector3(bounds.size.x + m_XBuffer, bounds.size.y + m_YBuffer, 1);

        m_RendererToOutline.gameObject.layer = currentLayer;
    }
}
