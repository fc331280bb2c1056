using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Keeps the gallery of plated treats: one GalleryItemData per plate index, whose images live as PNGs
/// under persistentDataPath/Gallery. Items already on disk are known again at start.
/// </summary>
public class GalleryItemManager : SingletonComponent<GalleryItemManager>
{
	#region Constants

	private const string GALLERY_FOLDER			= "Gallery";
	private const string GALLERY_FILE_PATTERN	= @"^Thumbnail_(\d+)(_[A-Za-z]+)?\.png$";

	#endregion

	#region Fields

	private List<GalleryItemData> m_GalleryItems = null;

	#endregion

	#region Properties

	private static string GalleryPath
	{
		get { return Path.Combine(Application.persistentDataPath, GALLERY_FOLDER); }
	}

	private List<GalleryItemData> GalleryItems
	{
		get
		{
			if (m_GalleryItems == null)
			{
				LoadGallery();
			}

			return m_GalleryItems;
		}
	}

	/// <summary>
	/// Number of items in the gallery.
	/// </summary>
	public int Count
	{
		get { return GalleryItems.Count; }
	}

	#endregion

	#region SingletonComponent

	protected override void Initialize()
	{
		base.Initialize();

		if (m_GalleryItems == null)
		{
			LoadGallery();
		}
	}

	public override void Clear()
	{
		CleanGallery();

		base.Clear();
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// The gallery item of a plate index; null when the gallery holds no item at that index.
	/// </summary>
	public GalleryItemData GetGalleryItem(int index)
	{
		if (index < 0 || index >= GalleryItems.Count)
		{
			return null;
		}

		return GalleryItems[index];
	}

	/// <summary>
	/// Adds an item at the end of the gallery (saving the thumbnail when one is given) and returns it.
	/// </summary>
	public GalleryItemData AddToGallery(Texture2D thumbnail, Dictionary<string, object> parameters)
	{
		GalleryItemData item = new GalleryItemData(GalleryItems.Count, thumbnail, parameters);
		GalleryItems.Add(item);

		return item;
	}

	/// <summary>
	/// Frees the textures the gallery items hold in memory; the files stay on disk.
	/// </summary>
	public void CleanGallery()
	{
		if (m_GalleryItems == null)
		{
			return;
		}

		for (int i = 0; i < m_GalleryItems.Count; i++)
		{
			m_GalleryItems[i].CleanItem();
		}
	}

	/// <summary>
	/// Deletes every gallery item and its files.
	/// </summary>
	public void ResetGallery()
	{
		for (int i = 0; i < GalleryItems.Count; i++)
		{
			GalleryItems[i].DeleteItem();
		}

		m_GalleryItems.Clear();

		// Files of items the gallery did not know (e.g. left after a gap in the indices).
		if (Directory.Exists(GalleryPath))
		{
			foreach (string file in Directory.GetFiles(GalleryPath))
			{
				if (Regex.IsMatch(Path.GetFileName(file), GALLERY_FILE_PATTERN))
				{
					File.Delete(file);
				}
			}
		}
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Knows again every item whose files are on disk: items 0 to the highest index found.
	/// </summary>
	private void LoadGallery()
	{
		m_GalleryItems = new List<GalleryItemData>();

		int highestIndex = -1;
		if (Directory.Exists(GalleryPath))
		{
			foreach (string file in Directory.GetFiles(GalleryPath))
			{
				Match match = Regex.Match(Path.GetFileName(file), GALLERY_FILE_PATTERN);
				int index;
				if (match.Success && int.TryParse(match.Groups[1].Value, out index))
				{
					highestIndex = Mathf.Max(highestIndex, index);
				}
			}
		}

		for (int i = 0; i <= highestIndex; i++)
		{
			m_GalleryItems.Add(new GalleryItemData(i));
		}
	}

	#endregion
}
