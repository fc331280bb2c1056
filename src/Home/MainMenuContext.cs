/*
 * Sets up the main menu from the rewards just earned and drives its menu states. Initialize sorts
 * the rewards into supply drops and monument reveals. It then tells the MainMenuManager which
 * progression props, chest bubbles and characters to show, counting one monument fewer while a
 * monument is being revealed. DisplayUI fades and toggles the listed UI, and PlayCorrectAmbSFX
 * picks the looping ambience from progress. StartState enters the first state, and ResumePayoff
 * forwards a resume to the current state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using TelraTia.Extensions;


public class MainMenuContext : Context 
{
    public const float UI_FADE_TIME = 0.3f;
    public const float CAMERA_ZOOM = 415.0f;
    public const string MOVIE_PLAYER_LAUNCHER_KEY = "NATIVE_MOVIE_PLAYER";
    const string CONFIG_KEY_FOR_LEVEL = "WorldMapAreasRevealLevel";
    const string PAYOFF_ACTION = "GO_TO_MAIN_MENU_PAYOFF";
    const string RAINING_TAG = "Rain";
    const string CLOUDY_TAG = "Cloudy";
	const string SUNNY_TAG = "Sunny";
    
	/// <summary>
	/// Static, so it outlives this instance. Initialize resets it and sets it only when the last
	/// flow action was the payoff action.
	/// </summary>
	public static bool m_HasPayOff;

    [SerializeField, TypeSafeEnum(typeof(eCharacterId)), Header("Default Character")]
    protected string m_DefaultCharacterToShow;


    protected MainMenuManager m_MainMenu;

    protected int m_LevelToRevealAreasAt;

    protected bool m_TransistionFinished;

    [SerializeField]
    protected StarCounter m_StarCounter;
	[SerializeField]
	protected int m_CloudMonumentNumber;

	public string m_MainMenuSFXTag = string.Empty;

    protected List<SupplyDropRewardInfo> m_CurrentSupplyDrop = new List<SupplyDropRewardInfo>();

    protected List<MonumentRewardInfo> m_CurrentMonumentReveal = new List<MonumentRewardInfo>();

    [SerializeField, Header("UI Elements To Hide")]
	protected List<GameObject> m_UIElements = new List<GameObject> ();

    [Header("SFX")]
    [SerializeField]
    protected int m_RainLevelStop = 1;

    public MainMenuManager MainMenu { get { return m_MainMenu; } }

    public bool TransistionFinished { get { return m_TransistionFinished; } set { m_TransistionFinished = value; } }

    /// <summary>
    /// True whenever any state is active, not only a payoff state.
    /// </summary>
    public bool IsInPayoff { get { return m_CurrentState != null; } }

	public List<SupplyDropRewardInfo> CurrentSupplyDrop { get { return m_CurrentSupplyDrop; } }
	public List<MonumentRewardInfo> CurrentMonumentReveal { get { return m_CurrentMonumentReveal; } }

    public int LevelToRevealAreasAt { get { return m_LevelToRevealAreasAt; } }

    public eCharacterId DefaultCharacterToShow { get { return (eCharacterId)m_DefaultCharacterToShow; } }

    public void Initialize(MainMenuManager mainMenu, List<RewardInfo> rewards)
    {
		m_HasPayOff = false;
        m_MainMenu = mainMenu;

        // 3 is passed as the default for this key.
        m_LevelToRevealAreasAt = ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_FOR_LEVEL, 3);

        if(FlowManager.Instance.LastUsedActionKey == PAYOFF_ACTION)
        {
			m_HasPayOff = true;
        }

		// Rewards of any other type are ignored, and each list keeps the input order.
		for (int i = 0; i < rewards.Count; i++) {
			if (rewards [i] is SupplyDropRewardInfo) {
				m_CurrentSupplyDrop.Add (rewards [i] as SupplyDropRewardInfo);
			} else if (rewards [i] is MonumentRewardInfo) {
				m_CurrentMonumentReveal.Add(rewards [i] as MonumentRewardInfo);
			}				
		}

		m_MainMenu.UpdateProgressionButtons (true);
		MainMenu.ShowCharacters (true);
		DisplayUI (false, true);

		// if we are not revealing a new one
		if (m_CurrentMonumentReveal.Count < 1) 
		{
			m_MainMenu.UpdateProgressionProps (false,false,null, null);
			m_MainMenu.UpdateOverallProgression (AchievementManager.Instance.GetNumberOfMonumentsUnlocked (), false);
			PlayCorrectAmbSFX (AchievementManager.Instance.GetNumberOfMonumentsUnlocked (), false);
		}
		// if we do reveal, that means on MenuManager we don't play transistion and don't set char active.
		else 
		{
			// Only the group matching CharacterPayOffId gets the first monument reveal, and every
			// other group is updated without one, so only entry 0 of m_CurrentMonumentReveal is
			// used.
			foreach (var group in m_MainMenu.ProgressionProps) 
			{
				if (group.Key == m_MainMenu.CharacterPayOffId) {
					m_MainMenu.UpdateProgressionProps (false, group.Key, true, null, m_CurrentMonumentReveal [0]);
				} else {
					m_MainMenu.UpdateProgressionProps (false, group.Key, false, null, null);
				}
			}
				
			// One is subtracted so progression and ambience show the state before this reveal,
			// e.g. 4 unlocked shows 3.
			m_MainMenu.UpdateOverallProgression (AchievementManager.Instance.GetNumberOfMonumentsUnlocked () -1, false);
			PlayCorrectAmbSFX (AchievementManager.Instance.GetNumberOfMonumentsUnlocked () -1, false);
		}


		if(m_CurrentSupplyDrop.Count < 1)
		{
			m_MainMenu.ShowAllChestBubbles();
		}
		else 
		{
			m_MainMenu.ShowAlmostAllBubbles(m_CurrentSupplyDrop);
		}
			

		// Until the saved flag says the world map was revealed, only the default character is
		// shown and its button is disabled.
		if (SaveManager.Instance.Load ("WorldMapHasBeenRevealed", false)) {
			m_MainMenu.UpdateProgressionButtons(false);
		} else {
			MainMenu.ShowCharacters (false);
			m_MainMenu.ShowCharacter ((eCharacterId)m_DefaultCharacterToShow);
			m_MainMenu.EnableButton ((eCharacterId)m_DefaultCharacterToShow, false);

		}

		// Coming back from the movie player view snaps the camera zoom to CAMERA_ZOOM.
		if (FlowManager.Instance.LastActiveViewKey == MOVIE_PLAYER_LAUNCHER_KEY) {
			m_MainMenu.SnapCameraZoom (CAMERA_ZOOM);
		}


	}

    public void ResumePayoff()
    {
        if (m_CurrentState != null && m_CurrentState is MainMenuState)
        {
            ((MainMenuState)m_CurrentState).ResumeState();
        }
    }

    public void StartState()
    {
        SetCurrentState((string)eMainMenuStateId.FTUX_STATE);
    }


	public void DisplayUI(bool enableColliders, bool immediate = false)
	{
		List<Renderer> renderers = new List<Renderer> ();
		// immediate makes the fade zero-length, and enableColliders also sets the target alpha: 1
		// to show, 0 to hide.
		float time = immediate ? 0 : UI_FADE_TIME;
		float alpha = enableColliders ? 1 : 0;
		foreach (var ui in m_UIElements) 
		{
			// The true argument includes inactive children, so colliders and renderers on hidden
			// objects are switched too.
			var boxColliders = new List<BoxCollider>(ui.GetComponentsInChildren<BoxCollider>(true));
			foreach(var col in boxColliders)
			{
				col.enabled = enableColliders;
			}
			renderers.AddRange(ui.GetComponentsInChildren<Renderer> (true));	
		}

		// All gathered renderers fade together in one coroutine.
		this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(renderers, alpha, time, 0, false));
		if (m_StarCounter != null)
		{
			m_StarCounter.Fade (alpha, time, enableColliders, 0);
		}
	}

    public void PlayCorrectAmbSFX(int monumentNum, bool revealingNext)
    {
        int numLevelsCompleted = AchievementManager.Instance.GetNumLevelsCompleted();
        // While revealing, ambience changes only when monumentNum equals m_CloudMonumentNumber,
        // and the loop under the current tag is stopped before sunny starts.
        if (revealingNext)
        {
            if (monumentNum == m_CloudMonumentNumber )
            {
                // revealing next monument, show sunny if Nimbus is unlocking
                AudioManager.Instance.StopLoopingSFX(m_MainMenuSFXTag, false);
                m_MainMenuSFXTag = SUNNY_TAG;
                AudioManager.Instance.PlayLoopingSFX(m_MainMenuSFXTag, "SSCICI_MM_SunnyAMB_START", "SSCICI_MM_SunnyAMB_LOOP", "SSCICI_MM_SunnyAMB_END");
            }
        }
        else
        {
            // Otherwise the choice follows progress: sunny from the cloud monument on, cloudy once
            // m_RainLevelStop levels are done, rain before that. For example, with m_RainLevelStop
            // at 1 and no levels done, rain plays.
            if (monumentNum >= m_CloudMonumentNumber)
            {
                m_MainMenuSFXTag = SUNNY_TAG;
                AudioManager.Instance.PlayLoopingSFX(m_MainMenuSFXTag, "SSCICI_MM_SunnyAMB_START", "SSCICI_MM_SunnyAMB_LOOP", "SSCICI_MM_SunnyAMB_END");
            }
            else if (numLevelsCompleted >= m_RainLevelStop)
            {
                m_MainMenuSFXTag = CLOUDY_TAG;
                AudioManager.Instance.PlayLoopingSFX(m_MainMenuSFXTag, "SSCICI_MM_CloudyAMB_START", "SSCICI_MM_CloudyAMB_LOOP", "SSCICI_MM_CloudyAMB_END");
            }
            else if (numLevelsCompleted < m_RainLevelStop)
            {
                m_MainMenuSFXTag = RAINING_TAG;
                AudioManager.Instance.PlayLoopingSFX(m_MainMenuSFXTag, "SSCICI_MM_RainyAMB_START", "SSCICI_MM_RainyAMB_LOOP", "SSCICI_MM_RainyAMB_END");
            }
        }
    }

    public static bool m_ContextDone = false;
}
