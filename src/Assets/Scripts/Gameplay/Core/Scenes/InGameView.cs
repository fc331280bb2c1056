/*
 * Runs the main gameplay level on top of BaseInGameView. On load it plays the character's music,
 * sets up the request progression meter, and starts the customer manager with callbacks for
 * accepted treats and level completion. After the circle transition, a first-time level dialogue
 * may play before the item reveal. StartLevel then starts the customer waves and FTUX panels. The
 * pause button, the back button, app resume and level completion all go through one blur
 * transition: a screenshot, then a blur fade, then a FlowManager action. m_SceneChangeActionKey
 * and m_BlurTime choose the pause or payoff target. Level completion can instead start a special
 * event, whose chance is saved per character and grows after each miss.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.Voiceovers;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Represents the scene for the main gameplay loop.
/// </summary>
public class InGameView : BaseInGameView
{
    #region Constants

    /// <summary>
    /// FlowManager action keys that OnBlurFadeIn triggers, chosen through m_SceneChangeActionKey.
    /// </summary>
    private const string PAYOFF_BUTTON_ACTION = "GO_TO_PAYOFF";
    private const string PAUSE_BUTTON_ACTION = "GO_TO_PAUSE";

    /// <summary>
    /// Save keys that ResetInGameFTUX removes together with the FTUX flags.
    /// </summary>
    public const string DIFFERENT_FLAVOUR_FRUIT_SMOOTHIE_VO = "DIFFERENT_FLAVOUR_FRUIT_SMOOTHIE_VO";
    public const string DIFFERENT_FLAVOUR_SOFT_VO = "DIFFERENT_FLAVOUR_SOFT_VO";

    /// <summary>
    /// Amount of time to blur in the game when transitioning to the payoff screen.
    /// </summary>
    private const float PAYOFF_BLUR_FADE_IN_TIME = 0.5f;
    /// <summary>
    /// Amount of time to blur in the game when transitioning to the pause screen.
    /// </summary>
    private const float PAUSE_BLUR_FADE_IN_TIME = 0.0f;

    // {0}=Character's LevelIndex + 1
    private const string DIALOGUE_ID_FORMAT = "Level{0}";

    /// <summary>
    /// Number of customer slots passed to StartSpecialEvent.
    /// </summary>
    private const int SPECIAL_EVENT_SLOT_COUNT = 1;

    /// <summary>
    /// Configuration keys for the special-event roll in OnLevelCompleted. The defaults are a
    /// starting probability of 0 and 1 cycle.
    /// </summary>
    private const string CONFIG_KEY_SPECIAL_EVENT_STARTING_PROBABILITY = "SpecialEventStartingProbability";
    private const string CONFIG_KEY_SPECIAL_EVENT_CYCLES_UNTIL_FORCED = "SpecialEventCyclesUntilForced";

    /// <summary>
    /// Players can have a different chance of getting a special event per character.
    /// </summary>
    private const string SAVE_KEY_CURRENT_PROBABILITY = "{0}BonusRound_CurrentProbability";

    #endregion // Constants

    #region Inspector Variables

    [SerializeField]
    private Transform m_ProgressionMeterAnchor;

    #endregion // Inspector Variables

    #region Member Variables

    /// <summary>
    /// Found under m_ProgressionMeterAnchor at load time, and may be null. Every use in this class
    /// checks for null first.
    /// </summary>
    private RequestProgressionMeter m_ProgressionMeter;

    #endregion // Member Variables

    #region Unity Inspector Variables

    [SerializeField]
    private GameObject m_Scene;

    [SerializeField][Header("UI")]
    private UIButton m_PauseButton;

    [Header("Heart Trail Target")]
    [SerializeField]
    private Transform m_CustomerHeartTrailTarget;

    // Customers
    [SerializeField]
    private CustomerManager m_CustomerManager;

    [SerializeField]
    private Renderer m_TransitionBlur;

    #endregion // Unity Inspector Variables

    #region Member Variables

    /// <summary>
    /// The screenshot from the last blur transition, sent to the next view as "BlurryBackground".
    /// </summary>
    private Texture2D m_BlurryTexture;

    /// <summary>
    /// These start on the payoff values. OnPauseButtonFire switches them to the pause values, and
    /// StartEndLevelSequence switches them back.
    /// </summary>
    private string m_SceneChangeActionKey = PAYOFF_BUTTON_ACTION;
    private float m_BlurTime = PAYOFF_BLUR_FADE_IN_TIME;

    /// <summary>
    /// Whether the payoff sequence initiated by level completion has started.
    /// This prevents situations where unrelated events could start the
    /// payoff sequence while the effect that completed the level was
    /// still finishing.
    /// </summary>
    private bool m_IsPayoffStarted = false;

    /// <summary>
    /// Reset in StartLevel and set when a special event starts, so the special-event roll in
    /// OnLevelCompleted happens at most once per level start.
    /// </summary>
    private bool m_IsSpecialEventStarted = false;

    /// <summary>
    /// Kept so that OnDestroy can destroy the texture the screenshot component made.
    /// </summary>
    private CameraScreenshot m_CameraScreenshot;

    #endregion // Member Variables

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The pause button and the back button are both wired only when a pause button is
        // assigned, and OnDestroy unwires them under the same check.
        if (m_PauseButton != null)
        {
            m_PauseButton.ButtonFiredResponse += OnPauseButtonFire;
            FlowManager.Instance.OnBackButtonPressed += OnPauseButtonFire;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_CameraScreenshot != null)
        {
            m_CameraScreenshot.DestroyTexture();
        }

        if (m_PauseButton != null)
        {
            m_PauseButton.ButtonFiredResponse -= OnPauseButtonFire;
            FlowManager.Instance.OnBackButtonPressed -= OnPauseButtonFire;
        }
    }

    /// <summary>
    /// Applications the pause.
    /// </summary>
    /// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
    private void OnApplicationPause(bool pauseStatus)
    {
        // Runs when the app returns from the background while the game is not already paused, so
        // the player comes back to the pause screen.
        if (pauseStatus == false && PauseManager.Instance.IsPaused == false)
        {
            OnPauseButtonFire();
        }
    }

    #endregion // Unity Methods

    #region Public Methods

    /// <summary>
    /// Raises the level loaded event.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        //Play the character music
        AudioManager.Instance.PlayCharacterMusic(m_CurrentLevel.CharacterId);

        // Tells HintManager to respect requests for this level.
        SingletonComponent<HintManager>.Instance.IsRespectingRequests = true;

        m_ProgressionMeter = FindAnchoredComponent<RequestProgressionMeter>(m_ProgressionMeterAnchor);

        if(m_ProgressionMeter != null)
        {
            m_ProgressionMeter.Initialize(m_CurrentLevel.LevelData);
        }

        //Serve customers
        Vector3 heartTrailEndPos = Vector3.zero;

        // The heart trail ends at the custom target if one is set, otherwise at the progression
        // meter, otherwise at the world origin.
        if (m_CustomerHeartTrailTarget != null)
        {
            heartTrailEndPos = m_CustomerHeartTrailTarget.position;
        }
        else if (m_ProgressionMeter != null)
        {
            heartTrailEndPos = m_ProgressionMeter.transform.position;
        }

        // A zero-length fade toward 0, and the blur object is hidden, so the level starts without
        // a visible blur.
        StartCoroutine(GenericFunctions.FadeRenderer(m_TransitionBlur, 0f, PAUSE_BLUR_FADE_IN_TIME, 0.0f));
        m_TransitionBlur.gameObject.SetActive(false);

        // OnCustomerTreatAccepted feeds hearts into the meter, and OnLevelCompleted decides
        // between a special event and the payoff.
        m_CustomerManager.Initialize
        (
            m_LayoutProgression,
            m_CurrentLevel.CharacterId,
            m_CurrentLevel.LevelData.CustomerWaves,
            m_CurrentLevel.LevelIndex,
            heartTrailEndPos,
            OnCustomerTreatAccepted,
            OnLevelCompleted
        );

        // The event parameter is the character id and the level id joined by an underscore.
        string telemetryEventParams = string.Format("{0}_{1}", m_CurrentLevel.CharacterId, m_CurrentLevel.LevelData.LevelId);

        Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.LEVEL_STARTED, telemetryEventParams);
    }

    /// <summary>
    /// Raises the focus gained event.
    /// </summary>
    protected override void OnFocusGain()
    {
        base.OnFocusGain();

        // When the level's opening dialogue closes, this runs the item reveal that
        // OnCircleTransitionDone deferred.
        if(FlowManager.Instance.LastActiveViewKey == "DIALOGUE_CUTSCENE")
        {
            RevealNewItems();
        }

        // Clears any pause blur when the view regains focus, and hides the blur object once the
        // fade is done.
        StartCoroutine(GenericFunctions.FadeRenderer(m_TransitionBlur, 0f, PAUSE_BLUR_FADE_IN_TIME, 0.0f, false, () => {
            m_TransitionBlur.gameObject.SetActive(false);
        }));
    }

    protected override void OnViewClosed()
    {
        // The voiceover is stopped, general music is restarted if none is playing, and the blur is
        // disabled, all before the base class destroys HintManager.
        SingletonComponent<VoiceoverManager>.Instance.Stop();
        if (!AudioManager.Instance.IsPlayingMusic)
        {
            AudioManager.Instance.PlayMusic();
        }
        if (m_TransitionBlur != null)
        {
            m_TransitionBlur.enabled = false;
        }
        base.OnViewClosed();
    }

    /// <summary>
    /// Clears out save data for FTUX prompts
    /// </summary>
    public static void ResetInGameFTUX()
    {
        // Removes the in-game FTUX completion flags and the two voiceover keys, so these prompts
        // show again.
        SaveManager.Instance.Remove("TrashFTUXIsCompleted");
        SaveManager.Instance.Remove("CoreFtuxIsCompleted");
        SaveManager.Instance.Remove("ProgressionFtuxCompleted");
        SaveManager.Instance.Remove("SoftIceCreamFtuxIsCompleted");
        SaveManager.Instance.Remove("SnowFtuxIsCompleted");
        SaveManager.Instance.Remove("BananaSplitFtuxIsCompleted");
        SaveManager.Instance.Remove("FrozenYogurtFtuxIsCompleted");
        SaveManager.Instance.Remove("SmoothieFtuxIsCompleted");
        SaveManager.Instance.Remove("MilkshakeFtuxIsCompleted");
        SaveManager.Instance.Remove(DIFFERENT_FLAVOUR_FRUIT_SMOOTHIE_VO);
        SaveManager.Instance.Remove(DIFFERENT_FLAVOUR_SOFT_VO);

        // Progression meter reset
        TreatTypeProgression.ResetProgression();

        // Removes the saved special-event probability for every character id value, using the same
        // key format as OnLevelCompleted.
        foreach (TypeSafeEnum id in eCharacterId.STRAWBERRY.Values)
        {
            SaveManager.Instance.Remove(string.Format(SAVE_KEY_CURRENT_PROBABILITY, ((string)id).EnumToAssetName()));
        }
    }

    #endregion // Public Methods

    #region Base Class Overrides

    /// <summary>
    /// Raises the circle transition done event.
    /// </summary>
    protected override void OnCircleTransitionDone()
    {
        // The dialogue key is one-based. For example, LevelIndex 0 gives "Level1", loaded from the
        // character's DialogueObjects folder.
        string key = string.Format(DIALOGUE_ID_FORMAT, (m_CurrentLevel.LevelIndex + 1).ToString());

        if (AchievementManager.Instance.HasPlayedDialogue(m_CurrentLevel.CharacterId, key) == false)
        {
            DialogueObject intialDialogue = Resources.Load<DialogueObject>(string.Format("Gameplay/ScriptableObjects/DialogueObjects/{0}/{1}", m_CurrentLevel.CharacterId, key));

            if (intialDialogue != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("DialogueCharacter", m_CurrentLevel.CharacterId);
                parameters.Add("DialogueObject", intialDialogue);

                // The cutscene opens additively and the base reveal is skipped here. OnFocusGain
                // runs the reveal once the cutscene view closes.
                FlowManager.Instance.TriggerAction("GO_TO_DIALOGUE_CUTSCENE", parameters, null, LoadSceneMode.Additive);
                return;
            }
        }

        // Reached when the dialogue was already played or no asset exists for it.
        base.OnCircleTransitionDone();
    }

    protected override void StartLevel()
    {
        base.StartLevel();

        // Allows one special-event roll again for this run of the level.
        m_IsSpecialEventStarted = false;

        m_CustomerManager.StartCustomerWaves();

        // Find trash
        Trash trash = GetComponentInChildren<Trash>();
        InGameFtuxContext[] allFtuxPanels = GetComponentsInChildren<InGameFtuxContext>();
        foreach (InGameFtuxContext panel in allFtuxPanels)
        {
            // Each FTUX panel gets the slot controller, the trash found under this view (which may
            // be null), and whether FTUX is enabled for the level.
            panel.Initialize(m_CustomerManager.CustomerSlotController, trash, m_CurrentLevel.IsFtuxEnabled);
        }
    }

    #endregion // Base Class Overrides

    #region Private Methods

    /// <summary>
    /// Dims the game world.
    /// </summary>
    private void BeginBlurTransition()
    {
        // The screenshot comes from the GUI camera, and the blur waits for the screenshot
        // callback.
        m_CameraScreenshot = CameraManager.Instance.GUICamera.GetComponent<CameraScreenshot>();

        if (m_CameraScreenshot != null)
        {
            m_CameraScreenshot.TakeScreenshot(OnScreenshotTaken, true, "inGamePopup");
        }
        else
        {
            Debug.LogError("Could not find CameraScreenshot component on GUICamera");
            // Without a screenshot component, the scene change happens at once, with whatever
            // m_BlurryTexture currently holds.
            OnBlurFadeIn();
        }
    }

    /// <summary>
    /// Raises the screenshot taken event.
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void OnScreenshotTaken(Texture2D texture)
    {
        m_BlurryTexture = texture;
        // Shows the captured frame on the blur renderer. It then fades over m_BlurTime, which is
        // 0.5 s for the payoff and 0 s for pause, and changes scene when the fade is done.
        m_TransitionBlur.material.SetTexture("_MainTex", texture);
        m_TransitionBlur.gameObject.SetActive(true);

        StartCoroutine
        (
            GenericFunctions.FadeRenderer(m_TransitionBlur, 1f, m_BlurTime, 0f, false, OnBlurFadeIn)
        );

        // Gameplay is paused while the blur fades in. The payoff path resumes it in OnBlurFadeIn,
        // and the pause path leaves it paused for the pause view.
        PauseManager.Instance.Pause();
    }

    /// <summary>
    /// Raises the blur fade in event.
    /// </summary>
    private void OnBlurFadeIn()
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("CHARACTER_KEY", m_CurrentLevel.CharacterId.ToString());
        eventParams.Add("BlurryBackground", m_BlurryTexture);
        // The next view receives the character, the blurred background, this level under the
        // shared level key, and the scene object if one is assigned.
        eventParams.Add(PARAM_KEY_LEVEL_DEFINITION, m_CurrentLevel);

        if (m_Scene != null)
        {
            eventParams.Add("Scene_Object", m_Scene);
        }

        if (m_SceneChangeActionKey == PAYOFF_BUTTON_ACTION)
        {
            PauseManager.Instance.Resume();

            // Stars come from the meter, or 0 when there is none. The level is recorded as
            // completed only when at least one star was earned.
            int starsEarned = m_ProgressionMeter != null ? m_ProgressionMeter.GetMeterProgression() : 0;

            eventParams.Add("NumberOfStarsEarned", starsEarned);

            if(starsEarned > 0)
            {
                AchievementManager.Instance.CompleteLevel(m_CurrentLevel.CharacterId, m_CurrentLevel.LevelIndex, starsEarned);
            }
        }

        FlowManager.Instance.TriggerAction(m_SceneChangeActionKey, eventParams, null, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Raises the pause button fire event.
    /// </summary>
    private void OnPauseButtonFire()
    {
        // Pause requests are ignored once the payoff has started, so the payoff transition cannot
        // be replaced by the pause screen.
        if (m_IsPayoffStarted == false)
        {
            m_SceneChangeActionKey = PAUSE_BUTTON_ACTION;
            m_BlurTime = PAUSE_BLUR_FADE_IN_TIME;

            PauseManager.Instance.Pause();

            BeginBlurTransition();
        }
    }

    /// <summary>
    /// Raises the customer treat accepted event.
    /// </summary>
    private void OnCustomerTreatAccepted(int numHearts)
    {
        if(m_ProgressionMeter != null)
        {
            m_ProgressionMeter.OnRequestFilled(numHearts);
        }
    }

    /// <summary>
    /// Called when the level has completed.
    /// Either a special event starts, or the game sequence ends after
    /// the progression meter has finished animating.
    /// </summary>
    private void OnLevelCompleted()
    {
        // Only levels marked as special events roll, and only once per run. Example: a start
        // probability of 0.2 and 5 cycles until forced give an increment of 0.8 / 4 = 0.2. Saved
        // chances are then 0.2, 0.4, 0.6, 0.8 and finally 1.0, and Random.value <= 1.0 always
        // passes, so the fifth completion forces the event.
        if (m_CurrentLevel.LevelData.IsSpecialEvent && m_IsSpecialEventStarted == false)
        {
            // determine chance of special event
            float startProbability = ConfigurationManager.Instance.GetFloatValue(CONFIG_KEY_SPECIAL_EVENT_STARTING_PROBABILITY, 0f);
            int cyclesUntilForced = ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_SPECIAL_EVENT_CYCLES_UNTIL_FORCED, 1);
            // Mathf.Max keeps the divisor at least 1. With 1 cycle, the increment is the whole gap
            // to 1.
            float valueIncrement = (1f - startProbability) / Mathf.Max(1, (cyclesUntilForced - 1));
            string progressSaveKey = string.Format(SAVE_KEY_CURRENT_PROBABILITY, ((string)m_CurrentLevel.CharacterId).EnumToAssetName());
            float chance = SaveManager.Instance.Load(progressSaveKey, startProbability);

            // check for event
            if (chance > 0f && UnityEngine.Random.value <= chance)
            {
                m_IsSpecialEventStarted = true;

                // Clear out probability progression since the event is occurring
                SaveManager.Instance.Remove(progressSaveKey);

                // The special event takes over the level. Completing it calls OnLevelCompleted
                // again, which then skips the roll because the flag is set.
                m_CustomerManager.StartSpecialEvent(GenerateRandomRequest(), SPECIAL_EVENT_SLOT_COUNT, m_CurrentLevel.CharacterId);
                return;
            }
            else
            {
                // Event not occurring, make it closer to forcing next time by incrementing progress
                chance += valueIncrement;
                SaveManager.Instance.Save(progressSaveKey, chance);
            }
        }

        // The level ends only after the meter finishes animating.
        StartCoroutine(StartEndLevelSequence());
    }

    /// <summary>
    /// Starts the process of ending the level. Wait for the ui to finish revealing or whatever
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartEndLevelSequence()
    {
        // check to see if the meter is done animating before ending the level.

        while (m_ProgressionMeter != null && m_ProgressionMeter.IsAnimating)
        {
            // Waits one frame at a time until the meter stops animating.
            yield return null;
        }

        SingletonComponent<HintManager>.Instance.StopReminder();
        SingletonComponent<HintManager>.Instance.HideTapHint(HintManager.eTapHintType.PULSE);
        // Any running reminder, pulse tap hint and queued hints are cleared before the scene
        // change.
        SingletonComponent<HintManager>.Instance.Clear();

        // Set before the blur starts, so later pause input is ignored from here on.
        m_IsPayoffStarted = true;
        m_SceneChangeActionKey = PAYOFF_BUTTON_ACTION;
        m_BlurTime = PAYOFF_BLUR_FADE_IN_TIME;

        BeginBlurTransition();
    }

    private CustomerRequest GenerateRandomRequest()
    {
        CustomerRequest request = new CustomerRequest(null);
        List<eTreatType> existingTreatTypes = new List<eTreatType>(m_LayoutProgression.AvailableContainerDispensers.Keys);
        // The treat type is picked uniformly from the keys of the layout's available container
        // dispensers.
        request.TreatType = existingTreatTypes[Random.Range(0, existingTreatTypes.Count)];
        request.RequestItems = GetRequestList(request.TreatType);
        return request;
    }

    private eFoodItemId[] GetRequestList(eTreatType treatType)
    {
        // Groups the food item ids of the available dispensers by food type. Items whose type is
        // NONE are left out.
        Dictionary<eFoodItemType, List<eFoodItemId>> availableFoodTypes = new Dictionary<eFoodItemType, List<eFoodItemId>>();
        foreach (Dispenser dispenser in m_LayoutProgression.AvailableFoodItemDispensers)
        {
            eFoodItemType itemType = dispenser.ItemToDispense.GetFoodItemType();
            if (itemType != eFoodItemType.NONE)
            {
                if (!availableFoodTypes.ContainsKey(itemType))
                {
                    availableFoodTypes.Add(itemType, new List<eFoodItemId>());
                }
                availableFoodTypes[itemType].Add(dispenser.ItemToDispense.FoodItemId);
            }
        }

        List<eFoodItemId> itemsInRequest = new List<eFoodItemId>();
        List<eFoodItemId> itemsOfTypeToChooseFrom = null;
        // For each required type of food, pick one and add it
        if (eTreatType.TREAT_TYPE_NECESSARY_FOOD_TYPES.ContainsKey(treatType))
        {
            List<eFoodItemType> necessaryFoodItemTypes = eTreatType.TREAT_TYPE_NECESSARY_FOOD_TYPES[treatType];
            for (int iTypes = 0; iTypes < necessaryFoodItemTypes.Count; ++iTypes)
            {
                if (availableFoodTypes.ContainsKey(necessaryFoodItemTypes[iTypes]))
                {
                    itemsOfTypeToChooseFrom = availableFoodTypes[necessaryFoodItemTypes[iTypes]];
                    eFoodItemId itemToConsider = itemsOfTypeToChooseFrom[Random.Range(0, itemsOfTypeToChooseFrom.Count)];
                    // Check special cases
                    if (itemToConsider == eFoodItemId.YOGURT && availableFoodTypes.ContainsKey(eFoodItemType.FRUIT_SLICE))
                    {
                        itemsOfTypeToChooseFrom = availableFoodTypes[eFoodItemType.FRUIT_SLICE];
                        itemToConsider = (eFoodItemId)(eFoodItemId.YOGURT.ToString() + "_" + (string)itemsOfTypeToChooseFrom[Random.Range(0, itemsOfTypeToChooseFrom.Count)]);
                    }
                    itemsInRequest.Add(itemToConsider);
                }
                else
                {
                    // This shouldn't ever happen, but in case it somehow occurs
                    Debug.LogError("Missing required food type " + necessaryFoodItemTypes[iTypes].ToString() + " to build treat of type " + treatType.ToString());
                }
            }
        }

        // For each optional type, flip a coin to include one of that type
        if (eTreatType.TREAT_TYPE_OPTIONAL_FOOD_TYPES.ContainsKey(treatType))
        {
            List<eFoodItemType> optionalFoodItemTypes = eTreatType.TREAT_TYPE_OPTIONAL_FOOD_TYPES[treatType];
            for (int iOptTypes = 0; iOptTypes < optionalFoodItemTypes.Count; ++iOptTypes)
            {
                // Random.Range(0, 2) returns 0 or 1, so each available optional type is included
                // with a 50% chance.
                if (availableFoodTypes.ContainsKey(optionalFoodItemTypes[iOptTypes]) && Random.Range(0, 2) == 1)
                {
                    itemsOfTypeToChooseFrom = availableFoodTypes[optionalFoodItemTypes[iOptTypes]];
                    itemsInRequest.Add(itemsOfTypeToChooseFrom[Random.Range(0, itemsOfTypeToChooseFrom.Count)]);
                }
            }
        }

        return itemsInRequest.ToArray();
    }

    #endregion // Private Methods
}
