using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icon standing on a level map node (normal level, chest, garage) or on a main menu node.
/// Holds the level state, the tap button, the slot for a delivered reward (crate or chest) and the
/// anchor of the confirmation ("play") button. The state colours the node through materials shared
/// by every icon of the view (available, locked and max-star colour ramps).
/// </summary>
public class LevelIcon : MonoBehaviour
{
	#region Enums

	public enum eLevelState
	{
		LOCKED,
		TO_DO,
		COMPLETE
	}

	#endregion // Enums

	#region Consts

	protected const string RAMP_TEXTURE_PROPERTY		= "_RampTex";
	protected const string LEVEL_RAMP_PATH				= "Textures/SubMap/LevelRamps/{0}";
	protected const string MAX_STAR_COLOR_RAMP_NAME		= "LevelNode_Gold_Ramp";
	protected const string AVAILABLE_COLOR_RAMP_NAME	= "LevelNode_Green_Ramp";
	protected const string LOCKED_COLOR_RAMP_NAME		= "LevelNode_CoolGrey_Ramp";

	private const string POSITION_KEY					= "IconPosition";

	/// <summary>A reward sits just in front of the icon.</summary>
	private static readonly Vector3 REWARD_DEPTH_OFFSET	= new Vector3(0.0f, 0.0f, -1.0f);

	#endregion // Consts

	#region Member Variables

	protected static Material m_AvailableSharedMaterial;
	protected static Material m_LockedSharedMaterial;
	protected static Material m_MaxStarSharedMaterial;
	protected static bool m_SharedMaterialsInitialized = false;

	/// <summary>Fired when the icon's button is tapped (a delegate, so subclasses may invoke it).</summary>
	public Action ButtonFired;

	[HeaderAttribute("Button")]
	[SerializeField]
	protected UIButton m_Button = null;

	[SerializeField]
	protected ConfirmationButtonAnchor m_ConfirmationButtonAnchor = null;

	[HeaderAttribute("Reward")]
	[SerializeField]
	protected Transform m_RewardAnchor = null;

	[HeaderAttribute("Visuals")]
	[SerializeField]
	protected List<Renderer> m_SlotVisuals = new List<Renderer>();

	[SerializeField]
	protected AlriLix m_IconSprite = null;

	/// <summary>Sprite shown by the icon for each level state.</summary>
	[SerializeField]
	protected LevelStateStringDictionary m_IconSpriteNames = new LevelStateStringDictionary();

	protected eLevelState m_LevelState		= eLevelState.LOCKED;
	protected eLevelState m_LastLevelState	= eLevelState.LOCKED;

	protected SupplyDropRewardContext m_Reward;

	private Action m_OnRevealed;

	#endregion // Member Variables

	#region Properties

	public UIButton Button
	{
		get { return m_Button; }
	}

	public ConfirmationButtonAnchor ConfirmationButtonAnchor
	{
		get { return m_ConfirmationButtonAnchor; }
	}

	/// <summary>Where a delivered reward lands; the icon itself when no anchor is set.</summary>
	public Transform RewardAnchor
	{
		get { return m_RewardAnchor != null ? m_RewardAnchor : transform; }
	}

	public SupplyDropRewardContext Reward
	{
		get { return m_Reward; }
	}

	public eLevelState LevelState
	{
		get { return m_LevelState; }
	}

	/// <summary>The renderers of the node slot under the icon, coloured by the state.</summary>
	public List<Renderer> SlotVisuals
	{
		get { return m_SlotVisuals; }
	}

	#endregion // Properties

	#region MonoBehaviour

	protected virtual void Awake()
	{
		if (m_Button != null)
		{
			m_Button.ButtonFiredResponse += OnButtonFired;
		}

		InitializeSharedMaterials();
	}

	protected virtual void OnDestroy()
	{
		if (m_Button != null)
		{
			m_Button.ButtonFiredResponse -= OnButtonFired;
		}

		m_OnRevealed = null;
	}

	#endregion // MonoBehaviour

	#region Public

	/// <summary>
	/// Sets the level state and updates the visuals; onDone is called once the icon has revealed its new state.
	/// </summary>
	public void SetState(eLevelState state, bool immediate = false, Action onDone = null)
	{
		InitializeSharedMaterials();

		m_LastLevelState	= m_LevelState;
		m_LevelState		= state;
		m_OnRevealed		= onDone;

		UpdateVisuals(immediate);
	}

	/// <summary>
	/// Puts a delivered reward (crate or chest) in the icon's reward slot.
	/// </summary>
	public virtual void SetReward(SupplyDropRewardContext reward)
	{
		m_Reward = reward;

		if (m_Reward != null)
		{
			m_Reward.transform.parent = RewardAnchor;
			m_Reward.transform.position = RewardAnchor.position + REWARD_DEPTH_OFFSET;
		}
	}

	/// <summary>
	/// Empties the reward slot and returns what it held.
	/// </summary>
	public virtual SupplyDropRewardContext RemoveReward()
	{
		SupplyDropRewardContext reward = m_Reward;
		m_Reward = null;
		return reward;
	}

	public virtual void PlayHint()
	{
	}

	public virtual void StopHint()
	{
	}

	/// <summary>
	/// Colours the node slot with the given shared material.
	/// </summary>
	public void SetNodeSharedMaterial(Material sharedMaterial)
	{
		if (sharedMaterial == null)
		{
			return;
		}

		foreach (Renderer visual in m_SlotVisuals)
		{
			if (visual != null)
			{
				visual.sharedMaterial = sharedMaterial;
			}
		}
	}

	/// <summary>
	/// Forgets the state materials shared by the icons (views call it on close), so the next view builds them from its own skin.
	/// </summary>
	public static void ClearSharedMaterials()
	{
		m_AvailableSharedMaterial	= null;
		m_LockedSharedMaterial		= null;
		m_MaxStarSharedMaterial		= null;
		m_SharedMaterialsInitialized = false;
	}

	public virtual void Serialize(Hashtable hashtable)
	{
		if (hashtable == null)
		{
			return;
		}

		Vector3 position = transform.localPosition;
		hashtable.Add(POSITION_KEY, new ArrayList { position.x, position.y });
	}

	public virtual void Deserialize(Hashtable hashtable)
	{
		if (hashtable == null)
		{
			return;
		}

		ArrayList position = hashtable[POSITION_KEY] as ArrayList;
		if (position != null && position.Count >= 2)
		{
			transform.localPosition = new Vector3(Convert.ToSingle(position[0]), Convert.ToSingle(position[1]), transform.localPosition.z);
		}
	}

	#endregion // Public

	#region Protected

	/// <summary>
	/// Shows the current state: slot colour, button enabled unless locked, the state's icon sprite.
	/// Subclasses that animate call OnRevealed when their reveal ends.
	/// </summary>
	protected virtual void UpdateVisuals(bool immediate = false)
	{
		bool isEnabled = m_LevelState != eLevelState.LOCKED;

		SetNodeSharedMaterial(isEnabled ? m_AvailableSharedMaterial : m_LockedSharedMaterial);

		if (m_Button != null)
		{
			m_Button.SetEnabled(isEnabled);
		}

		if (m_IconSprite != null && m_IconSpriteNames.ContainsKey(m_LevelState))
		{
			m_IconSprite.SwitchSprite(m_IconSpriteNames[m_LevelState]);
		}

		OnRevealed();
	}

	protected virtual void OnButtonFired()
	{
		if (ButtonFired != null)
		{
			ButtonFired();
		}
	}

	/// <summary>
	/// Called when the state's visuals are in place (also by iTween's "oncomplete").
	/// </summary>
	protected void OnRevealed()
	{
		Action onRevealed = m_OnRevealed;
		m_OnRevealed = null;

		if (onRevealed != null)
		{
			onRevealed();
		}
	}

	#endregion // Protected

	#region Private

	/// <summary>
	/// Builds the state materials from the slot's skin material, each with its colour ramp.
	/// </summary>
	private void InitializeSharedMaterials()
	{
		if (m_SharedMaterialsInitialized || m_SlotVisuals.Count == 0 || m_SlotVisuals[0] == null || m_SlotVisuals[0].sharedMaterial == null)
		{
			return;
		}

		Material skin = m_SlotVisuals[0].sharedMaterial;
		m_AvailableSharedMaterial	= CreateRampMaterial(skin, AVAILABLE_COLOR_RAMP_NAME, "Available");
		m_LockedSharedMaterial		= CreateRampMaterial(skin, LOCKED_COLOR_RAMP_NAME, "Locked");
		m_MaxStarSharedMaterial		= CreateRampMaterial(skin, MAX_STAR_COLOR_RAMP_NAME, "MaxStar");
		m_SharedMaterialsInitialized = true;
	}

	private static Material CreateRampMaterial(Material skin, string rampName, string stateName)
	{
		Material material = UnityEngine.Object.Instantiate(skin);
		material.name = skin.name.Replace("(Clone)", string.Empty) + "_" + stateName;

		Texture ramp = Resources.Load<Texture>(string.Format(LEVEL_RAMP_PATH, rampName));
		if (ramp != null && material.HasProperty(RAMP_TEXTURE_PROPERTY))
		{
			material.SetTexture(RAMP_TEXTURE_PROPERTY, ramp);
		}

		return material;
	}

	#endregion // Private
}
