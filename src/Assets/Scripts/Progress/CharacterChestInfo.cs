/*
 * Shows one character's row of reward chests. Initialize first builds a per-character copy of the
 * shared material, using a ramp texture loaded from Resources by character id. It then passes that
 * material and the id to each ChestIcon and picks each chest's visual from AchievementManager's
 * chest rewards, matched by list index. The material step must run first because InitializeChests
 * reads m_RampMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterChestInfo : MonoBehaviour
{
	private const string RAMP_PATH = "Textures/SubMap/RewardRamps/{0}";
	private const string RAMP_PROPERTY = "_RampTex";
	private const string COLOR_RAMP_SHADER = "TelraTia/Color Ramp Alpha";

	#region Variables

	[TypeSafeEnum(typeof(eCharacterId))]
	[SerializeField]
	protected string m_CharacterId;

	[SerializeField]
	protected Material m_SharedMaterial;
	private Texture m_RampTexture;
	private Material m_RampMaterial;

	[SerializeField]
	protected List<ChestIcon> m_Chests = new List<ChestIcon>();
	#endregion

	#region Public functions

	public void Initialize()
	{
		InitializeSharedRampMaterial();
		InitializeChests();
	}

	#endregion

	#region Private functions

	/// <summary>
	/// Create a shared material for the ramp icons based on the CharacterId value.
	/// </summary>
	private void InitializeSharedRampMaterial()
	{
		// If the id has no ramp texture, m_RampMaterial stays null and the chests keep their
		// renderers' current materials, since ChestIcon.Initialize ignores a null material.
		m_RampTexture = Resources.Load<Texture>(string.Format(RAMP_PATH, m_CharacterId));

		if (m_RampTexture != null && m_SharedMaterial != null)
		{
			m_RampMaterial = (Material)Instantiate(m_SharedMaterial);

			Shader shader = Shader.Find(COLOR_RAMP_SHADER);

			// Without the shader, the copy keeps the shared material's shader and gets no ramp
			// texture, but it is still passed to the chests.
			if (shader != null)
			{
				m_RampMaterial.shader = shader;
				m_RampMaterial.SetTexture(RAMP_PROPERTY, m_RampTexture);
			}
		}
	}

	/// <summary>
	/// Initialize and configure the various chests for this character.
	/// </summary>
	private void InitializeChests()
	{
		float starCount = AchievementManager.Instance.GetNumberOfStars();

		List<ChestRewardInfo> chestRewards = AchievementManager.Instance.GetChestRewardsForCharacter((eCharacterId)m_CharacterId);

		for (int i = 0; i < m_Chests.Count; i++)
		{
			m_Chests[i].Initialize(m_RampMaterial, (eCharacterId)m_CharacterId);

			// Chests beyond the reward count are initialized but keep whatever visual they start
			// with.
			if (i < chestRewards.Count)
			{
				if (!chestRewards[i].HasBeenDelivered)
				{
					m_Chests[i].SetNoChestVisual();
				}
				else if (!chestRewards[i].Achievement.IsCompleted)
				{	
					// The flag shows the cost; with 12 stars and a cost of 10 the chest is also
					// marked openable, and with 8 stars it is not.
					m_Chests[i].SetClosedChestVisual(chestRewards[i].StarCost, starCount >= chestRewards[i].StarCost);
				}
				else
				{
					m_Chests[i].SetOpenChestVisual();
				}
			}
		}
	}
	#endregion
}
