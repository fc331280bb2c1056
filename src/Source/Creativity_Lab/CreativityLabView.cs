using System;
using System.Collections.Generic;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Class to manage the flow of the Creativity Lab.
/// </summary>
public class CreativityLabView : View
{
    #region Public Properties
    public Texture ColorRamps
    {
        get
        {
            return m_ColorRamps;
        }
    }
    #endregion

    #region Private Fields 
    [SerializeField]
    [Header("UI")]
    private UIButton m_HomeButton = null;

    [SerializeField]
    private UIButton m_EditButton = null;

    [SerializeField]
    [Header("Flow")]
    private CreativityLabContext m_Context = null;

    [SerializeField]
    [Header("Customer")]
    private CreativityLabCustomerManager m_CustomerManager = null;

    // string used for listening for FTUX completion vo
    public const string CREATIVITY_LAB_FIRST_ARRIVAL = "CREATIVITY_LAB_FIRST_ARRIVAL";

    // string used for listening for FTUX completion vo
    public const string CREATIVITY_LAB_ITEM_TO_PLATE_VO_HEARD = "CREATIVITY_LAB_ITEM_TO_PLATE_VO_HEARD";

    // string used for listening for FTUX completion vo
    public const string CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_1 = "CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_1";

    // string used for listening for FTUX completion vo
    public const string CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2 = "CREATIVITY_LAB_FIRST_ORDER_COMPLETE_PART_2";

    [SerializeField]
    [Header("FTUX")]
    private CreativityLabFtuxHelper m_FtuxHelper = null;

    [SerializeField]
    [Header("Counter Creation")]
    private Texture m_ColorRamps = null;

    /// <summary>
    /// Stays empty until OnViewLoaded runs. While it is empty, OnHomeButtonFired does nothing.
    /// </summary>
    private string m_HomeButtonAction = string.Empty;
    #endregion

    #region Constants
    private const string CHARACTER_KEY = "CHARACTER_KEY";
    /// <summary>
    /// For example, a CHARACTER_KEY value of 2 gives the action "GO_TO_SUB_MAP_2".
    /// </summary>
    private const string SUB_MAP_ACTION_FORMAT = "GO_TO_SUB_MAP_{0}";
    private const string WORLD_MAP_ACTION = "GO_TO_MAIN_MENU";
    #endregion

    #region Overrides
    /// <summary>
    /// Cleans the gallery if its instance still exists, and removes subscribers.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if (GalleryItemManager.IsInstanceNull == false)
        {
            GalleryItemManager.Instance.CleanGallery();
        }

        // Remove Subscribers
        m_EditButton.ButtonFiredResponse -= OnEditButtonFired;        
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Add Subscribers      
        m_HomeButton.ButtonFiredResponse += OnHomeButtonFired;
        // The back button shares the home handler, so both trigger the same flow action.
        FlowManager.Instance.OnBackButtonPressed += OnHomeButtonFired;

        if (parameters.ContainsKey(CHARACTER_KEY))
        {
            // The home button's object name is prefixed with the character value, or with "World"
            // when none is given, and the matching action is chosen to go with it.
            m_HomeButton.name = parameters[CHARACTER_KEY] + "_" + m_HomeButton.name;
            m_HomeButtonAction = string.Format(SUB_MAP_ACTION_FORMAT, parameters[CHARACTER_KEY]);
        }
        else
        {
            m_HomeButton.name = "World_" + m_HomeButton.name;
            m_HomeButtonAction = WORLD_MAP_ACTION;
        }

        // Disable Hint Manager
        SingletonComponent<HintManager>.Instance.IsRespectingRequests = false;

        // Load Counter
        m_Context.LoadCounter();

        // Initialize CustomerManager
        m_CustomerManager.Initialize();

        // Edit button
        m_EditButton.ButtonFiredResponse += OnEditButtonFired;

        // Music
        AudioManager.Instance.PlayMainMenuMusic();

        // Hidden until counter setup completes for the first time, via OnCounterSetupComplete.
        m_EditButton.gameObject.SetActive(false);

        m_FtuxHelper.Initialize();
    }

    protected override void OnViewOpened()
    {
        // base.OnViewOpened runs only after the circle transition finishes, in
        // OnOpenCircleTransitionComplete.
        SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(OnOpenCircleTransitionComplete);
    }

    public override void CloseView(Dictionary<string, object> parameters)
    {
        // Disable Hints
        SingletonComponent<HintManager>.Instance.StopAllReminders();

        // The base close runs only after the hide transition completes.
        SingletonComponent<CircleTransitionManager>.Instance.HideScreen(() => base.CloseView(parameters));
    }

    protected override void OnFocusGain()
    {
        base.OnFocusGain();
        m_Context.Refresh();
    }

    protected override void OnViewClosed()
    {
        // Stop VO player
        SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.Stop();

        // Stop any active sfx
        AudioManager.Instance.StopSFX();

        base.OnViewClosed();

        // remove subscribers
        m_HomeButton.ButtonFiredResponse -= OnHomeButtonFired;
        FlowManager.Instance.OnBackButtonPressed -= OnHomeButtonFired;
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Callback for when the home button is pressed.
    /// Triggers the home action.
    /// </summary>
    private void OnHomeButtonFired()
    {
        if (!string.IsNullOrEmpty(m_HomeButtonAction) )
        {
            FlowManager.Instance.TriggerAction(m_HomeButtonAction, null, null, LoadSceneMode.Additive);
        }        
    }

    /// <summary>
    /// Callback for when the circle transition controller has finished transitioning.
    /// </summary>
    private void OnOpenCircleTransitionComplete()
    {
        base.OnViewOpened();
        // The event carries OnVODone as a callback. Counter setup starts only when that callback
        // is invoked.
        GameEvents.Fire(GameEvent.OnCreativityLabOpened, this, new object[] { new Action<VoiceoverResource>(OnVODone) });
    }

    /// <summary>
    /// Requests the counter be set up once the VO is done
    /// </summary>
    private void OnVODone(VoiceoverResource vo)
    {
        // Setup Counters
        m_Context.StartCounterSetup(OnCounterSetupComplete);
        // The helper stays stopped while counters are being set up and is restarted in
        // OnCounterSetupComplete.
        m_FtuxHelper.StopHelper();
    }
    
    /// <summary>
    /// Shows the edit button and starts the helper.
    /// </summary>
    private void OnCounterSetupComplete()
    {
        m_EditButton.gameObject.SetActive(true);
        m_FtuxHelper.StartHelper();

        // Clean Static Scroller Cache
        CreativityLabScrollerDataItem.Clean();
    }

    /// <summary>
    /// Hides the edit button and restarts the counter setup.
    /// </summary>
    private void OnEditButtonFired()
    {
        m_EditButton.gameObject.SetActive(false);
        
        // Change Order
        m_Context.StartCounterSetup(OnCounterSetupComplete);
        m_FtuxHelper.StopHelper();
    }
    #endregion
}
