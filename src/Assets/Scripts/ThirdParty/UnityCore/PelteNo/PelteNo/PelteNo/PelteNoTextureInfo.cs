/*
 * Describes one source texture in the atlas list: its asset path, a name derived from that path,
 * and how its sprite is anchored. The name is recomputed every time TexturePath is set, including
 * in the constructor, so the name always follows the path.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class PelteNoTextureInfo
{
	public enum eSpriteAnchor
	{
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		CUSTOM
	}

	[SerializeField]
	private string m_TexturePath;

	[SerializeField]
	private string m_Name;

	[SerializeField]
	private eSpriteAnchor m_Anchor = eSpriteAnchor.MIDDLE_CENTER;

	[SerializeField]
	private float m_CustomAnchorX;

	[SerializeField]
	private float m_CustomAnchorY;

	[SerializeField]
	private bool m_OverlapVertices;

	[SerializeField, HideInInspector]
	private bool m_IsEmpty;

	public PelteNoTextureInfo(string texturePath)
	{
		this.TexturePath = texturePath;
	}

	public string Name
	{
		get { return this.m_Name; }
		protected set { this.m_Name = value; }
	}

	public string TexturePath
	{
		get
		{
			return this.m_TexturePath;
		}
		// Name is the file name with its extension removed, so "Assets/Art/hero_01.png" gives
		// "hero_01". Replace removes every occurrence of the extension, so "a.png.png" gives "a".
		// A null path makes FileInfo throw. A path with no extension gives an empty Extension,
		// which string.Replace rejects with ArgumentException.
		set
		{
			this.m_TexturePath = value;
			FileInfo fileInfo = new FileInfo(this.m_TexturePath);
			this.Name = fileInfo.Name.Replace(fileInfo.Extension, string.Empty);
		}
	}

	public eSpriteAnchor Anchor
	{
		get
		{
			return this.m_Anchor;
		}
		set
		{
			this.m_Anchor = value;
		}
	}

	public float CustomAnchorX
	{
		get { return this.m_CustomAnchorX; }
		set { this.m_CustomAnchorX = value; }
	}

	public float CustomAnchorY
	{
		get { return this.m_CustomAnchorY; }
		set { this.m_CustomAnchorY = value; }
	}

	public bool OverlapVertices
	{
		get { return this.m_OverlapVertices; }
		set { this.m_OverlapVertices = value; }
	}

	public bool IsEmpty
	{
		get { return this.m_IsEmpty; }
		set { this.m_IsEmpty = value; }
	}
}
