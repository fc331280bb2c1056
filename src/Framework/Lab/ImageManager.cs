using UnityEngine;

/// <summary>
/// Image helper of the gallery and the plate screenshots: ImageFileManager's disk I/O (RenameFileFromDisk,
/// SaveTextureToDisk ...) with a RenderToTexture that renders at the texture's own size and formats.
/// </summary>
public class ImageManager : ImageFileManager
{
	/// <summary>
	/// Renders the camera into a temporary render texture of the given size and format and reads it back
	/// into 'destination' (a new texture of textureFormat when null). The camera keeps the aspect its caller set.
	/// </summary>
	public static Texture2D RenderToTexture(Camera cameraToRender, int textureWidth, int textureHeight, TextureFormat textureFormat, RenderTextureFormat renderTextureFormat, Texture2D destination = null, bool apply = true)
	{
		if (cameraToRender == null || textureWidth <= 0 || textureHeight <= 0)
		{
			return destination;
		}

		RenderTexture previousActive = RenderTexture.active;
		RenderTexture previousTarget = cameraToRender.targetTexture;

		RenderTexture rt = RenderTexture.GetTemporary(textureWidth, textureHeight, 24, renderTextureFormat);
		rt.DiscardContents();

		cameraToRender.targetTexture = rt;
		cameraToRender.Render();

		RenderTexture.active = rt;

		if (destination == null)
		{
			destination = new Texture2D(textureWidth, textureHeight, textureFormat, false);
		}

		destination.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0, false);

		if (apply)
		{
			destination.Apply();
		}

		cameraToRender.targetTexture = previousTarget;
		RenderTexture.active = previousActive;

		RenderTexture.ReleaseTemporary(rt);

		return destination;
	}
}
