/*
 * Manages one gallery entry, identified by an integer index: a thumbnail plus optional front and
 * back textures, each stored as a PNG under persistentDataPath/Gallery with a file name built from
 * the index. Textures are loaded from disk the first time they are read and written back when set
 * or passed to SetTextures. Changing ItemIndex renames the files on disk before storing the new
 * index, so names and index stay in step. DeleteItem removes files and CleanItem frees textures,
 * and each one handles the thumbnail before calling a Post method for the front and back textures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class GalleryItemData
{
	private	const  string				THUMBNAIL_FILE_PATH				= "Thumbnail_{0}.png";

	/// <summary>
	/// Computed separately for each instance when it is constructed.
	/// </summary>
	private readonly           string	GALLERY_PATH					= Path.Combine(Application.persistentDataPath, "Gallery");

	private		   int					m_ItemIndex;
	private		   Texture2D			m_Thumbnail;

	/// <summary>
	/// Goes through the Thumbnail setter, so the texture is written to disk here.
	/// </summary>
	public GalleryItemData(int itemIndex, Texture2D thumbnail, Dictionary<string, object> parameters)
	{
		m_ItemIndex		= itemIndex;
		Thumbnail		= thumbnail;
	}

	/// <summary>
	/// Reads nothing from disk until a texture is asked for.
	/// </summary>
	public GalleryItemData(int itemIndex)
	{
		m_ItemIndex		= itemIndex;
		m_Thumbnail		= null;
	}

	public int ItemIndex
	{
		get { return m_ItemIndex; }
		set
		{
			// Example: changing 3 to 5 renames Thumbnail_3.png to Thumbnail_5.png, and
			// Thumbnail_3_Front.png and Thumbnail_3_Back.png the same way. Setting the same value
			// does no file work.
			if (m_ItemIndex != value)
			{
				RenameItem(m_ItemIndex, value);
				m_ItemIndex = value;
			}
		}
	}

	public Texture2D Thumbnail
	{
		get
		{ 
			// When the file is absent the field stays null, so every read tries the disk again.
			if (m_Thumbnail == null)
			{
				LoadThumbnail();
			}

			return m_Thumbnail; 
		}
		private set
		{
			// After saving, the texture is destroyed and the field set to null, so the next
			// Thumbnail read loads it back from disk.
			m_Thumbnail = value;
			SaveThumbnail();
			CleanThumbnail();
		}
	}

	~GalleryItemData()
	{

	}

	public bool Exist()
	{
		string filePath = Path.Combine(GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, m_ItemIndex));
		return File.Exists(filePath);
	}

	public bool LoadThumbnail(bool reload = false)
	{
		// With reload true, the current texture is destroyed before loading. The result tells
		// whether a texture is held afterwards.
		if (m_Thumbnail == null || reload)
		{
			CleanThumbnail();
			m_Thumbnail = ImageFileManager.LoadTextureFromDisk(GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, m_ItemIndex));
		} 

		return m_Thumbnail != null;
	}

	public void DeleteItem()
	{
		CleanThumbnail();

		ImageFileManager.DeleteFileFromDisk(GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, m_ItemIndex));

		PostDeleteItem();
	}

	public void CleanItem()
	{
		CleanThumbnail();

		PostCleanItem();
	}

	private void SaveThumbnail()
	{
		if (m_Thumbnail != null)
		{
			ImageFileManager.SaveTextureToDisk(GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, m_ItemIndex), m_Thumbnail);
		}
	}

	private void CleanThumbnail()
	{
		if (m_Thumbnail != null)
		{
			// Frees the texture at once, while PostCleanItem uses Destroy, which frees textures at
			// the end of the frame.
			UnityEngine.Object.DestroyImmediate(m_Thumbnail);
			m_Thumbnail = null;
		}
	}

	private void RenameItem(int oldItemIndex, int newItemIndex)
	{
		ImageFileManager.RenameFileFromDisk(
			GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, oldItemIndex),
			GALLERY_PATH, string.Format(THUMBNAIL_FILE_PATH, newItemIndex));

		PostRenameItem(oldItemIndex, newItemIndex);
	}


	private const string		FILE_PATH						=  "Thumbnail_{0}_{1}.png";
	private const string		FRONT_PATH_SUFFIX				= "Front";

	public const  string		FRONT_TEXTURE_KEY				= "FrontTexture";

	private		  Texture2D		m_FrontTexture;

	private const string		BACK_PATH_SUFFIX				= "Back";

	public const  string		BACK_TEXTURE_KEY				= "BackTexture";

	private		  Texture2D		m_BackTexture;

	public Texture2D FrontTexture
	{
		get
		{
			if (m_FrontTexture == null)
			{
				m_FrontTexture = ImageFileManager.LoadTextureFromDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, FRONT_PATH_SUFFIX));
			}
			
			return m_FrontTexture;
		}
	}

	public Texture2D BackTexture
	{
		get
		{
			if (m_BackTexture == null)
			{
				m_BackTexture = ImageFileManager.LoadTextureFromDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, BACK_PATH_SUFFIX));
			}
			
			return m_BackTexture;
		}
	}

	private void PostDeleteItem()
	{
		ImageFileManager.DeleteFileFromDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, FRONT_PATH_SUFFIX));
		ImageFileManager.DeleteFileFromDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, BACK_PATH_SUFFIX));
	}
	
	private void PostCleanItem()
	{
		if (m_FrontTexture != null)
		{
			UnityEngine.Object.Destroy(m_FrontTexture);
			m_FrontTexture = null;
		}
		
		if (m_BackTexture != null)
		{
			UnityEngine.Object.Destroy(m_BackTexture);
			m_BackTexture = null;
		}
	}

	private void PostRenameItem(int oldItemIndex, int newItemIndex)
	{
		ImageManager.RenameFileFromDisk(
			GALLERY_PATH, string.Format(FILE_PATH, oldItemIndex, FRONT_PATH_SUFFIX),
			GALLERY_PATH, string.Format(FILE_PATH, newItemIndex, FRONT_PATH_SUFFIX));
		ImageManager.RenameFileFromDisk(
			GALLERY_PATH, string.Format(FILE_PATH, oldItemIndex, BACK_PATH_SUFFIX), 
			GALLERY_PATH, string.Format(FILE_PATH, newItemIndex, BACK_PATH_SUFFIX));
	}

	public void SetTextures(Texture2D frontTexture, Texture2D middlTexture, Texture2D backTexture)
	{
		m_FrontTexture 	= frontTexture;
		// The middle texture becomes the thumbnail. Unlike the Thumbnail setter, all three
		// textures stay in memory after saving, and a null argument skips its write, leaving any
		// older file in place.
		m_Thumbnail 	= middlTexture;
		m_BackTexture 	= backTexture;
		
		Save();
	}
	
	public void DeleteTexturesFromDisk()
	{
		// Deletes all three files and destroys the thumbnail, but keeps the front and back
		// textures in memory.
		DeleteItem();
	}
	
	private void Save()
	{
		SaveThumbnail();

		if (m_FrontTexture != null)
		{
			ImageFileManager.SaveTextureToDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, FRONT_PATH_SUFFIX), m_FrontTexture);
		}
		if (m_BackTexture != null)
		{
			ImageFileManager.SaveTextureToDisk(GALLERY_PATH, string.Format(FILE_PATH, ItemIndex, BACK_PATH_SUFFIX), m_BackTexture);
		}
	}
}
