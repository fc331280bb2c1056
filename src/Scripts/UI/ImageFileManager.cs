/*
 * Provides static helpers that capture a camera into a Texture2D and that save, load, delete and
 * rename PNG files, joining directory and file name with the platform separator. Saving creates
 * the directory first; loading returns null, and deleting or renaming does nothing, when the file
 * is missing.
 */
using UnityEngine;
using System.IO;

public class ImageFileManager
{
	public ImageFileManager()
	{
	}

	/// <summary>
	/// Renders the camera into a temporary render texture, sized to the screen or, with
	/// respectAspect, to the requested size with the camera's aspect changed to match and left that
	/// way. It then copies the bottom-left region into destination. Example: on a 1920x1080 screen,
	/// a 512x512 request without respectAspect copies only that corner of the full-screen render. A
	/// null camera returns destination untouched.
	/// </summary>
	public static Texture2D RenderToTexture(Camera cameraToRender, int textureWidth, int textureHeight, Texture2D destination = null, bool apply = true, bool respectAspect = false)
	{
		if (cameraToRender != null)
		{
			RenderTexture rt = null;
			if (respectAspect)
			{
				rt = RenderTexture.GetTemporary(textureWidth, textureHeight, 24);
			}
			else
			{
				rt = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
			}
			
			rt.DiscardContents();
			
			// ReadPixels reads from the active render texture, so it has to be set before reading.
			RenderTexture.active = rt;
			
			
			if (respectAspect)
			{
				cameraToRender.aspect = (float) textureWidth / (float) textureHeight;
			}
			
			cameraToRender.targetTexture = rt;
			cameraToRender.Render();
			
			if (destination == null)
			{
				destination = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
			}
			
			// destination must be at least textureWidth by textureHeight for this read.
			destination.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0, false);
			
			if (apply)
			{
				destination.Apply();
			}
			
			// The camera and active target are cleared before the temporary texture is released.
			cameraToRender.targetTexture = null;
			RenderTexture.active = null;
			
			// Release temporary render texture.
			RenderTexture.ReleaseTemporary(rt);
			rt = null;
			
			// Release garbage.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		return destination;
	}

	public static void SaveTextureToDisk(string directory, string filename, Texture2D texture)
	{
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		// File.WriteAllBytes replaces any existing file with this name.
		File.WriteAllBytes(directory + Path.DirectorySeparatorChar + filename, texture.EncodeToPNG());
	}

	public static Texture2D LoadTextureFromDisk(string directory, string filename)
	{
		int width = 0;
		int height = 0;
		string path = directory + Path.DirectorySeparatorChar + filename;
		if (File.Exists(path))
		{
			byte[] bytes = File.ReadAllBytes(path);
			// The zero size is a placeholder; LoadImage resizes the texture to the image it
			// decodes.
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
			texture.LoadImage(bytes);
			bytes = null;
			return texture;
		}

		return null;
	}

	public static void DeleteFileFromDisk(string directory, string filename)
	{
		string filepath = directory + Path.DirectorySeparatorChar + filename;
		if (File.Exists(filepath))
		{
			File.Delete(filepath);
		}
	}

	public static void RenameFileFromDisk(string oldDirectory, string oldFilename, string newDirectory, string newFilename)
	{
		string oldFilepath = oldDirectory + Path.DirectorySeparatorChar + oldFilename;
		if (File.Exists(oldFilepath))
		{
			string newFilepath = newDirectory + Path.DirectorySeparatorChar + newFilename;
			// File.Move throws if a file already exists at the new path.
			File.Move(oldFilepath, newFilepath);
		}
	}
}
