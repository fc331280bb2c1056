/*
 * Holds a scroller's tile size, column count and item list. On Awake it sorts the items into tray
 * order, and on Start, when both a shader and a ramp texture are set, it gives every tile one
 * shared ramp material tinted by its character.
 */
using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data for the creativity lab scroller.
/// </summary>
public class CreativityLabScrollerData : MonoBehaviour
{
    #region Exposed vars

    [SerializeField]
    private float m_TileWidth;
    [SerializeField]
    private float m_TileHeight;
    /// <summary>
    /// Used as a divisor and a loop bound when the scroller lays out tiles, and defaults to 1.
    /// </summary>
    [SerializeField, Header("Tiling info")]
    private int m_NumberOfColumns = 1;

    [Header("Items")]
    [SerializeField]
    private List<CreativityLabScrollerDataItem> m_Items;

    [Header("Multi Color Ramp")]
    [SerializeField]
    private Shader m_Shader;
    [SerializeField]
    private Texture m_ColorRampTexture;

    /// <summary>
    /// Created once from the first tile renderer found, then shared by all tiles.
    /// </summary>
    private Material m_MaterialToUse;

    private const int NUM_COLOR_RAMPS = 6;

    #endregion

    /// <summary>
    /// Gets the number of columns in the scroller.
    /// </summary>
    public int NumberOfColums { get { return m_NumberOfColumns; } }
    /// <summary>
    /// Gets the width of a scroller tile.
    /// </summary>
    public float TileWidth { get { return m_TileWidth; } }
    /// <summary>
    /// Gets the height of a scroller tile.
    /// </summary>
    public float TileHeight { get { return m_TileHeight; } }
    /// <summary>
    /// Gets the data items in the scroller.
    /// </summary>
    public List<CreativityLabScrollerDataItem> Items { get { return m_Items; } }

	private void Awake()
	{
		// The sorted order becomes the tile order, with index 0 as the scroller's top-left tile.
		m_Items.Sort (SortByCharacterIdAndRewardIndex);
	}

	private void Start()
    {
        // Without both assets, the tiles keep their existing materials.
        if (m_Shader != null && m_ColorRampTexture != null)
        {
            Renderer renderer = null;
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].Tile != null)
                {
                    renderer = m_Items[i].Tile.MeshRenderer;

                    if (renderer != null)
                    {
                        // Copies the first renderer's material, swaps in the shader and binds the
                        // ramp as _RampTex.
                        if (m_MaterialToUse == null)
                        {
                            m_MaterialToUse = new Material(renderer.sharedMaterial);
                            m_MaterialToUse.shader = m_Shader;
                            m_MaterialToUse.SetTexture("_RampTex", m_ColorRampTexture);
                        }

                        renderer.sharedMaterial = m_MaterialToUse;
                        // Each tile gets its color from its character, and all tiles share the one
                        // material.
                        m_Items[i].Tile.color = GenericFunctions.GetMultiColorRampColor(m_Items[i].CharacterId);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Tray order of characters; a character missing from this list gets index -1 and sorts before
	/// all of them.
	/// </summary>
	private static readonly List<eCharacterId> TRAY_CHARACTERS_ORDER = new List<eCharacterId>(new eCharacterId[]
	{
		eCharacterId.STRAWBERRY,
		eCharacterId.LEMON,
		eCharacterId.BLUEBERRY,
		eCharacterId.ORANGE,
		eCharacterId.CHERRY,
		eCharacterId.RASPBERRY
	});

	/// <summary>
	/// Sorts first by character order, then, when both items are appliances, puts non-upgraded
	/// before upgraded, and finally sorts by supply drop reward index.
	/// </summary>
	private static int SortByCharacterIdAndRewardIndex(CreativityLabScrollerDataItem a, CreativityLabScrollerDataItem b)
	{
		if (a.CharacterId != b.CharacterId)
		{
			return TRAY_CHARACTERS_ORDER.IndexOf (a.CharacterId).CompareTo (TRAY_CHARACTERS_ORDER.IndexOf (b.CharacterId));
		}
		if (a is ApplianceScrollDataItem && b is ApplianceScrollDataItem)
		{
			ApplianceScrollDataItem aAppliance = a as ApplianceScrollDataItem;
			ApplianceScrollDataItem bAppliance = b as ApplianceScrollDataItem;

			if (!aAppliance.IsUpgraded && bAppliance.IsUpgraded)
			{
				return -1;
			}
			if (aAppliance.IsUpgraded && !bAppliance.IsUpgraded)
			{
				return 1;
			}
		}

		// Rewards are looked up only for a's character, since both items share a character by this
		// point. The loop overwrites the index, so the last reward holding an item wins, and an
		// item found in no reward keeps -1 and sorts first.
		int rewardIndexA = -1;
		int rewardIndexB = -1;

		List<SupplyDropRewardInfo> rewards = AchievementManager.Instance.GetSupplyDropRewardsForCharacter (a.CharacterId);
		for (int i = 0; i < rewards.Count; i++)
		{
			if (rewards[i].RewardContent.Contains (a.ItemId))
			{
				rewardIndexA = i;
			}
			if (rewards[i].RewardContent.Contains (b.ItemId))
			{
				rewardIndexB = i;
			}
		}

		return rewardIndexA.CompareTo (rewardIndexB);
	}
}
