/*
 * Runs a level's customer flow: Initialize loads the character's prop definition and sets up the
 * customer pool, the SlotController, a WaveController and, on devices that are not low-end,
 * background customers; StartCustomerWaves then begins the first wave. The WaveController calls
 * QueueUpCustomer for each customer when its delay ends, and that customer is taken from the pool
 * (or cloned fresh if special), given random props and queued into slots. When the slots empty
 * after every customer of a wave has been dispatched, the next wave starts after a configurable
 * delay. Once the wave queue runs out and all customers have left their slots, the level-finished
 * callback runs. Update ticks every timer, and nothing advances while paused.
 */
using TelraTia.Extensions;
using TelraTia.Voiceovers.VoiceoverResources;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomerManager : MonoBehaviour
{
    /// <summary>
    /// {0} is filled with the character id passed through EnumToAssetName, while the background
    /// path on the next line uses the raw id string.
    /// </summary>
    private const string CUSTOMER_PROP_DEFINITION_PATH_FORMAT = "Gameplay/ScriptableObjects/CustomerProps/{0}PropDefinition";
    private const string BACKGROUND_CUSTOMER_CONTROLLER_FORMAT = "Gameplay/Customer/BackgroundController/{0}/BackgroundCustomerController";
    /// <summary>
    /// Target count for the regular pool in FillPoolsRoutine, and the starting background target
    /// until Initialize replaces it.
    /// </summary>
    private const int CUSTOMER_POOL_START_AMOUNT = 5;
    private const float POOL_FILL_TIME = 0.15f;

    private const string DELAY_BETWEEN_WAVE_TIME_CONFIG_KEY = "DelayTimeBetweenWaves";
    private const float DELAY_BETWEEN_WAVE_TIME_DEFAULT_VALUE = 1f;

    private MonoBehaviourPool<Customer> m_CustomerPool = new MonoBehaviourPool<Customer>();
    private MonoBehaviourPool<Customer> m_BackgroundCustomerPool = new MonoBehaviourPool<Customer>();

    /// <summary>
    /// Each inner list is a set of props that must not be worn together: once a customer gets one
    /// of them, GetPropExceptions bars the others in that set for the categories still to be
    /// chosen.
    /// </summary>
    private static readonly List<List<string>> PROP_EXCEPTIONS = new List<List<string>>()
    {
        new List<string>(){ "HairBow", "Mustache"},
        new List<string>(){ "HairBow", "BowTie"},
        new List<string>(){ "HairBow", "OneShoulderCaveManTop"},
        new List<string>(){ "HairBow", "NoseAndglasses"},
        new List<string>(){ "HairBow", "Tie"},

        new List<string>(){ "PearlNecklace", "Mustache"},
        new List<string>(){ "PearlNecklace", "HardHat"},
        new List<string>(){ "PearlNecklace", "NoseAndglasses"}
    };
    
    private System.Action m_OnLevelFinished;

    private CustomerPropDefinition m_CustomerPropDefinition;
    private BackgroundCustomerController m_BackgroundController;

    private int m_BackgroundCustomerPoolAmount = CUSTOMER_POOL_START_AMOUNT;

    [Header("Customer")]
    [SerializeField]
    private Customer m_BaseCustomer              = null;
    [SerializeField]
    private Customer m_BaseCustomerCharacter              = null;
    [SerializeField]
    private Transform m_CustomerPoolAnchor       = null;

    [Header("Background Characters")]
    [SerializeField]
    private Customer m_BackgroundBaseCustomer    = null;
    [SerializeField]
    private Transform m_BackgroundCustomerPoolAnchor = null;

    [Header("Slots")]
    [SerializeField]
    private SlotController m_SlotController                 = null;
    private FoodItemRequestManager m_FoodItemRequestManager = null;

    [Header("Special Event")]
    [SerializeField]
    private SpecialEventController m_SpecialEventController = null;

    [Header("Background Anchor")]
    [SerializeField]
    private Transform m_BackgroundAnchor                    = null;

    [Header("Special Customer SFX")]
    [SerializeField]
    private AudioClip m_SpecialCustomerSFX = null;
    #region Unity Lifecycle

    private WaveController m_WaveController = new WaveController();
    /// <summary>
    /// The duration given here only seeds the timer; OnAllSlotsEmpty restarts it with the
    /// configured delay each time.
    /// </summary>
    private Timer m_NextWaveDelay = new Timer( DELAY_BETWEEN_WAVE_TIME_DEFAULT_VALUE );
    private Timer m_PoolFillTimer = new Timer( POOL_FILL_TIME );

    private void Update()
    {
        // While paused no timer advances, so customer arrivals, the next-wave delay and pool
        // filling all freeze together.
        if( PauseManager.Instance.IsPaused )
        {
            return;
        }

        m_WaveController.Update();
        m_NextWaveDelay.Update();
        m_PoolFillTimer.Update();
    }
    #endregion

    /// <summary>
    /// Set once the wave queue runs out; the level only finishes when this is true and the slots
    /// report that every customer has left.
    /// </summary>
    private bool m_AllWavesComplete;

    #region Public Functions

    public SlotController CustomerSlotController { get { return m_SlotController; } }
	
    private void OnDestroy()
    {
        // Stops any customer timers still pending in the current wave.
        m_WaveController.StopWaves();
    }

    /// <summary>
    /// Highest level entry point for initializing a level
    /// </summary>
    public void Initialize( TruckLayoutProgression truckLayoutProgression, eCharacterId characterId, CustomerWave[] customerWaves, int levelIndex, Vector3 customerHeartTrailTarget, System.Action<int> onCustomerTreatAccepted, System.Action onLevelFinished )
    {
        // With nothing to play, the level finishes at once and none of the systems below are set
        // up.
        if( customerWaves == null || customerWaves.Length == 0 )
        {
            Debug.LogError( "This level had null or no waves, auto-completing." );
            onLevelFinished();
            return;
        }

        m_OnLevelFinished = onLevelFinished;

        m_CustomerPropDefinition        = Resources.Load<CustomerPropDefinition>( string.Format( CUSTOMER_PROP_DEFINITION_PATH_FORMAT, characterId.ToString().EnumToAssetName() ) );
        // Rebuilds the definition's shuffled prop lists; it must run before any customer is
        // initialized, because InitializeCustomer and OnCustomerAddedToPool both read from it.
        m_CustomerPropDefinition.Initialize();
        
        m_BaseCustomer                  = Instantiate( m_BaseCustomer );
        m_BaseCustomer.transform.parent = this.transform;
        m_BaseCustomer.Initialize( null, m_CustomerPropDefinition.AllUsedPropNames );
        m_BaseCustomer.ToggleRootTransform( false );
        m_CustomerPool.Initialize( m_BaseCustomer, m_CustomerPoolAnchor, 3, OnCustomerAddedToPool );
        
        m_FoodItemRequestManager        = new FoodItemRequestManager( truckLayoutProgression );
        // The slot controller reports back through these callbacks: served customers return to the
        // pool, empty slots may schedule the next wave, and all customers leaving may end the
        // level.
        m_SlotController.Initialize( m_FoodItemRequestManager, customerHeartTrailTarget, onCustomerTreatAccepted, ReturnCustomerToPool, OnAllSlotsEmpty, OnAllCustomersExitedSlots );

        // Every customer the wave controller releases comes back through QueueUpCustomer, and
        // running out of waves sets m_AllWavesComplete.
        m_WaveController.Initialize( customerWaves, QueueUpCustomer, OnAllWavesComplete );

        // Background customers are skipped on low-end devices; even elsewhere the background
        // controller is only created if a resource exists for this character.
        if ( TieredOptimizationHelper.GetDeviceClass() != TieredOptimizationHelper.eDeviceClass.LOW_END )
        {
            m_BackgroundCustomerPool.Initialize( m_BackgroundBaseCustomer, m_BackgroundCustomerPoolAnchor, OnCustomerAddedToPool );
            BackgroundCustomerController backgroundControllerResource = Resources.Load<BackgroundCustomerController>( string.Format( BACKGROUND_CUSTOMER_CONTROLLER_FORMAT, characterId.ToString() ) );
            m_BackgroundController = backgroundControllerResource != null ? Instantiate( backgroundControllerResource ) : null;
            if ( m_BackgroundController != null )
            {
                m_BackgroundController.transform.SetParent( m_BackgroundAnchor == null ? this.transform : m_BackgroundAnchor, false );
                m_BackgroundController.Inititalize( characterId, OnBackgroundCustomerTimerComplete, ReturnCustomerToBackgroundPool );
            }
        }
        // Runs on every device class, but FillPoolsRoutine only uses this target when the device
        // is not low-end.
        m_BackgroundCustomerPoolAmount = BackgroundCustomerController.GetNumberOfBackgroundCustomers( characterId );

        // Filling is deferred to a timer so the pools grow gradually after setup rather than all
        // in this frame.
        m_PoolFillTimer.m_OnDone = FillPools;
        m_PoolFillTimer.Start( POOL_FILL_TIME );
    }

    public void StartCustomerWaves()
    {
        // Requires Initialize to have run, since it dequeues a wave and sets the slot count.
        StartNextWave();
    }

    public void StartSpecialEvent( CustomerRequest request, int nbSlots, eCharacterId currentCharacter )
    {
        // Creates the controller lazily when none was assigned in the inspector.
        if ( m_SpecialEventController == null )
        {
            m_SpecialEventController = gameObject.AddComponent<SpecialEventController>();
        }
        eCustomerId customerId = m_SpecialEventController.GetSpecialCustomer( currentCharacter );
        // The special customer's heart values come from the slot controller's averages rather than
        // from wave data.
        CustomerData customerData = new CustomerData( customerId, CustomerSlotController.AverageMinHearts, 0f, CustomerSlotController.AverageHeartDepletionTime, request );
        // One-shot subscription: OnSpecialCustomerReachedSlot removes itself the first time it
        // runs.
        m_SlotController.OnCustomerReachedSlotDelegate += OnSpecialCustomerReachedSlot;
        m_SlotController.SetNumSlots( nbSlots );

        m_SpecialEventController.Initialize();

        // The single-customer wave starts only after the overlay has faded in, and it replaces the
        // current wave without consuming the wave queue.
        m_SpecialEventController.FadeInOverlay( () => m_WaveController.StartSpecialEventWave( new CustomerData[] { customerData }, nbSlots ) );
    }
    #endregion
    
    #region Private Functions

    /// <summary>
    /// Chooses at most one prop per category in the enum's declared order HEAD, FACE, NECK, BODY,
    /// so a prop picked earlier can bar props in later categories but never the reverse. For
    /// example, picking HairBow adds Mustache, BowTie, OneShoulderCaveManTop, NoseAndglasses and
    /// Tie to the exceptions before the remaining categories are drawn. A category whose
    /// GetNextProp result is null or empty is left without a prop. customerData may be null, as it
    /// is for background customers.
    /// </summary>
    private void InitializeCustomer( Customer customer, CustomerData customerData = null )
    {
        List<string> allUsedProps = new List<string>();

        List<string> propExceptions = new List<string>();
        string nextProp = string.Empty;

        foreach ( CustomerPropDefinition.ePropCategory propCategory in Enum.GetValues( typeof( CustomerPropDefinition.ePropCategory ) ) )
        {
            nextProp = m_CustomerPropDefinition.GetNextProp( propCategory, propExceptions );
                
            if( string.IsNullOrEmpty( nextProp ) == false )
            {
                allUsedProps.Add( nextProp );
                GetPropExceptions( nextProp, propExceptions );
            }
        }

        customer.Initialize( customerData, allUsedProps, m_CustomerPropDefinition.AllUsedPropNames );
    }

    /// <summary>
    /// Appends every other member of each set that contains currentProp, so a prop in several sets,
    /// like HairBow, contributes all of its partners; repeated names do no harm because the list is
    /// only searched with Contains.
    /// </summary>
    private void GetPropExceptions( string currentProp, List<string> exceptions )
    {
        foreach( List<string> propList in PROP_EXCEPTIONS )
        {
            if( propList.Contains( currentProp ) )
            {
                exceptions.AddRange( propList.FindAll( (string prop) => { return prop != currentProp; } ) );
            }
        }
    }
    #endregion

    #region Callbacks

    private void QueueUpCustomer( CustomerData customerData )
    {
        Customer customer = null;

        // Special customers are never pooled; during a special event they also pause the music,
        // play the special customer SFX and start the reveal flow.
        if ( eCustomerId.SPECIAL_CUSTOMERS.Contains( customerData.CustomerId ) )
        {
            if ( m_BaseCustomerCharacter != null )
            {
                customer = Instantiate( m_BaseCustomerCharacter, m_CustomerPoolAnchor, false );
                InitializeCustomer( customer, customerData );

                if (m_SpecialEventController != null )
                {
                    AudioManager.Instance.PauseMusic();
                    AudioManager.Instance.PlaySFX( m_SpecialCustomerSFX );

                    // Listeners receive the controller's OnVoDone as an Action<VoiceoverResource>.
                    GameEvents.Fire( GameEvent.OnSpecialCustomerQueued, this, new Action<VoiceoverResource>( m_SpecialEventController.OnVoDone ) );
                    // One-shot subscription: OnSpecialCustomerRevealDone removes itself once the
                    // reveal ends.
                    m_SpecialEventController.OnCustomerRevealDoneDelegate += OnSpecialCustomerRevealDone;
                    m_SpecialEventController.SetCustomer( customer );
                }
            }
        }
        else
        {
            // Regular customers reuse pooled instances, and InitializeCustomer redraws their props
            // each time.
            customer = m_CustomerPool.GetFromPool();
            InitializeCustomer( customer, customerData );
        }

        m_SlotController.QueueCustomer( customer );
    }

    /// <summary>
    /// Hides the customer before pooling it and resets its scale to one, so the next use starts
    /// from uniform scale; a null customer is ignored.
    /// </summary>
    private void ReturnCustomerToPool( Customer customer )
    {
        if ( customer != null )
        {
            customer.ToggleRootTransform( false );
            m_CustomerPool.ReturnToPool( customer );
            customer.transform.localScale = Vector3.one;
        }
    }

    private void ReturnCustomerToBackgroundPool( Customer customer )
    {
        if ( customer != null )
        {
            customer.ToggleRootTransform( false );
            m_BackgroundCustomerPool.ReturnToPool( customer );
            customer.transform.localScale = Vector3.one;
        }
    }
    
    /// <summary>
    /// SetNextWave returns 0 when the queue is empty, so the slots are set to zero and StartWave
    /// then reports that all waves are complete.
    /// </summary>
    private void StartNextWave()
    {
        int nextWaveSlots = m_WaveController.SetNextWave();
        m_SlotController.SetNumSlots( nextWaveSlots );
        m_WaveController.StartWave();
    }

    /// <summary>
    /// Slots can empty while a wave still has delayed customers pending, so the next wave is
    /// scheduled only once every customer of the current wave has been dispatched.
    /// </summary>
    private void OnAllSlotsEmpty()
    {
        if ( m_WaveController.IsWaveComplete )
        {
            m_NextWaveDelay.m_OnDone = StartNextWave;
            // The delay is read from configuration on each scheduling, falling back to one second.
            m_NextWaveDelay.Start( ConfigurationManager.Instance.GetFloatValue( DELAY_BETWEEN_WAVE_TIME_CONFIG_KEY, DELAY_BETWEEN_WAVE_TIME_DEFAULT_VALUE ) );
        }
    }

    /// <summary>
    /// Background customers get random props but no CustomerData; they are shown at once and handed
    /// to the background controller, which returns them through ReturnCustomerToBackgroundPool.
    /// </summary>
    private void OnBackgroundCustomerTimerComplete()
    {
        Customer customer = m_BackgroundCustomerPool.GetFromPool();
        InitializeCustomer( customer );
        customer.ToggleRootTransform( true );
        m_BackgroundController.SetCustomer( customer );
    }

    /// <summary>
    /// Without m_AllWavesComplete this callback does nothing, since later waves may still bring
    /// customers.
    /// </summary>
    private void OnAllCustomersExitedSlots()
    {
        if(m_AllWavesComplete)
        {
            LevelComplete();
        }
    }

    private void OnAllWavesComplete()
    {
        m_AllWavesComplete = true;
    }

    private void LevelComplete()
    {
        if( m_OnLevelFinished != null )
        {
            m_OnLevelFinished();
        }
    }

    private void OnSpecialCustomerReachedSlot()
    {
        m_SpecialEventController.OnSpecialEventCustomerReachedSlot();
        m_SlotController.OnCustomerReachedSlotDelegate -= OnSpecialCustomerReachedSlot;
    }

    private void OnSpecialCustomerRevealDone()
    {
        CustomerSlot specialCustomerSlot = m_SlotController.GetSpecialCustomerSlot();

        if ( specialCustomerSlot != null )
        {
            specialCustomerSlot.ShowBubble( specialCustomerSlot.Customer );
        }

        m_SpecialEventController.OnCustomerRevealDoneDelegate -= OnSpecialCustomerRevealDone;
    }

    private void FillPools()
    {
        StartCoroutine( FillPoolsRoutine() );
    }

    /// <summary>
    /// Adds at most one regular and one background customer per pass: a frame wait, one regular
    /// customer if the pool holds fewer than 5, a 0.15 s pause, then one background customer if
    /// below m_BackgroundCustomerPoolAmount. If anything was added the fill timer restarts and
    /// FillPools runs again, so a regular pool holding 3 reaches 5 after two passes; once both
    /// pools reach their targets the cycle stops.
    /// </summary>
    private IEnumerator FillPoolsRoutine()
    {
        yield return null;
        bool restartTimer = false;

        if ( m_CustomerPool.ItemsInPool.Count < CUSTOMER_POOL_START_AMOUNT )
        {
            m_CustomerPool.PopulatePool( 1 );
            restartTimer = true;
        }
        yield return new WaitForSeconds( POOL_FILL_TIME );

        if ( TieredOptimizationHelper.GetDeviceClass() != TieredOptimizationHelper.eDeviceClass.LOW_END && m_BackgroundCustomerPool.ItemsInPool.Count < m_BackgroundCustomerPoolAmount )
        { 
            m_BackgroundCustomerPool.PopulatePool( 1 );
            restartTimer = true;
        }

        if ( restartTimer )
        {
            m_PoolFillTimer.Start();
        }
    }

    /// <summary>
    /// Serves both pools: each newly created instance is initialized with no customer data and the
    /// full list of prop names, then hidden until it is taken out.
    /// </summary>
    private void OnCustomerAddedToPool( Customer customer )
    {
        customer.Initialize( null, m_CustomerPropDefinition.AllUsedPropNames );
        customer.ToggleRootTransform( false );
    }

    #endregion
}
