/*
 * Captures selected renderers into a texture with the given camera. It moves them to the
 * Screenshot layer, frames the camera over the anchor and renders. Null is returned when any
 * argument is missing or the renderer array is empty.
 */
using UnityEngine;

public class PlateScreenshotHelper
{
    private const string SCREENSHOT_LAYER = "Screenshot";
    private const string BLEND_OP_SHADER_NAME = "AlriLix/UnlitBlendOp";

    public static Texture2D GetScreenshotTexture(Camera camera, Renderer[] renderers, Transform screenshotAnchor, int width, int height, bool changeToBlendOPShader = false)
    {
        Texture2D screenshotTexture = null;

        if (camera != null && renderers != null && renderers.Length > 0 && screenshotAnchor != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].gameObject.layer = LayerMask.NameToLayer(SCREENSHOT_LAYER);
            }

            Vector3 position = camera.transform.position;
            position.x = screenshotAnchor.position.x;
            // The camera centre sits half the height above the anchor, and the orthographic size
            // is half the height. With height 200, the centre is at anchor y + 100 with half-size
            // 100, so the view covers the anchor up to 200 units above it.
            position.y = screenshotAnchor.position.y + height / 2;
            camera.transform.position = position;

            camera.orthographicSize = height / 2f;
            camera.aspect = (float)width / (float)height;
            screenshotTexture = ImageManager.RenderToTexture(camera, width, height, TextureFormat.ARGB32, RenderTextureFormat.ARGB32, null, true);
        }
            return screenshotTexture;
    }
}
