/*
 * Stores sprite data for each atlas resolution and keeps a string-keyed dictionary of it through
 * Unity serialization. AtlasDataResolution pairs a scale with a DictionaryStringSpriteData, which
 * is a closed form of SerializableDictionary. SerializableDictionary answers lookups from a live
 * Dictionary. Its serialization callbacks copy that dictionary into parallel key and value lists
 * before saving, and rebuild it from those lists after loading.
 */
#region Using Statements
using UnityEngine;
using System;

using System.Collections.Generic;
#endregion

[Serializable]
public class SpriteData
{
	#region Variables
	public string name;
	public Vector3[] vertices;
	public Vector2[] uvs;
	/// <summary>
	/// Six indices, three per triangle, drawn from the four vertex slots 0 to 3.
	/// </summary>
	public int[] indices = { 0, 3, 1, 2, 3 , 0};
	public string material;
	public string sourceTextureGUID;
	public PelteNoTextureInfo.eSpriteAnchor anchor;
	#endregion
}

[Serializable]
public class AtlasDataResolution
{
	#region Serialized Variables
	[SerializeField]
	private float m_Scale = 1.0f;

	[SerializeField]
	private DictionaryStringSpriteData m_SpriteDataList = new DictionaryStringSpriteData();
	#endregion

	#region Constructors
	public AtlasDataResolution(float scale)
	{
		m_Scale = scale;
	}
	#endregion

	#region Properties
	public DictionaryStringSpriteData SpriteDataList
	{
		get
		{
			return m_SpriteDataList;
		}
	}

	public float Scale
	{
		get
		{
			return m_Scale;
		}

		set
		{
			m_Scale = value;
		}
	}
	#endregion

	#region Public Methods
	public void ClearData()
	{
		m_SpriteDataList.Clear();
	}

	public override string ToString()
	{
		// A scale of 2 gives "@2x".
		return "@" + m_Scale + "x";
	}
	#endregion
}

[Serializable]
public class DictionaryStringSpriteData : SerializableDictionary<string, SpriteData>
{

}

[Serializable]
public class SerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver
{
	#region Serialized Variables
	[SerializeField]
	private List<TKey> m_Keys = new List<TKey>();

	[SerializeField]
	private List<TValue> m_Values = new List<TValue>();
	#endregion

	#region Variables
	private Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();
	#endregion

	#region Properties
	public Dictionary<TKey, TValue> SerializableDictionaryData
	{
		get
		{
			return m_Dictionary;
		}
	}

	public List<TValue> Values
	{
		get
		{
			// Returns a copy, so editing the list leaves the dictionary unchanged.
			return new List<TValue>(m_Dictionary.Values);
		}
	}

	public List<TKey> Keys
	{
		get
		{
			return new List<TKey>(m_Dictionary.Keys);
		}
	}

	public TValue this[TKey key]
	{
		get
		{
			return m_Dictionary[key];
			}
		set { m_Dictionary[key] = value; }
	}
	#endregion

	#region Public Methods
	public void Add(TKey key, TValue value)
	{
		// Throws if the key is already present, while the indexer setter replaces the value
		// instead.
		m_Dictionary.Add(key, value);
	}

	public void Clear()
	{
		m_Dictionary.Clear();
	}
	#endregion

	#region Interface Methods
	public void OnBeforeSerialize()
	{
		m_Keys.Clear();
		m_Values.Clear();

		// The lists are rebuilt on each save so they mirror the dictionary in its enumeration
		// order.
		foreach (KeyValuePair<TKey, TValue> spritePair in m_Dictionary)
		{
			m_Keys.Add(spritePair.Key);
			m_Values.Add(spritePair.Value);
		}
	}

	public void OnAfterDeserialize()
	{
		m_Dictionary.Clear();

		// Keys and values are paired by index, so unequal counts mean one of the two types was not
		// serialized.
		if (m_Keys.Count != m_Values.Count)
		{
			throw new Exception(string.Format("There are {0} keys and {1} values after deserialization. " + "Make sure that both key and value types are serializable.", m_Keys.Count, m_Values.Count));
		}

		for (int spriteIndex = 0; spriteIndex < m_Keys.Count; spriteIndex++)
		{
			// A duplicate key in the saved list makes Add throw.
			m_Dictionary.Add(m_Keys[spriteIndex], m_Values[spriteIndex]);
		}
	}
	#endregion
}
