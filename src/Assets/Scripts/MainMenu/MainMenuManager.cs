using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main menu manager.
/// </summary>
public class MainMenuManager : Observer
{
	/// <summary>
	/// Save key for the area the player last chose. It is written in LaunchLevel and read back in
	/// Initialize, so the map reopens on that area.
	/// </summary>
	public const string CONFIRMATION_BUTTON_LOCATION_KEY = "LAST_CLICKED_LOCATION";
	
	#region Private Members
	/// <summary>
	/// Prefix of the flow action fired when an area is launched. The area id string is appended,
	/// giving "GO_TO_SUB_MAP_" followed by the id.
	/// </summary>
	private const string PLAY_BUTTON_ACTION = "GO_TO_SUB_MAP_";

	public const string AREA_HAS_BEEN_REVEALED_KEY = "WorldMapHasBeenRevealed";
	public const string ALL_AREAS_COMPLETED_KEY = "AllAreasCompletePayOff";
	public const string ALL_STARS_COLLECTED = "AllStarsCollected";

	private const float CAMERA_ZOOM = 384;
	public const string FIRST_TIME_LAUNCHING_APP = "FIRST_TIME_LAUNCHING";

	private const float DEFAULT_REMINDER_TIME = 12;
	
	private const string WORLDMAP_TAP_HINT_RESOURCE_PATH = "Prefabs/Hints/WorldMapTapHint";

	[Header("Scene Object")]
	[SerializeField]
	protected GameObject m_Scene;

	[Header("Confirmation Button")]
	[SerializeField]
	protected ConfirmationButton m_ConfirmationButton;

	[Header("Star Counter")]
	[SerializeField]
	protected StarCounter m_StarCounter;

	[Header("Progression")]
	[SerializeField]
	protected List<WorldMapEvolutionPropGroup.AreaGroup> m_AreaPropGroups;
	[SerializeField]
	protected GameObject m_WorldMapEvolution;
	protected List<WorldMapEvolutionPropGroup> m_WorldMapEvolutionGroups;

	[Header("Store")]
	[SerializeField]
	StoreLauncher m_StoreLauncher = null;

	[SerializeField]
	[Header("Touch Blocker")]
	protected TouchBlocker m_TouchBlocker;

	[Header("Area Desaturation")]
	[SerializeField]
	protected CharacterTerrainDesaturation m_CharacterTerrainDesaturation;

	[Header("Rain")]
	[SerializeField]
	protected ParallaxScrollController m_RainScroller;
	[SerializeField]
	protected	int				  m_RainLevelStop = 1;

	protected eCharacterId				m_CharacterSubMapSceneToLoad;
	
	protected List<MainMenuNode> m_MainMenuNode;
	protected Camera m_MainCamera;
	protected eCharacterId m_CharacterPayOffId = eCharacterId.STRAWBERRY;

	protected bool m_SkipMarketing;

	private Action m_CharacterRevealCallBack;
	private int m_NumCharactersRevealed = 0;
	
	protected SubMapTapHint m_TapHint;

	#endregion

	#region Properties

	/// <summary>
	/// While true and the area-revealed flag is unset, the inactivity timer plays the
	/// area-selection prompt instead of the general inactivity event.
	/// </summary>
	public bool m_WaitForAreaSelection = true;

	/// <summary>
	/// Fires OnTimerDone after DEFAULT_REMINDER_TIME of inactivity. It advances only through Update
	/// below.
	/// </summary>
	Timer m_VOTimer = new Timer(DEFAULT_REMINDER_TIME);

	public TouchBlocker TouchBlocker
	{
		get { return m_TouchBlocker; }
	}

	public eCharacterId CharacterPayOffId
	{
		get { return m_CharacterPayOffId; }
		set { m_CharacterPayOffId = value; }
	}


	protected float m_InitialCameraSize = CAMERA_ZOOM;
	public float InitialCameraZoom
	{
		get { return CAMERA_ZOOM; }
	}
	protected Vector3 m_InitialcameraPosition = new Vector3(0, 0, -500);
	public Vector3 InitialCameraPosition
	{
		get { return CAMERA_POSITION; }
	}


	public StarCounter StarCounter
	{
		get {return m_StarCounter;}
	}

	protected Dictionary<eCharacterId, ProgressionPropGroup[]> m_ProgressionProps = new Dictionary<eCharacterId, ProgressionPropGroup[]>();
	public Dictionary<eCharacterId, ProgressionPropGroup[]> ProgressionProps
	{
		get { return m_ProgressionProps; }
	}

	public List<WorldMapEvolutionPropGroup> WorldMapEvolutionGroups
	{
		get { return m_WorldMapEvolutionGroups; }
	}

	public bool SkipMarketing
	{
		get { return m_SkipMarketing; }
		set { m_SkipMarketing = value; }
	}

	private WorldMapMarketing m_Marketing;

	#endregion

	private eCharacterId DEFAULT_LOCATION = eCharacterId.STRAWBERRY;
	private Vector3 CAMERA_POSITION = new Vector3(0, 0, -500);
	
	// Use this for initialization
	protected void Awake()
	{
		if (m_MainCamera == null)
		{
			m_MainCamera = CameraManager.Instance.MainCamera;
		}

		m_VOTimer.m_OnDone += OnTimerDone;
		// The timer is registered with the pause manager, so pausing the game also holds the
		// reminder.
		m_VOTimer.IsHandlingPauseManager = true;
		SubMapTapHint prefabHint = Resources.Load<SubMapTapHint>(WORLDMAP_TAP_HINT_RESOURCE_PATH);
		if (prefabHint != null)
		{
			m_TapHint = Instantiate(prefabHint);
			// Parented to this object so the hint is destroyed with the menu.
			m_TapHint.transform.parent = transform;
		}

		if (m_StarCounter != null)
		{
			m_StarCounter.Scene = m_Scene;
		}
	}

	protected void Update()
	{
		m_VOTimer.Update();
	}

	/// <summary>
	/// Expects Initialize to have run, since the node list and the marketing object are created
	/// there and are used here without checks.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		//remove event listener
		m_VOTimer.m_OnDone -= OnTimerDone;

		if (m_ConfirmationButton != null)
		{
			m_ConfirmationButton.UnregisterObserver(this);
		}

		for (int i = 0; i < m_MainMenuNode.Count; ++i)
		{
			m_MainMenuNode[i].UnregisterObserver(this);
		}

		m_Marketing.Destroy();
		m_Marketing = null;
	}
	
	/// <summary>
	/// On notify.
	/// </summary>
	public override void OnNotify(ISubject aSubject, System.Object aArgs)
	{
		if (aSubject is MainMenuNode)
		{
			string characterLocationArgs = (string)aArgs;
			// Recorded before the purchase check, so the store path also keeps the chosen area.
			m_CharacterSubMapSceneToLoad = (eCharacterId)characterLocationArgs;

			// Launch the level if the character has been purchased, otherwise show the store
			if (GenericFunctions.HasPurchasedStarter((eCharacterId)characterLocationArgs))
			{
				LaunchLevel();
			}
			else
			{
				ShowStore((eCharacterId)characterLocationArgs);
			}
		}

	}
	
	/// <summary>
	/// Reset Save file for testing purposes
	/// </summary>
	public static void ResetGame()
	{
		SaveManager.Instance.Remove(CONFIRMATION_BUTTON_LOCATION_KEY);
		SaveManager.Instance.Remove(AREA_HAS_BEEN_REVEALED_KEY);
		SaveManager.Instance.Remove(ALL_AREAS_COMPLETED_KEY);
		SaveManager.Instance.Remove(ALL_STARS_COLLECTED);
		SaveManager.Instance.Remove(FIRST_TIME_LAUNCHING_APP);
	}

	public void StopVOTimer()
	{
		if (m_VOTimer.IsStarted)
		{
			m_VOTimer.Stop();
		}
	}

	public void StartVOTimer()
	{
		m_VOTimer.Start();
	}

	/// <summary>
	/// Opens Main Menu
	/// </summary>
	public void Initialize()
	{
		if (m_Marketing == null)
		{
			m_Marketing = new WorldMapMarketing();
		}

		// Always reset when opening the main menu.
		m_SkipMarketing = false;

		m_MainMenuNode = new List<MainMenuNode>(gameObject.GetComponentsInChildren<MainMenuNode>());

		if (m_MainMenuNode.Count == 0)
		{
			Debug.LogError("No mainMenu buttons found.");
		}

		//player selected sub-map
		m_CharacterSubMapSceneToLoad = (eCharacterId)SaveManager.Instance.Load(CONFIRMATION_BUTTON_LOCATION_KEY,
			(string)DEFAULT_LOCATION);

		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			MainMenuNode node = (MainMenuNode)m_MainMenuNode[i];

			// Register the observer
			node.RegisterObserver(this);
			node.MainMenuLevelIcon.HideStarCount();

		}

		if (m_CharacterTerrainDesaturation != null)
		{
			m_CharacterTerrainDesaturation.SetArea();
		}

		for (int i = 0; i < m_AreaPropGroups.Count; i++)
		{
			// Inactive children are included (true), so hidden prop groups can be revealed later.
			m_ProgressionProps.Add((eCharacterId)m_AreaPropGroups[i].m_CharacterId, m_AreaPropGroups[i].m_GroupAnchor.GetComponentsInChildren<ProgressionPropGroup>(true));
		}

		if (m_WorldMapEvolution != null)
		{
			m_WorldMapEvolutionGroups = new List<WorldMapEvolutionPropGroup>(GetComponentsInChildren<WorldMapEvolutionPropGroup>());
		}

		if (m_RainScroller != null)
		{
			//rain plays until enough levels have been completed
			if (AchievementManager.Instance.GetNumLevelsCompleted() < m_RainLevelStop)
			{
				m_RainScroller.gameObject.SetActive(true);
				m_RainScroller.Play();
			}
			else
			{
				m_RainScroller.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Updates the progression for main menu, Controlled by Flow.
	/// </summary>
	/// <param name="oneLevelLess">Passed on to the progression props update.</param>
	public void UpdateProgression(bool oneLevelLess)
	{
		// First disable all buttons
		UpdateProgressionButtons(false);

		// Now, quickly hide/show the progression props
		UpdateProgressionProps(false, oneLevelLess);
	}
	
	/// <summary>
	/// Updates the progression for main menu, Controlled by Flow.
	/// </summary>
	/// <param name="disable">If set to <c>true</c> the buttons are disabled.</param>
	public void UpdateProgressionButtons(bool disable)
	{
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			MainMenuNode node = (MainMenuNode)m_MainMenuNode[i];
			node.UpdateProgression(disable);
		}
	}

	/// <summary>
	/// Only the first node matching the id is enabled. A missing id does nothing.
	/// </summary>
	public void EnableButton(eCharacterId characterid, bool playTapHint = false)
	{
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			MainMenuNode node = (MainMenuNode)m_MainMenuNode[i];
			if (node.CharacterID == characterid)
			{
				node.UpdateProgression(false);

				if (playTapHint && m_TapHint != null)
				{
					m_TapHint.SetButton(node.MainMenuLevelIcon.Button);
					m_TapHint.StartHintWithDelay(node.MainMenuLevelIcon.transform.position);
				}
				return;
			}
		}
	}

	/// <summary>
	/// Enables/Disables Monument Props for each character.
	/// rewardInfo is not null if this if for Monument(s)
	/// </summary>
	/// <param name="reveal">Reveal or hide the props</param>
  	public void UpdateProgressionProps(bool reveal, eCharacterId characterId, bool revealLater = false,
		Action onDone = null, MonumentRewardInfo monumentRewardIfo = null)
	{
		ProgressionPropGroup[] propGroupsForCharacter = m_ProgressionProps[characterId];
		for (int i = 0; i < propGroupsForCharacter.Length; i++)
		{
			//this never does anything if the prop group is not a monument
			propGroupsForCharacter[i].SetCorrectLevelForMonument(characterId);

			if (revealLater && monumentRewardIfo != null)
			{
				propGroupsForCharacter[i].HideProps();
			}
			else if (AchievementManager.Instance.IsLevelComplete(characterId, propGroupsForCharacter[i].LevelIndex))
			{
				if (monumentRewardIfo != null)
				{
					// Triggers count from 1 and level indices from 0. Trigger 3 therefore matches
					// LevelIndex 2.
					if (monumentRewardIfo.Character == characterId && propGroupsForCharacter[i].LevelIndex == monumentRewardIfo.Trigger.TriggerNumber - 1)
					{
						propGroupsForCharacter[i].RevealProps(null, !reveal, onDone);
					}
					else
					{
						// Force props to reveal if this isn't the trigger that we are currently animating.
						propGroupsForCharacter[i].RevealProps(null, true, onDone);
					}
				}
				else
				{
					propGroupsForCharacter[i].RevealProps(null, !reveal, onDone);
				}
			}
			else
			{
				propGroupsForCharacter[i].HideProps();
			}
		}
	}

	/// <summary>
	/// Enables/Disables Progression Props (Used to show completed areas).
	/// </summary>
	/// <param name="reveal">If showing this in the midst of revealing props, we might need to show everything but the final props.</param>
	public void UpdateProgressionProps(bool reveal, bool oneLevelLess = false,
		Action onDone = null, MonumentRewardInfo monumentRewardInfo = null)
	{
		foreach (var value in m_ProgressionProps)
		{
			UpdateProgressionProps(reveal, value.Key, oneLevelLess, onDone, monumentRewardInfo);
		}
	}

	/// <summary>
	/// Returns false and logs an error when no group has the level. characterId must be a key of
	/// m_ProgressionProps.
	/// </summary>
	public bool CheckForProgressionGroup(eCharacterId characterId, int levelIndex)
	{
		for (int i = 0; i < m_ProgressionProps[characterId].Length; i++)
		{
			if (m_ProgressionProps[characterId][i].LevelIndex == levelIndex)
			{
				return true;
			}
		}

		Debug.LogError("No Progression Group Found");
		return false;
	}

	/// <summary>
	/// Enables/Disables Monument Overall Evolution.
	/// </summary>
	/// <param name="reveal">Reveal or hide the monuments</param>
	public void UpdateOverallProgression(int monumentNumber, bool reveal, Action onDone = null)
	{
		for (int i = 0; i < m_WorldMapEvolutionGroups.Count; i++)
		{
			m_WorldMapEvolutionGroups[i].Show(monumentNumber, reveal, onDone);
		}
	}

	/// <summary>
	/// Show or hide characters.
	/// </summary>
	/// <param name="show"></param>
	public void ShowCharacters(bool show)
	{
		// Force the correct visibility
		for (int i = 0; i < m_MainMenuNode.Count; ++i)
		{
			m_MainMenuNode[i].ShowCharacter(show);
		}
	}

	/// <summary>
	/// Show the little star counters (if unlocked).
	/// </summary>
	public void ShowStarCount()
	{
		for (int i = 0; i < m_MainMenuNode.Count; ++i)
		{
			m_MainMenuNode[i].ShowStarCount();
		}
	}

	/// <summary>
	/// Updates the lock visibility.
	/// </summary>
	public void UpdateLocks()
	{
		for (int i = 0; i < m_MainMenuNode.Count; ++i)
		{
			m_MainMenuNode[i].UpdateLock(false, false);
		}
	}

	/// <summary>
	/// Reveal All characters, but only show the specified one, called from Flow.
	/// </summary>
	/// <param name="characterID"></param>
	public void RevealAllOtherCharacters(eCharacterId characterID, float delay = 0f,Action onDone = null)
	{
		m_CharacterRevealCallBack = onDone;
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			if (m_MainMenuNode[i].CharacterID == characterID)
			{
				m_MainMenuNode[i].ShowCharacter(true);
				EnableButton(characterID);
				OnCharacterRevealFinished();
			}
			else
			{
				// Staggered by node position: with delay 0.5, node 3 starts at 1.5s.
				m_MainMenuNode[i].Reveal(delay * i, OnCharacterRevealFinished);
			}
		}
	}

	public void FadeInCharactersAfterMonument(float duration)
	{
		List<Renderer> fadeRenderers = new List<Renderer>();
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			fadeRenderers.AddRange(m_MainMenuNode[i].GetCharacterRenderer());
		}
		StartCoroutine(GenericFunctions.FadeInRenderer(fadeRenderers, duration));
	}
	
	/// <summary>
	/// Shows Only a character for the initial building payoff
	/// </summary>
	/// <param name="characterId">Character due for delivery</param>
	public void ShowCharacter(eCharacterId characterId, float delay = 0)
	{
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			if (m_MainMenuNode[i].CharacterID == characterId)
			{
				// No callback is passed here, so this reveal never advances the counter used by
				// RevealAllOtherCharacters.
				m_MainMenuNode[i].Reveal(delay);
			}
			else
			{
				m_MainMenuNode[i].ShowCharacter(false);
			}
		}
	}

	/// <summary>
	/// Snaps the camera to position.
	/// </summary>
	/// <param name="position">Position.</param>
	public void SnapCameraToPosition(Vector3 position)
	{
		// z is kept so the camera stays at its depth in front of the scene.
		m_MainCamera.transform.position = new Vector3(position.x, position.y,
			m_MainCamera.transform.position.z);
	}

	/// <summary>
	/// Snaps the camera zoom.
	/// </summary>
	/// <param name="orthogonalSize">Orthogonal size.</param>
	public void SnapCameraZoom(float orthogonalSize)
	{
		m_MainCamera.orthographicSize = orthogonalSize;
	}

	/// <summary>
	/// Zooms the camera.
	/// </summary>
	/// <param name="size">Size.</param>
	/// <param name="position">Position.</param>
	/// <param name="time">Time.</param>
	public void ZoomCamera(float size, Vector3 position, float time, Action onDone = null)
	{
		StartCoroutine(ZoomCameraCoroutine(size, position, time, onDone));
	}

	/// <summary>
	/// Gets the last click location position.
	/// </summary>
	/// <returns>The last click location position.</returns>
	public Vector3 GetLastClickLocationPosition()
	{
		//remove any ads in order to give them the play field experience
		AndroidModel.AdShowFailed();

		// Returns Vector3.zero when no node matches the stored area.
		MainMenuNode mainMenuNode = m_MainMenuNode.Find((MainMenuNode n) => n.CharacterID == m_CharacterSubMapSceneToLoad);

		if (mainMenuNode != null)
		{
			return mainMenuNode.transform.position;
		}

		return Vector3.zero;
	}
	
	/// <summary>
	/// Shows the heart chest bubbles for the characters that are currently in the writeroom, as well as the other characters that
	/// have delivered and have the chest activated.
	/// </summary>
	public void ShowAllChestBubbles()
	{
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			List<ChestRewardInfo> characterChestRewardInfo = AchievementManager.Instance.GetChestRewardsForCharacter(m_MainMenuNode[i].CharacterID);
			for (int j = 0; j < characterChestRewardInfo.Count; j++)
			{
				// If a chest reward is the not character on the stage and delivered by that character, then show the bubble
				if (characterChestRewardInfo[j].Character != m_MainMenuNode[i].CharacterID && characterChestRewardInfo[j].HasBeenDelivered && characterChestRewardInfo[j].Achievement.IsCompleted)
				{
					// A node can receive Show more than once when several of its chests qualify.
					m_MainMenuNode[i].ChestBubble.Show(m_MainMenuNode[i].CharacterID);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows bubbles for delivered but unfinished chests, skipping those in chestInfo, which the
	/// coming supply drop shows itself.
	/// </summary>
	public void ShowAlmostAllBubbles(List<SupplyDropRewardInfo> chestInfo)
	{
		// First get all character that are valid to show chest bubbles for
		List<eCharacterId> validCharacters = new List<eCharacterId>();
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			List<ChestRewardInfo> characterChestRewardInfo = AchievementManager.Instance.GetChestRewardsForCharacter(m_MainMenuNode[i].CharacterID);
			for (int j = 0; j < characterChestRewardInfo.Count; j++)
			{
				// If Chest isn't delivered or currently delivering, then we don't want to show it
				if (characterChestRewardInfo[j].HasBeenDelivered && !characterChestRewardInfo[j].Achievement.IsCompleted)
				{
					// Check to see if we'll be showing this next supply drop chest
					bool foundChestInfo = false;
					for (int k = 0; k < chestInfo.Count; k++)
					{
						if (characterChestRewardInfo[j] == chestInfo[k])
						{
							foundChestInfo = true;
							break;
						}
					}
					
					// If the character is already up to show, then we won't want to register a bubble for them
					if (foundChestInfo)
					{
						continue;
					}
					
					// If a chest reward is the not character on the stage and delivered by that character, then show the bubble
					if (characterChestRewardInfo[j].Character != m_MainMenuNode[i].CharacterID)
					{
						validCharacters.Add(characterChestRewardInfo[j].Character);
					}
				}
			}
		}
		
		// Once we have a list of all valid characters for bubbles, these characters still on the map and a chest need to be left for the final one
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			// If the list contains this character, remove it and show all remaining left on the stage.  This will prevent any donlying bubbles from showing
			if (validCharacters.Remove(m_MainMenuNode[i].CharacterID))
			{
				m_MainMenuNode[i].ChestBubble.Show(m_MainMenuNode[i].CharacterID);
			}
		}
	}

	/// <summary>
	/// Get the node having the specified Character Id.
	/// </summary>
	public MainMenuNode GetNode(eCharacterId characterId)
	{
		for (int i = 0; i < m_MainMenuNode.Count; ++i)
		{
			if (m_MainMenuNode[i].CharacterID == characterId)
			{
				return m_MainMenuNode[i];
			}
		}
		// null when no node has the id.
		return null;
	}

	/// <summary>
	/// Event for when the flow is complete.
	/// </summary>
	public void OnContextComplete()
	{
		// Start up the VO Timer
		StartVOTimer();

		// Pop the touch blocker
		m_TouchBlocker.gameObject.SetActive(false);

		// Possibly show marketing.
		if (!m_SkipMarketing)
		{
			m_Marketing.ShowMarketing();
		}

		// More Apps shows even when marketing is skipped. The skip flag applies to a single
		// completion only.
		m_Marketing.ShowMoreApps();
		m_SkipMarketing = false;
		
		TryStoreRefresh();
	}
	
	#region Private methods

	private void LaunchLevel()
	{
		// Hide MoreApps
		m_Marketing.HideMoreApps();

		// Saved before the flow action so the area is already stored when the scene change begins.
		SaveManager.Instance.Save(CONFIRMATION_BUTTON_LOCATION_KEY, (string)m_CharacterSubMapSceneToLoad);
		FlowManager.Instance.TriggerAction(PLAY_BUTTON_ACTION + (string)m_CharacterSubMapSceneToLoad);

		// Stop all VOs
		StopVOs(null);

		//fire off event to progression manager for character intro vo & achievements
		GameEvents.Fire(GameEvent.OnMainMenuLocationTapped, this, m_CharacterSubMapSceneToLoad, new Action<TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource>(StopVOs));

		// Telemetry.
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.ZONE_SELECTED, new string[]{(string)m_CharacterSubMapSceneToLoad});

		AndroidModel.AdShowFailed();
	}

	private void StopVOs(TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource vo)
	{
		TelraTia.Voiceovers.VoiceoverManager.Instance.Stop();
	}

	/// <summary>
	/// Shows the confirmation button at node.
	/// </summary>
	/// <param name="node">Node.</param>
	private void ShowConfirmationButtonAtNode(MainMenuNode node)
	{
		node.MainMenuLevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
		m_ConfirmationButton.Show();
	}

	// Show the Star count for the selected character
	protected void SetNewSelectedNode(MainMenuNode node)
	{
		//Move confirmation button to new location
		m_ConfirmationButton.Hide(false, () =>
		{
			ShowConfirmationButtonAtNode(node);
		});

		//hide others' star count
		for (int i = 0; i < m_MainMenuNode.Count; i++)
		{
			if (m_MainMenuNode[i] != node)
			{
				m_MainMenuNode[i].MainMenuLevelIcon.HideStarCount();
			}
		}
	}

	private IEnumerator ZoomCameraCoroutine(float orthographicSize, Vector3 position, float time, Action onDone)
	{
		// cache initial values so we can tween the camera
		float cameraStartOrthographicSize = m_MainCamera.orthographicSize;
		float initialTime = Time.time;
		float currentTime = initialTime;
		float initialOrtho = m_MainCamera.orthographicSize;
		position.z = m_MainCamera.transform.position.z;
		Vector3 initialPosition = m_MainCamera.transform.position;

		//iterate over the time we desire to Zoom
		while (currentTime < initialTime + time)
		{
			currentTime += Time.deltaTime;
			float ratio = InterpolationAnimation.GetInterpolationRatio(initialTime, initialTime + time, currentTime,
				InterpolationAnimation.EaseInOutType.Quad);

			// do the zoom
			m_MainCamera.orthographicSize = Mathf.Lerp(initialOrtho, orthographicSize, ratio);
			m_MainCamera.transform.position = Vector3.Lerp(initialPosition, position, ratio);

			// wait for the next frame
			yield return null;
		}

		// done Zoom
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Shows all characters callback.
	/// </summary>
	private void OnCharacterRevealFinished()
	{
		m_NumCharactersRevealed++;

		if (m_NumCharactersRevealed >= m_MainMenuNode.Count)
		{
			if (m_CharacterRevealCallBack != null)
			{
				m_CharacterRevealCallBack();
				m_CharacterRevealCallBack = null;
			}

			m_NumCharactersRevealed = 0;
		}
	}

	/// <summary>
	/// On a vo timer timeout.
	/// </summary>
	private void OnTimerDone()
	{
		Action<TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource> voItemCallback = RestartTimer;
		// The reminder repeats only through this callback, which restarts the timer once the
		// voiceover finishes.
		if (!SaveManager.Instance.Load(AREA_HAS_BEEN_REVEALED_KEY, false) && m_WaitForAreaSelection)
		{
			GameEvents.Fire(GameEvent.OnMainMenuAreaSelected, this, voItemCallback);
		}
		else
		{
			GameEvents.Fire(GameEvent.OnMainMenuInactivity, this, voItemCallback, m_WaitForAreaSelection);
		}
	}

	private void RestartTimer(TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource vo)
	{
		m_VOTimer.Restart();
	}

	/// <summary>
	/// Show the store.
	/// </summary>
	private void ShowStore(eCharacterId characterId)
	{
		if (m_StoreLauncher != null)
		{
			m_StoreLauncher.LaunchStore(characterId, false, OnStoreClosed);
		}
	}

	private void OnStoreClosed()
	{
		TryStoreRefresh();
	}

	private void TryStoreRefresh()
	{
		// Every node is marked as refreshed, while only locked nodes with a purchased starter are
		// unlocked. The save is written once, after the loop.
		foreach (var menuNode in m_MainMenuNode)
		{
		    SaveManager.Instance.SetMainMenuPurchaseRefreshSeen(menuNode.CharacterID, true);
			if (menuNode.IsLocked && GenericFunctions.HasPurchasedStarter(menuNode.CharacterID))
			{
				menuNode.UpdateLock(true, false);
			}
		}
		SaveManager.Instance.Save();
	}

	#endregion
}
