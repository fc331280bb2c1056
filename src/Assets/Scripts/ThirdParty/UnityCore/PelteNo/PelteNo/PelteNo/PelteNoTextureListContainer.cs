/*
 * Wraps the serialized list of texture entries and adds path lookup, removal by predicate and a
 * natural sort by name. SortByName makes numbers inside names compare by value. CompareTextureName
 * puts null or unnamed entries first, and NaturalSort zero-pads every number in both names to a
 * shared width before a plain string comparison.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PelteNoTextureListContainer
{
	/// <summary>
	/// Splits a string into alternating runs of digits and non-digits: "tile10b" gives "tile", "10"
	/// and "b". The instance is static and shared by all comparisons.
	/// </summary>
	private static Regex m_Regex = new Regex("\\d+|\\D+");

	[SerializeField]
	protected List<PelteNoTextureInfo> m_TextureInfos = new List<PelteNoTextureInfo>();

	public PelteNoTextureInfo this[int key]
	{
		get { return m_TextureInfos[key]; }
		set { m_TextureInfos[key] = value; }
	}

	public int Count
	{
		get { return m_TextureInfos.Count; }
	}

	/// <summary>
	/// Exact, case-sensitive match on the stored path. Returns false for an empty list.
	/// </summary>
	public bool Contains(string path)
	{
		foreach (PelteNoTextureInfo info in m_TextureInfos)
		{
			if (info.TexturePath == path)
			{
				return true;
			}
		}

		return false;
	}

	public void Add(string path)
	{
		m_TextureInfos.Add(new PelteNoTextureInfo(path));
	}

	public void AddTextureInfo(PelteNoTextureInfo texture)
	{
		m_TextureInfos.Add(texture);
	}

	public void Clear()
	{
		m_TextureInfos.Clear();
	}

	public void RemoveRange(int index, int count)
	{
		m_TextureInfos.RemoveRange(index, count);
	}

	public void RemoveAt(int index)
	{
		m_TextureInfos.RemoveAt(index);
	}

	public int FindIndex(Predicate<PelteNoTextureInfo> match)
	{
		return m_TextureInfos.FindIndex(match);
	}

	/// <summary>
	/// Removes only the first matching entry and does nothing when none match.
	/// </summary>
	public void Remove(Predicate<PelteNoTextureInfo> match)
	{
		int val = m_TextureInfos.FindIndex(match);

		if (val >= 0)
		{
			m_TextureInfos.RemoveAt(val);
		}
	}

	public void SortByName()
	{
		m_TextureInfos.Sort(CompareTextureName);
	}

	public void SetOverlapForAll(bool overlap)
	{
		for (int i = 0; i < m_TextureInfos.Count; i++)
		{
			m_TextureInfos[i].OverlapVertices = overlap;
		}
	}

	/// <summary>
	/// Pads numbers to the length of the longest token in either name, which is always at least as
	/// wide as any number. Example: for "tile2" and "tile10" the longest token is "tile" (4
	/// characters), so the format is "0000" and the compared strings are "tile0002" and "tile0010",
	/// which puts tile2 first. First() needs at least one match, which holds because
	/// CompareTextureName never passes an empty name.
	/// </summary>
	private static int NaturalSort(string string1, string string2)
	{
		var matches1 = m_Regex.Matches(string1);
		var maxLen1 = matches1.Cast<Match>().OrderByDescending(match => match.Length).First().Value.Length;
		var matches2 = m_Regex.Matches(string2);
		var maxLen2 = matches2.Cast<Match>().OrderByDescending(match => match.Length).First().Value.Length;

		var maxLen = Mathf.Max(maxLen1, maxLen2);

		var fixedOutputString = string.Empty;

		for (int i = 0; i < maxLen; i++)
		{
			fixedOutputString += "0";
		}

		// string.Compare without a comparison argument uses the current culture's rules.
		return string.Compare(GetNaturalString(matches1, fixedOutputString), GetNaturalString(matches2, fixedOutputString));
	}

	private static string GetNaturalString(MatchCollection original, string outputString)
	{
		var returnStr = string.Empty;
		foreach (Match match in original)
		{
			int result;
			// A zero format pads to at least that many digits, so 7 with "000" becomes "007". A
			// digit run too large for an int fails TryParse and is appended unpadded.
			if (int.TryParse(match.Value, out result))
			{
				returnStr += result.ToString(outputString);
			}
			else
			{
				returnStr += match.Value;
			}
		}
		return returnStr;
	}

	/// <summary>
	/// Null or unnamed entries compare equal to each other and sort before named ones, which also
	/// keeps empty strings away from NaturalSort.
	/// </summary>
	private static int CompareTextureName(PelteNoTextureInfo texture1, PelteNoTextureInfo texture2)
	{
		if (texture1 == null || string.IsNullOrEmpty(texture1.Name))
		{
			if (texture2 == null || string.IsNullOrEmpty(texture2.Name))
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		else if (texture2 == null || string.IsNullOrEmpty(texture2.Name))
		{
			return 1;
		}

		return NaturalSort(texture1.Name, texture2.Name);
	}
}
