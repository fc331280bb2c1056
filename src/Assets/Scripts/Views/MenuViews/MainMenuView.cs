/*
 * Runs the main menu view's lifecycle. On load it collects reward results passed in the parameters
 * and initializes the menu, its context and the creativity lab button. On open it starts the
 * context and plays the circle reveal; on focus changes it stops or resumes voice-over and payoff
 * flows; on close it plays the circle hide before the base close. Much of this branches on
 * FlowManager's last active view key, so returning from SETTINGS, which runs its own circle
 * transition, skips this view's transitions.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Exposes handlers for view-level overrides on the MainMenu.
/// </summary>
public class MainMenuView : View
{
	#region Constants
	public const string SUPPLY_REWARD_INFO_PARAM_KEY = "SUPPLY_REWARD_INFO";
	public const string MONUMENT_REWARD_INFO_PARAM_KEY = "MONUMENT_REWARD_INFO";

	#endregion

	#region Variables

	[SerializeField]
	private MainMenuManager m_MainMenu;
	[SerializeField]
	private MainMenuContext m_MainMenuContext;
	[SerializeField]
	private Transform m_InfoButtonAnchor;
	[SerializeField]
	private CreativityLabButton m_CreativityLabButton;
	[SerializeField]
	private UIButton m_RemoveAdsButton;

	[SerializeField]
	private Color m_LaunchCircleTransitionColour = Color.white;

	private List<RewardInfo> m_Rewards = new List<RewardInfo>();
	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Change any initialization here - what happens when the view is closed but not destroyed, etc.
	/// Get any parameters out that are sent up with a view in this function, as this is called BEFORE OnViewOpened().
	/// </summary>
	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		AudioManager.Instance.PlayMainMenuMusic();

		// Except when coming back from SETTINGS, the screen is covered at once so OnViewOpened can
		// reveal it; after NATIVE_MOVIE_PLAYER the cover takes the launch colour first.
		if (FlowManager.Instance.LastActiveViewKey != "SETTINGS")
		{
			if (FlowManager.Instance.LastActiveViewKey == "NATIVE_MOVIE_PLAYER")
			{
				SingletonComponent<CircleTransitionManager>.Instance.SetStartColor(m_LaunchCircleTransitionColour);
			}

			SingletonComponent<CircleTransitionManager>.Instance.HideScreenImmediate();
		}

		if (parameters.ContainsKey(SUPPLY_REWARD_INFO_PARAM_KEY))
		{
			RewardInfo rewardInfo = parameters[SUPPLY_REWARD_INFO_PARAM_KEY] as RewardInfo;

			// The as-cast yields null for a wrong type, and the is check then drops it, so only
			// the matching reward type is kept.
			if (rewardInfo is SupplyDropRewardInfo)
			{
				m_Rewards.Add(rewardInfo);
				AchievementManager.Instance.OnRewardInfoUpdated();
			}
		}

		if (parameters.ContainsKey(MONUMENT_REWARD_INFO_PARAM_KEY))
		{
			RewardInfo rewardInfo = parameters[MONUMENT_REWARD_INFO_PARAM_KEY] as RewardInfo;

			if (rewardInfo is MonumentRewardInfo)
			{
				m_Rewards.Add(rewardInfo);
				// A monument reward also sets the payoff character and marks its achievement
				// complete before AchievementManager is notified.
				m_MainMenu.CharacterPayOffId = rewardInfo.Character;
				rewardInfo.Achievement.IsCompleted = true;
				AchievementManager.Instance.OnRewardInfoUpdated();
			}
		}

		// The menu is initialized before the context because the context receives it along with
		// the collected rewards.
		if (m_MainMenu != null)
		{
			m_MainMenu.Initialize();
		}

		if (m_MainMenuContext != null)
		{
			m_MainMenuContext.Initialize(m_MainMenu, m_Rewards);
		}

		if (m_CreativityLabButton != null)
		{
			m_CreativityLabButton.Initialize();
		}
	}

	/// <summary>
	/// Change anything having to do with handling a "wake" event for this view - after orientation, after focus gain, whatever.
	/// </summary>
	protected override void OnViewOpened()
	{
		base.OnViewOpened();

		m_MainMenuContext.StartState();

		if (FlowManager.Instance.LastActiveViewKey == "NATIVE_MOVIE_PLAYER")
		{
			CircleTransitionManager.Parameters ctParams = new CircleTransitionManager.Parameters();
			// After the movie, the transition is forced to FADED_IN and revealed in the launch
			// colour. From SETTINGS no animation runs and the end handler is called directly;
			// otherwise the reveal grows from the last clicked point.
			SingletonComponent<CircleTransitionManager>.Instance.State = CircleTransitionManager.eTransitionState.FADED_IN;
			ctParams.Color = m_LaunchCircleTransitionColour;
			SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(ctParams, OnCircleTransitionEnd);
		}
		else if (FlowManager.Instance.LastActiveViewKey == "SETTINGS")
		{
			OnCircleTransitionEnd();
		}
		else
		{
			CircleTransitionManager.Parameters ctParams = new CircleTransitionManager.Parameters();
			ctParams.Origin = m_MainMenu.GetLastClickLocationPosition();
			SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(ctParams, OnCircleTransitionEnd);
		}

		// When a purchase removes ads, the button is shown and wired only for users with no
		// purchases, and the STORE settings section is disabled.
		if (ConfigurationManager.Instance.GetBoolValue("PurchaseRemovesAds", false))
		{
			if (!InAppStoreController.Instance.HasUserPurchasedProducts())
			{
				m_RemoveAdsButton.ButtonFiredResponse += OnRemoveAdsButtonFired;
				m_RemoveAdsButton.gameObject.SetActive(true);
			}
			else
			{
				m_RemoveAdsButton.gameObject.SetActive(false);
			}
			TelraTia.Settings.Configurations.SettingsConfiguration.CustomDisabledSectionIds.Add("STORE");
		}
		else
		{
			m_RemoveAdsButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called on focus gain
	/// </summary>
	protected override void OnFocusGain()
	{
		base.OnFocusGain();
		// With no current context state, the voice-over timer is restarted.
		if (m_MainMenuContext.CurrentState == null)
		{
			m_MainMenu.StartVOTimer();
		}

		if (FlowManager.Instance.LastActiveViewKey == "DIALOGUE_CUTSCENE" && m_MainMenuContext.IsInPayoff)
		{
			m_MainMenuContext.ResumePayoff();
		}
		// The reward sequence plays only after the store popup, and only when the view's stored
		// UNLOCKED_PACK_NAMES entry is a non-empty string list.
		if (FlowManager.Instance.LastActiveViewKey == "STORE_POPUP" && m_Parameters.ContainsKey("UNLOCKED_PACK_NAMES") && m_Parameters["UNLOCKED_PACK_NAMES"] is List<string> && (m_Parameters["UNLOCKED_PACK_NAMES"] as List<string>).Count > 0)
		{
			m_CreativityLabButton.NewRewardSequence(null);
		}

		// Once any purchase exists, the remove-ads button is hidden and its handler removed.
		if (ConfigurationManager.Instance.GetBoolValue("PurchaseRemovesAds", false) && InAppStoreController.Instance.HasUserPurchasedProducts())
		{
			m_RemoveAdsButton.ButtonFiredResponse -= OnRemoveAdsButtonFired;
			m_RemoveAdsButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called on focus loss
	/// </summary>
	protected override void OnFocusLost()
	{
		base.OnFocusLost();
		
			SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.Stop();
		
		m_MainMenu.StopVOTimer();
	}

	public override void CloseView(Dictionary<string, object> parameters)
	{
		// Any ACTION other than GO_TO_SETTINGS closes behind a circle hide from the last click
		// point; going to settings, or having no ACTION, closes at once.
		if (parameters != null && parameters.ContainsKey("ACTION") && parameters["ACTION"].ToString() != "GO_TO_SETTINGS")
		{
			m_CreativityLabButton.HideToasty();
			CircleTransitionManager.Parameters ctParams = new CircleTransitionManager.Parameters();
			ctParams.Origin = m_MainMenu.GetLastClickLocationPosition();
			SingletonComponent<CircleTransitionManager>.Instance.HideScreen(ctParams, delegate()
			{
				base.CloseView(parameters);
			});
		}
		else
		{
			base.CloseView(parameters);
		}
	}

	/// <summary>
	/// View unloading stuff goes here.
	/// </summary>
	protected override void OnViewClosed()
	{
		if (ConfigurationManager.Instance.GetBoolValue("PurchaseRemovesAds", false))
		{
			m_RemoveAdsButton.ButtonFiredResponse -= OnRemoveAdsButtonFired;
		}

		LevelIcon.ClearSharedMaterials();
		AudioManager.Instance.StopLoopingSFX(m_MainMenuContext.m_MainMenuSFXTag, false);
		base.OnViewClosed();
	}

	#endregion

	#region Public functions

	public void Refresh()
	{
		m_MainMenu.UpdateLocks();
	}

	#endregion

	#region Private functions

	private void OnCircleTransitionEnd()
	{
		// The start colour goes back to black so only the launch path uses the custom colour, and
		// the context is told the reveal has ended.
		SingletonComponent<CircleTransitionManager>.Instance.SetStartColor(Color.black);
		m_MainMenuContext.TransistionFinished = true;
	}

	private void OnRemoveAdsButtonFired()
	{
		InAppStore.Instance.Buy("RemoveAds");
	}

	#endregion
}
