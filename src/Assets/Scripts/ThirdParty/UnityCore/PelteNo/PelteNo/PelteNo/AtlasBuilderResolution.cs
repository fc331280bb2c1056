/*
 * Per-resolution record for the atlas builder. The atlas list and the reuse figure are serialized.
 * The texture list and the foldout flag are not, so they start empty and false after loading. A
 * stored NaN reuse value reads back as 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AtlasBuilderResolution : AssetResolution
{
	[SerializeField, HideInInspector]
	private float m_Reuse = 0;
	[SerializeField, HideInInspector]
	private List<AtlasBuilderResolutionAtlas> m_Atlases = new List<AtlasBuilderResolutionAtlas>();

	private List<string> m_Textures = new List<string>();

	public List<string> Textures
	{
		get { return m_Textures; }
	}
	public List<AtlasBuilderResolutionAtlas> Atlases
	{
		get { return m_Atlases; }
	}

	public float Reuse
	{
		get { return (float.IsNaN(m_Reuse) ? 0.0f : m_Reuse); }
		set { m_Reuse = value; }
	}

	public bool IsFoldout { get; set; }
}
