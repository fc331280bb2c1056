/*
 * Sets up and drives a supply-drop reward on a sub map node. Initialize stores the manager, reward
 * info and level icon, and derives a reward type string from the info's runtime type. It then
 * loads a per-character ramp texture, applies it to the ramp renderers and enters the on-node
 * state. The type string picks the opening-animation and reveal-popup prefabs, which are created
 * on first property access under their anchors and freed by DestroyLoadedAssets. OnNodeButtonFired
 * reveals the UI anchor, ends the on-node state, records the FTUX flag and stops the pulse hint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.CyteTec;


public class SupplyDropRewardContext : Context
{
	#region Constants
	public const string				SAVE_KEY_FTUX_CRATE_DROP = "IsFtuxCrateDropComplete";
	private const string 			RAMP_PATH 				= "Textures/SubMap/RewardRamps/{0}";
	private const string 			RAMP_PROPERTY 			= "_RampTex";
	/// <summary>
	/// Both {0} slots take m_RewardType, so "Chest" yields
	/// "Animations/ChestOpeningAnimation/Prefab/ChestOpeningAnimation".
	/// </summary>
	private const string 			REWARD_ANIMATION_PATH	= "Animations/{0}OpeningAnimation/Prefab/{0}OpeningAnimation";
	private const string 			REVEAL_POPUP_ASSET_PATH = "Prefabs/Payoffs/RevealPopup_{0}";
	/// <summary>
	/// Only animation renderers whose names start with this prefix are switched to the color ramp
	/// shader in SetColorRampToAnimation.
	/// </summary>
	private const string 			GRAYSCALE_IDENTIFIER 	= "GS_";
	private const string 			COLOR_RAMP_SHADER		= "TelraTia/Color Ramp Alpha";
	/// <summary>
	/// Duration in seconds of the god-ray scale-up in PlayAvailableHint.
	/// </summary>
	private const float 			RAY_REVEAL_TIME			= 0.25f;
	private const float				AVAILABLE_PARTICLE_RATE	= 10f;
	#endregion

	#region Fields (Serialized)
	[SerializeField]
	protected Renderer 				m_Overlay;
	[SerializeField]
	protected UIPanel				m_BackgroundPanel;
	[SerializeField, Header("Reward Anchors")]
	protected Transform				m_UIAnchor;
	[SerializeField]
	protected Transform				m_AssetAnchor;
	[SerializeField]
	protected Transform				m_RewardContainerAnchor;
	[SerializeField]
	protected Transform				m_RewardRevealAnchor;
	[SerializeField, Header("Tap Hints")]
	private SubMapTapHint 			m_FTUXHint;
	[SerializeField]
	private ParticleSystem			m_Sparkles;
	[SerializeField]
	private GodRays					m_Rays;
	[SerializeField]
	protected List<Renderer>		m_RampVisuals = new List<Renderer>();
	#endregion

	#region Fields (NonSerialized)
	private Texture					m_RampTexture;
	protected Material              m_OverlayMaterial;
	protected SubMapManager			m_SubMapManager;
	protected SupplyDropRewardInfo	m_SupplyDropInfo;
	protected PelviMex         m_RewardContainerAnimator;
	protected SupplyDropPopup       m_RewardPopup;
	protected LevelIcon             m_LevelIcon;
	protected PulseHint				m_Hint;
	#endregion

	#region Fields (Protected)
	protected Color                 m_InitialOverlayColor = Color.black;
	protected string				m_RewardType = string.Empty;
	#endregion

	#region Properties
	public SupplyDropRewardInfo 	SupplyDropInfo			{ get { return m_SupplyDropInfo; } }
	public Transform				RewardContainerAnchor   { get { return m_RewardContainerAnchor; } }
	public Transform				RewardRevealAnchor      { get { return m_RewardRevealAnchor; } }
	/// <summary>
	/// Reading this property creates the animator instance on first access, so it is never null
	/// after a successful load.
	/// </summary>
	public PelviMex            RewardContainerAnimator { get { LoadRewardContainerAnimator(); return m_RewardContainerAnimator; } }
	public SupplyDropPopup          Popup                   { get { LoadRewardRevealPopup(); return m_RewardPopup; } }
	/// <summary>
	/// Static, so every instance shares it: the first SetVisuals that needs it builds it with that
	/// call's ramp texture, and later instances reuse that texture until ClearRampMaterial resets
	/// it.
	/// </summary>
	private static Material         m_RampMaterial           = null;
	public UIPanel                  BackgroundPanel         { get {return m_BackgroundPanel; } }
	public LevelIcon                LevelIcon               { get { return m_LevelIcon; } }
	public System.Action            OnRewardOpened          { get; set; }
	public SubMapManager            SubMapManager           { get { return m_SubMapManager; } }
	public virtual string           FtuxSaveKey             { get { return SAVE_KEY_FTUX_CRATE_DROP; } }
	#endregion

	// ********************************************************************************
	public virtual void Initialize(SubMapManager subMapManager, RewardInfo rewardInfo, LevelIcon levelIcon)
	{
		m_SubMapManager 	= subMapManager;
		SetSupplyDropInfoAndType(rewardInfo);
		m_LevelIcon 		= levelIcon;
		
		// Load Materials
		m_RampTexture = Resources.Load<Texture>(string.Format(RAMP_PATH, m_SupplyDropInfo.Character));
		SetVisuals();

		if(m_Overlay != null)
		{
			// Set up
			m_OverlayMaterial = Instantiate(m_Overlay.material) as Material;
			m_Overlay.sharedMaterial = m_OverlayMaterial;
			// Later alpha ratios scale this saved color, and the ratio of 0 below starts the
			// overlay fully transparent.
			m_InitialOverlayColor = m_OverlayMaterial.color;
			UpdateOverlayTransparency(0);
		}

		SetCurrentState((string)eSupplyDropRewardStateId.ONNODE_STATE);

		// The UI anchor stays hidden until OnNodeButtonFired shows it.
		m_UIAnchor.gameObject.SetActive(false);
	}
	
	public void OnNodeButtonFired()
	{
		if(m_UIAnchor != null)
		{
			m_UIAnchor.transform.position = Vector3.zero;
			m_UIAnchor.gameObject.SetActive(true);
		}
		// Only the on-node state is completed; pressing the button in any later state does not
		// advance it.
		if(m_CurrentState != null && m_CurrentState is SupplyDropRewardOnNodeState == true)
		{
			m_CurrentState.IsDone = true;
		}
	
		// Once true, PlayVFXHint no longer starts the FTUX tap hint.
		SaveManager.Instance.Save(FtuxSaveKey, true);

		StopHint();
	}

	public void LoadRewardContainerAnimator()
	{		
		if(m_RewardContainerAnimator == null)
		{
			// A missing prefab leaves the field null, so each later access retries the load and
			// logs again.
			PelviMex rewardContainer = Resources.Load<PelviMex>(string.Format(REWARD_ANIMATION_PATH, m_RewardType));
			if(rewardContainer != null)
			{
				m_RewardContainerAnimator = Instantiate(rewardContainer) as PelviMex;
				m_RewardContainerAnimator.gameObject.ChangeLayersRecursively("UI");
				m_RewardContainerAnimator.gameObject.name = rewardContainer.name;
				// Passing false keeps the prefab's local position, rotation and scale relative to
				// the anchor.
				m_RewardContainerAnimator.transform.SetParent(m_RewardContainerAnchor, false);
				SetColorRampToAnimation(m_RewardContainerAnimator);
			}
			else {
				Debug.LogError("Could not load animator at path " + string.Format(REWARD_ANIMATION_PATH, m_RewardType));
			}
		}
	}
	
	public void LoadRewardRevealPopup()
	{
		if(m_RewardPopup == null)
		{
			SupplyDropPopup popup;
			popup = Resources.Load<SupplyDropPopup>(string.Format(REVEAL_POPUP_ASSET_PATH, m_RewardType));
			if(popup != null)
			{
				m_RewardPopup = Instantiate(popup) as SupplyDropPopup;
				// The popup is initialized with the manager's character and the reward info before
				// it is parented.
				m_RewardPopup.Initialize(m_SubMapManager.Character, m_SupplyDropInfo);
				m_RewardPopup.gameObject.name = popup.name;
				m_RewardPopup.transform.SetParent(m_RewardRevealAnchor, false);
			}
			else {
				Debug.LogError("Could not load reveal popup at path " + string.Format(REVEAL_POPUP_ASSET_PATH, m_RewardType));
			}
		}
	}

	public void PlayHint()
	{
		if(m_Hint == null)
		{
			// The PulseHint component is added once and reused on later calls.
			m_Hint = m_AssetAnchor.gameObject.AddComponent<PulseHint>();
		}
			
		m_Hint.PlayHint(false, null);
	}

	public void StopHint()
	{
		if(m_Hint != null)
		{
			m_Hint.StopHint();
		}
	}

	/// <summary>
	/// The ratio scales the saved alpha without clamping: an initial alpha of 0.8 with ratio 0.5
	/// gives 0.4.
	/// </summary>
	public void UpdateOverlayTransparency(float ratio)
	{
		if(m_OverlayMaterial != null)
		{
			Color newColor = m_InitialOverlayColor;
			newColor.a *= ratio;
			m_OverlayMaterial.color = newColor;
		}
	}
	
	public void DestroyLoadedAssets()
	{
		if(m_RewardContainerAnimator != null)
		{
			// Destroy takes effect at frame end; nulling the fields makes the next property access
			// load fresh copies.
			Destroy(m_RewardContainerAnimator.gameObject);
			m_RewardContainerAnimator = null;
		}
		if(m_RewardPopup != null)
		{
			Destroy(m_RewardPopup.gameObject);
			m_RewardPopup = null;
		}
		
		m_UIAnchor.gameObject.SetActive(false);
	}

	public void FadeHomeButton(bool fadeOut)
	{
		// The home button is on the sub map view.
		if(!FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView is SubMapView)
		{
			((SubMapView)FlowManager.Instance.CurrentView).DisplayUI(!fadeOut, false);
		}
	}
	
	/// <summary>
	/// Clears the ramp material and prepares up for another one.
	/// </summary>
	public static void ClearRampMaterial()
	{
		m_RampMaterial = null;
	}
	
	public void PlayVFXHint()
	{
		// The tap hint runs only while the FTUX save flag is still false, its default.
		if(m_FTUXHint != null && !SaveManager.Instance.Load(FtuxSaveKey, false))
		{
			m_FTUXHint.SetButton(m_LevelIcon.Button);
			m_FTUXHint.StartHint();
		}

		if(m_Sparkles != null)
		{
			ChestRewardInfo chestInfo = m_SupplyDropInfo as ChestRewardInfo;
			// Sparkles play only once the star count reaches the chest's StarCost, e.g. 12 stars
			// against a cost of 10.
			if(AchievementManager.Instance.GetNumberOfStars() >= chestInfo.StarCost)
			{
				m_Sparkles.Play();
			}			
		}
	}

	public void PlayAvailableHint()
	{
		if(m_Sparkles != null)
		{
			m_Sparkles.Play();
		}

		if(m_Rays != null)
		{
			// Enable it, just in case it wasn't already.
			m_Rays.gameObject.SetActive(true);
			
			// Perform animation.
			m_Rays.transform.localScale = Vector3.zero;
			
			Hashtable args = new Hashtable();
			args.Add("scale", Vector3.one);
			args.Add("time", RAY_REVEAL_TIME);
			args.Add("easetype", iTween.EaseType.easeInOutQuad);
			iTween.ScaleTo(m_Rays.gameObject, args);
		}
	}

	public void HideUIAnchor()
	{
		m_UIAnchor.gameObject.SetActive(false);
	}

	#region Class Helper Methods
	protected void SetSupplyDropInfoAndType(RewardInfo rewardInfo)
	{
		// Any other input leaves both the info and the type string unchanged.
		if(rewardInfo != null && rewardInfo is SupplyDropRewardInfo)
		{
			m_SupplyDropInfo = rewardInfo as SupplyDropRewardInfo;
			// The subtype checks run before the fallback, so plain supply drops get "SupplyDrop".
			if(m_SupplyDropInfo is CrateRewardInfo)
			{
				m_RewardType = "Crate";
			}
			else if(m_SupplyDropInfo is ChestRewardInfo)
			{
				m_RewardType = "Chest";
			}
			else
			{
				m_RewardType = "SupplyDrop";
			}
		}
	}

	/// <summary>
	/// Sets the color ramp to an animation.
	/// </summary>
	protected virtual void SetColorRampToAnimation(PelviMex animator)
	{
		// Passing true also gathers renderers on inactive children.
		Renderer[] animationRenderers = animator.GetComponentsInChildren<Renderer>(true);
		Shader colorRampShader = Shader.Find(COLOR_RAMP_SHADER);
		
		if(colorRampShader != null && m_RampTexture != null)
		{
			for(int i = 0; i < animationRenderers.Length; ++i)
			{
				if(animationRenderers[i].name.StartsWith(GRAYSCALE_IDENTIFIER))
				{
					// Renderer.material gives each renderer its own instance, so the prefab's
					// shared material is left unchanged.
					animationRenderers[i].material.shader = colorRampShader;
					animationRenderers[i].material.SetTexture(RAMP_PROPERTY, m_RampTexture);
				}
			}			
		}
	}

	/// <summary>
	/// Sets the visuals.
	/// </summary>
	protected void SetVisuals()
	{
		// Updates all materials with colorized textures.
		foreach(Renderer renderer in m_RampVisuals)
		{
			// Writing to sharedMaterial changes every object that uses that material, not just
			// this renderer.
			if(renderer != null && renderer.sharedMaterial.HasProperty(RAMP_PROPERTY))
			{
				if(m_RampTexture != null)
				{
					renderer.sharedMaterial.SetTexture(RAMP_PROPERTY, m_RampTexture);
				}
			}
			else if(renderer != null)
			{
				Shader colorRampShader = Shader.Find(COLOR_RAMP_SHADER);
				if(colorRampShader != null && m_RampTexture != null)
				{
					if(m_RampMaterial == null)
					{
						// The copy keeps the first such renderer's material settings and only
						// swaps the shader and ramp texture.
						m_RampMaterial = Instantiate(renderer.sharedMaterial) as Material;
						m_RampMaterial.shader = colorRampShader;
						m_RampMaterial.SetTexture(RAMP_PROPERTY, m_RampTexture);
					}
					renderer.sharedMaterial = m_RampMaterial;
				}
			}
		}
	}
	#endregion
}
