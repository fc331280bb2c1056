/*
 * Holds the serialized data for one sprite atlas: its name, two version strings, an ordered list
 * of sprite names and a list of resolutions, each keyed by sprite name. A lookup by index first
 * turns the index into a name through m_Sprites, then reads that name from one resolution's
 * SpriteDataList. "Current" lookups pick the resolution by comparing AlriLix.ScreenScale with each
 * resolution's Scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlriLixAtlasData : MonoBehaviour
{
	protected const int INVALID_RESOLITION_INDEX = -1;
	
	[SerializeField]
	protected string m_AtlasName;

	private AssetBundle m_SourceBundle;
	public AssetBundle SourceBundle { get { return m_SourceBundle; } set { m_SourceBundle = value; } }

	[SerializeField]
	private string m_CreatedVersion;
	public string CreatedVersion { get { return m_CreatedVersion; } set { /*No Manual Setting, its a serialized version*/} }

	[SerializeField]
	private string m_GeneratedVersion;
	public string GeneratedVersion { get { return m_GeneratedVersion; } set { /*No Manual Setting, its a serialized version*/} }

	[SerializeField]
	protected List<AtlasDataResolution> m_Resolutions = new List<AtlasDataResolution>();

	[SerializeField]
	protected List<string> m_Sprites = new List<string>();

	/// <summary>
	/// Set on the first GetCurrentResolutionSpriteDataByIndex call and reused after that, while
	/// GetCurrentResolutionSpriteDatas recomputes it on every call.
	/// </summary>
	private int m_CurrentResolutionIndex = INVALID_RESOLITION_INDEX;

	public string AtlasName { get { return m_AtlasName; } set { m_AtlasName = value; }	}
	public int SpriteCount { get { return m_Sprites.Count; } }
	public List<AtlasDataResolution> Resolutions { get { return m_Resolutions; } }
	public List<SpriteData> SpriteDataList { get { return GetCurrentResolutionSpriteDatas(); } }
	public List<string> Sprites { get { return m_Sprites; } }
	

	public SpriteData GetSpriteDataByIndex(int index)
	{
		// Reads from the last resolution entry.
		return GetSpriteDataByIndex(m_Resolutions.Count - 1, index);
	}
	
	public SpriteData GetSpriteDataByIndex(int resolution, int index)
	{
		return m_Resolutions[resolution].SpriteDataList[m_Sprites[index]];
	}

	public virtual SpriteData GetCurrentResolutionSpriteDataByIndex(int index)
	{
		if(m_CurrentResolutionIndex == INVALID_RESOLITION_INDEX)
		{
			m_CurrentResolutionIndex = GetCurrentResolutionIndex();
		}

		return m_Resolutions[m_CurrentResolutionIndex].SpriteDataList[m_Sprites[index]];
	}

	public virtual List<SpriteData> GetCurrentResolutionSpriteDatas()
	{
		return m_Resolutions[GetCurrentResolutionIndex()].SpriteDataList.Values;
	}

    public virtual int GetCurrentResolutionIndex()
    {
        // Outside play mode the last index is returned unchanged, and an empty list gives -1.
        int resIndex = m_Resolutions.Count - 1;

        if (Application.isPlaying)
        {
            // Walks from last to first, taking each index whose Scale the screen scale reaches and
            // stopping at the first miss. With scales 4, 2, 1 and a screen scale of 2 the result
            // is 1; with 0.5 it stays at 2.
            for (int i = m_Resolutions.Count - 1; i >= 0; i--)
            {
                if (AlriLix.ScreenScale >= m_Resolutions[i].Scale)
                {
                    resIndex = i;
                }
                else
                {
                    break;
                }
            }
        }

        return resIndex;
    }
}
