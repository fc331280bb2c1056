/*
 * Links a gallery entry to a scroll cell. When the cell has a renderer with a material,
 * SetGalleryItem loads the entry's thumbnail and sets it as the material's main texture.
 * GalleryItemButton points a button back to its cell.
 */
using UnityEngine;

public class GalleryItemButton : UIButton
{
	public GalleryScrollDataCellItem	m_CellItem;
}

public class GalleryScrollDataCellItem : MonoBehaviour
{
	public Renderer			m_ThumbnailAsset;
	public UIButton			m_Button;

	protected GalleryItemData	m_GalleryItem;

	/// <summary>
	/// Gets the gallery item data.
	/// </summary>
	/// <value>The gallery item.</value>
	public GalleryItemData GalleryItem
	{
		get { return m_GalleryItem; }
	}

	public virtual void SetGalleryItem(GalleryItemData galleryItem)
	{
		// A null item is stored, but the material keeps whatever texture it had before.
		m_GalleryItem = galleryItem;

		if (m_GalleryItem != null)
		{
			if (m_ThumbnailAsset != null && m_ThumbnailAsset.material != null)
			{
				m_GalleryItem.LoadThumbnail();
				m_ThumbnailAsset.material.mainTexture = m_GalleryItem.Thumbnail;
			}
		}
	}
}
