using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Controls the camera capture, performance specifics and rendering.
/// </summary>
public class CameraScreenshot : MonoBehaviour
{
    #region Members

    private Action<Texture2D> m_OnScreenshotTaken = null;

    [SerializeField]
    private BlurEffect m_BlurEffect = null;

    [SerializeField]
    private RuntimeBlurChanger m_OptimizedBlur = null;

    private Texture2D m_Texture = null;

    private string m_TextureName = null;

    #endregion

    #region MonoBehaviour API

    /// <summary>
    /// Executed after all execution in the frame is done.
    /// Activates the camera rendering texture.
    /// </summary>
    public void LateUpdate()
    {
        // A pending callback starts the capture coroutine, which clears the callback once it is
        // done.
        if (m_OnScreenshotTaken != null)
        {
            StartCoroutine(TakeScreenshot());
        }
    }

    #endregion

    #region Class API

    /// <summary>
    /// Takes a screenshot to be passed in the specified Action.
    /// </summary>
    /// <param name="onScreenshotTaken">The action to be invoked when rendering is done.</param>
    /// <param name="useBlur">Whether blur is used in rendering (depending on device class).</param>
    /// <param name="name">The name of the texture. This will be used to reference the texture in the asset pool.</param>
    public void TakeScreenshot(Action<Texture2D> onScreenshotTaken, bool useBlur, string name = "unspecified")
    {
        m_OnScreenshotTaken = onScreenshotTaken;
        m_TextureName = "CameraScreenshot_" + name;

        // Low-end devices capture without any blur, whatever useBlur says.
        if (TieredOptimizationHelper.GetDeviceClass() == TieredOptimizationHelper.eDeviceClass.LOW_END)
        {
            if (m_BlurEffect != null)
            {
                m_BlurEffect.enabled = false;
            }

            if (m_OptimizedBlur != null)
            {
                m_OptimizedBlur.enabled = false;
            }
        }
        else if (TieredOptimizationHelper.GetDeviceClass() == TieredOptimizationHelper.eDeviceClass.MID_END &&
                    m_BlurEffect != null && useBlur)
        {
            m_BlurEffect.enabled = true;
            // Blur(0) applies the full spread immediately, so the end-of-frame capture of this
            // same frame is already blurred.
            m_BlurEffect.Blur(0);
        }
        else if (m_OptimizedBlur != null && useBlur)
        {
            m_OptimizedBlur.enabled = true;
            m_OptimizedBlur.Blur();
        }
    }

    /// <summary>
    /// Destroys the current texture.
    /// </summary>
    public void DestroyTexture()
    {
        if (m_Texture != null)
        {
            Destroy(m_Texture);
            m_Texture = null;
        }
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Renders to the texture.
    /// </summary>
    /// <returns>Nothing.</returns>
    private IEnumerator TakeScreenshot()
    {
        // ReadPixels needs the finished frame, image effects included, so the read waits until
        // rendering is done.
        yield return new WaitForEndOfFrame();

        // The previous screenshot is destroyed here, so a texture handed out earlier becomes
        // invalid.
        DestroyTexture();

        // Render to Texture
        m_Texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        m_Texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // The texture is uploaded without mipmaps and marked no longer readable, which frees its
        // CPU-side copy.
        m_Texture.Apply(false, true);

        m_Texture.name = m_TextureName;

        // Disable blur
        if (m_BlurEffect != null)
        {
            // The blur is only wanted for the capture and is turned off right after it.
            m_BlurEffect.enabled = false;
        }

        // Disable blur
        if (m_OptimizedBlur != null)
        {
            m_OptimizedBlur.UnBlur();
            m_OptimizedBlur.enabled = false;
        }

        if (m_OnScreenshotTaken != null)
        {
            m_OnScreenshotTaken(m_Texture);
        }

        m_OnScreenshotTaken = null;
    }

    #endregion
}
