/*
 * Gives first-time hints in a creativity lab scene. Initialize loads the saved completion flag,
 * wires the timer callbacks and the conveyor event, and registers for the treat event. StartHelper
 * and StopHelper run a hint timer, and it only ticks while the helper is running and the FTUX is
 * not complete. Each time it expires, OnTimerDone picks a hint from the state of the prep station
 * and the plates, then starts the timer again. When all plates are full, the chain hint plays and
 * a reminder timer repeats it. CompleteFTUX saves the flag and, after EATING_TIME, shows the map
 * button hint until its voiceover ends. Update ticks nothing while the game is paused.
 */
using System.Collections.Generic;
using TelraTia.Voiceovers;
using VoiceoverResources = TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;

public class CreativityLabFtuxHelper : MonoBehaviour
{
    #region Constants

    private const string FTUX_IS_COMPLETE_KEY = "CreativityLabFtuxIsComplete";
    /// <summary>
    /// Seconds from CompleteFTUX until the map hint, and seconds between full-plate reminders.
    /// </summary>
    private const float EATING_TIME = 7;
    private const float ALL_PLATES_FULL_REMINDER_TIME = 5;
    #endregion // Constants

    #region Unity Inspector Variables

    [SerializeField]
    private Transform m_PrepStationSearchAnchor;

    [SerializeField]
    private ParticleSystem m_RippleEffect;

    /// <summary>
    /// Seconds between repeated hints while the helper runs.
    /// </summary>
    [SerializeField]
    private float m_HintTime;

    [SerializeField]
    [Header("Drag To Plate")]
    private ConveyorBelt m_ConveyorBelt;

    [SerializeField]
    private Transform m_DragToPlateStart;

    [SerializeField]
    private Transform m_DragToPlateEnd;

    [SerializeField]
    [Header("Scroll Plates")]
    private CreativityLabChain m_Chain;

    [SerializeField]
    private Transform m_ScrollPlateStart;

    [SerializeField]
    private Transform m_ScrollPlateEnd;

    [Header("Button Hints")]
    [SerializeField]
    private ArrowHint m_MapHint;
    #endregion // Inspector Variables

    #region Member Variables

    private bool m_HasCompletedFtux;
    private bool m_IsRunning;
    
    private Timer m_Timer = new Timer(0);
    private Timer m_FinalFtuxTimer = new Timer(0);
    private Timer m_AllPlatesFullTimer = new Timer(ALL_PLATES_FULL_REMINDER_TIME);
    private PrepStation m_PrepStation = null;

    #endregion // Member Variables

    #region Unity Methods

    void Awake()
    {
        // Found once, under the search anchor. It may be null, and OnTimerDone checks for that.
        m_PrepStation = m_PrepStationSearchAnchor.GetComponentInChildren<PrepStation>();
    }

    void Update ()
    {
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }

        // The final timer and the reminder timer tick even after completion. Only pause stops
        // them.
        if(!m_HasCompletedFtux && m_IsRunning)
        {
            m_Timer.Update();
        }

        m_FinalFtuxTimer.Update();
        m_AllPlatesFullTimer.Update();
    }

    private void OnDestroy()
    {
        // Callbacks are cleared so that no timer calls back into this destroyed object.
        m_AllPlatesFullTimer.m_OnDone = null;
        m_FinalFtuxTimer.m_OnDone = null;
        m_Timer.m_OnDone = null;

        m_ConveyorBelt.OnAllPlatesFilled -= OnAllPlatesFilled;

        GameEvents.Unregister(GameEvent.OnTreatMetMinimumRequirements, this);
    }

    #endregion // Unity Methods

    #region Public Methods

    public void Initialize()
    {
        m_HasCompletedFtux = SaveManager.Instance.Load(FTUX_IS_COMPLETE_KEY, false);

        m_Timer.m_OnDone = OnTimerDone;
        // The reminder timer reuses OnAllPlatesFilled, so every reminder checks the plates again
        // and re-arms itself while they stay full.
        m_AllPlatesFullTimer.m_OnDone = OnAllPlatesFilled;

        m_ConveyorBelt.OnAllPlatesFilled += OnAllPlatesFilled;

        // Registers this object for the treat event, which OnTreatMetMinimumRequirements handles.
        // OnDestroy unregisters it.
        GameEvents.Register(GameEvent.OnTreatMetMinimumRequirements, this);
    }

    public void StartHelper()
    {
        m_IsRunning = true;
        // Running begins with a full m_HintTime wait before the first hint.
        m_Timer.Start(m_HintTime);
    }

    public void StopHelper()
    {
        m_IsRunning = false;
        m_Timer.Stop();
    }

    /// <summary>
    /// Does nothing if already complete. Otherwise it saves the flag and schedules the map hint
    /// EATING_TIME seconds later.
    /// </summary>
    public void CompleteFTUX()
    {
        if (!m_HasCompletedFtux)
        {
            m_HasCompletedFtux = true;
            SaveManager.Instance.Save(FTUX_IS_COMPLETE_KEY, m_HasCompletedFtux);

            m_FinalFtuxTimer.m_OnDone = ShowMapHint;
            m_FinalFtuxTimer.Start(EATING_TIME);

            Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.CREATIVITY_LAB_FTUX_COMPLETED);
        }
    }

    /// <summary>
    /// Removes the saved flag, so the next Initialize treats the FTUX as not done.
    /// </summary>
    public static void Reset()
    {
        SaveManager.Instance.Remove(FTUX_IS_COMPLETE_KEY);
    }

    #endregion // Public Methods

    #region Private Methods

    private void OnTimerDone()
    {
        // Case 1: the prep station holds an item and no plate is filled yet. A drag hint toward
        // the plates plays only if the item is a treat container with at least one food item.
        if (m_PrepStation != null &&
            m_PrepStation.TreatSlot.Item != null &&
            m_ConveyorBelt.AreAnyPlatesFilled == false)
        {
            if(m_PrepStation.TreatSlot.Item is TreatContainer &&
                ((TreatContainer)m_PrepStation.TreatSlot.Item).FoodItems.Count > 0)
            {
                PlayHandHint(m_DragToPlateStart, m_DragToPlateEnd, 180f);
            }
        }
        else if (m_ConveyorBelt.AreAnyPlatesFilled == true)
        {
            if (m_Chain.IsShown)
            {
                m_Chain.PlayHint(m_RippleEffect);
            }
            else
            {
                PlayHandHint(m_ScrollPlateStart, m_ScrollPlateEnd);
            }
        }

        // Always restarts the wait, so hints repeat every m_HintTime seconds. This also holds when
        // the method is called directly.
        m_Timer.Start(m_HintTime);
    }

    private void ShowMapHint()
    {
        System.Action<VoiceoverResources.VoiceoverResource> OnVODone = OnMapHintVODone;
        // The voiceover callback stops the arrow hint when the voiceover ends.
        GameEvents.Fire(GameEvent.OnCreativityLabMapButtonHint, this, OnVODone);

        m_MapHint.StartHint(null);
    }

    private void OnMapHintVODone(VoiceoverResources.VoiceoverResource resource)
    {
        m_MapHint.StopHint();
    }

    private void PlayHandHint(Transform startTransform, Transform endTransform, float apex = 0f)
    {
        SingletonComponent<HintManager>.Instance.ShowDragHint(startTransform.position, endTransform.position);
    }

    /// <summary>
    /// Acts only if all plates are still full. It pushes back the regular hint timer, plays the
    /// chain hint, and re-arms the reminder.
    /// </summary>
    private void OnAllPlatesFilled()
    {
        if(m_ConveyorBelt.AreAllPlatesFilled)
        {
            m_Timer.Restart();

            m_Chain.PlayHint(m_RippleEffect);

            m_AllPlatesFullTimer.Start(ALL_PLATES_FULL_REMINDER_TIME);
        }
    }

    private void OnTreatMetMinimumRequirements(object sender, params object[] args)
    {
        // Before completion, a treat meeting its requirements shows the next hint at once, and the
        // hint timer starts again.
        if (!m_HasCompletedFtux)
        {
            OnTimerDone();
        }
    }

    #endregion // Private Methods
}
