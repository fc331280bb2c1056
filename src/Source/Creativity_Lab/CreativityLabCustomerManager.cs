using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to handle the creation and manipulation of the customers in the creativity lab.
/// </summary>
public class CreativityLabCustomerManager : MonoBehaviour
{
    #region Fields
    private const int CUSTOMER_POOL_START_AMOUNT = 7;
    private const int EATING_CONTROLLER_POOL_START_AMOUNT = 7;

    /// <summary>
    /// At most this many eating controllers may be active at once. UpdateChain and
    /// OnChainButtonDown both check it, so with three berrykins eating the chain is hidden and
    /// clicks are ignored.
    /// </summary>
    private const int MAX_NUMBER_EATING_BERRYKINS = 3;
    /// <summary>
    /// Seconds between pool refill ticks. Each tick adds at most one customer and one eating
    /// controller.
    /// </summary>
    private const float FILL_TIMER_TIME = 0.15f;
    /// <summary>
    /// Z depth used while a customer eats. It replaces the walking depth, and OnCelebrationComplete
    /// restores the walking depth afterwards.
    /// </summary>
    private const float EATING_DEPTH = 40f;
    // because all the characters are on the same plane, without this, sorting issues will happen on walking. This offset will ensure 
    // the bottom characters won't get covered by the middle/top characters
    private const float WALKING_DEPTH_MODIFIER = 3f;
    /// <summary>
    /// Read fresh from the conveyor every Update and only used to decide chain visibility.
    /// </summary>
    private int m_AmountOfEdiblePlates = 0;

    private MonoBehaviourPool<CreativityLabCustomer> m_CustomerPool = new MonoBehaviourPool<CreativityLabCustomer>();
    private MonoBehaviourPool<EatingController> m_EatingControllerPool = new MonoBehaviourPool<EatingController>();
    private List<EatingController> m_ActiveEatingControllers = new List<EatingController>();

    /// <summary>
    /// Started in Initialize and restarted only by OnFillTimerDone while a pool is still below its
    /// start amount.
    /// </summary>
    private Timer m_FillTimer = new Timer(0f);
    /// <summary>
    /// Cycles through 0 to CUSTOMER_POOL_START_AMOUNT - 1, so successive walkers get different z
    /// offsets. For example, index 4 adds 12 to the start anchor z.
    /// </summary>
    private int m_CurrentWalkingDepthIndex = 0;

    [SerializeField]
    [Header("Ball & Chain")]
    private CreativityLabChain m_Chain = null;

    [SerializeField]
    private CreativityLabWhistle m_Whistle = null;

    [SerializeField]
    [Header("Conveyor Belt")]
    private ConveyorBelt m_ConveyorBelt = null;

    [SerializeField]
    [Header("Customer Init")]
    private CustomerPropDefinition m_PropDefinition = null;

    [SerializeField]
    private CreativityLabCustomer m_BaseCustomer = null;

    [SerializeField]
    private Transform m_CustomerPoolAnchor = null;

    [SerializeField]
    [Header("Customer Sequencing")]
    private EatingController m_EatingControllerBase = null;

    [SerializeField]
    private Transform m_StartAnchor = null;

    [SerializeField]
    private Transform m_EndAnchor = null;

    [SerializeField]
    [Header("VFX")]
    private ParticleSystem m_Confetti = null;

    [SerializeField]
    [Header("SFX")]
    private AudioClip[] m_ConfettiSFX = new AudioClip[3];

    [SerializeField]
    private AudioClip m_BerrykinWalkInSFX = null;

    [SerializeField]
    private AudioClip m_BerrykinWalkOutSFX = null;

    [SerializeField]
    private AudioClip m_BerrykinEatingSFX = null;

    private CreativityLabTelemetryHelper m_TelemetryHelper = new CreativityLabTelemetryHelper();

    /// <summary>
    /// Added to the walk target, so the customer stops 50 units to the left of the plate or the
    /// belt center.
    /// </summary>
    private static readonly Vector3 BERRYKIN_EATING_OFFSET = new Vector3(-50f, 0f, 0f);

    #endregion

    #region MonoBehaviours
    /// <summary>
    /// Ticks the timers and chain
    /// </summary>
    void Update()
    {
        // While paused, neither the chain visibility nor the pool refill timer advances.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        UpdateChain();
        m_FillTimer.Update();
    }

    /// <summary>
    /// Removes all subscribers
    /// </summary>
    private void OnDestroy()
    {
        // Initialize subscribes this handler, so it is removed here. The treat count is also sent
        // to telemetry once, when the manager is destroyed.
        m_ConveyorBelt.OnItemSlotted -= OnItemSlotted;
        m_TelemetryHelper.OnLabClosed();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes the manager.
    /// Initializes all callbacks, object pools, and data.
    /// </summary>
    public void Initialize()
    {
        // init Chain
        m_Chain.Initialize(OnChainButtonDown);

        // init Whistle
        m_Whistle.Initialize(OnWhistleDone);

        // init Conveyor
        m_ConveyorBelt.Initialize();
        m_ConveyorBelt.OnItemSlotted += OnItemSlotted;

        // init PropHandler
        m_PropDefinition.Initialize();

        // init Base Customer
        m_BaseCustomer = Instantiate(m_BaseCustomer);
        // The instantiated base customer is the template the customer pool clones. It stays
        // hidden, so only pooled copies ever walk on stage.
        m_BaseCustomer.transform.parent = this.transform;
        m_BaseCustomer.Initialize(null, m_PropDefinition.AllUsedPropNames);
        m_BaseCustomer.ToggleRootTransform(false);

        // init Customer Pool
        m_CustomerPool.Initialize(m_BaseCustomer, m_CustomerPoolAnchor, OnCustomerAddedToPool);

        // init Eating Controller Pool
        m_EatingControllerPool.Initialize(m_EatingControllerBase, m_CustomerPoolAnchor);

        // init Timers
        m_FillTimer.m_OnDone = new Timer.OnDone(OnFillTimerDone);
        // First refill tick. From here on the pools grow by one item per tick until they are full.
        m_FillTimer.Start(FILL_TIMER_TIME);
    }
    #endregion

    #region Private Methods

    #region Chain
    /// <summary>
    /// Updates visibility of the chain depending the number of ready edible items.
    /// </summary>
    private void UpdateChain()
    {
        m_AmountOfEdiblePlates = m_ConveyorBelt.GetNumberOfEdiblePlatesOnScreen();
        // The chain is shown only when there is something edible and a free eating slot, and
        // hidden as soon as either fails. The IsShown checks keep Show and Hide from being called
        // every frame.
        if (m_AmountOfEdiblePlates > 0 && !m_Chain.IsShown && m_ActiveEatingControllers.Count < MAX_NUMBER_EATING_BERRYKINS)
        {
            m_Chain.Show();
        }
        else if ((m_AmountOfEdiblePlates == 0 || m_ActiveEatingControllers.Count >= MAX_NUMBER_EATING_BERRYKINS) && m_Chain.IsShown)
        {
            m_Chain.Hide();
        }
    }

    /// <summary>
    /// Show the whistle, moves a plate to the center, location the customer, and triggers the attracting
    /// animation.
    /// </summary>
    private void OnChainButtonDown()
    {
        // return if we can't interact with the chain
        if (m_ActiveEatingControllers.Count >= MAX_NUMBER_EATING_BERRYKINS) return;

        // The whistle is shown on every accepted click, even if no plate is found below.
        m_Whistle.Show();
        PlateScrollDataItem plateDataItem = null;
        if (m_ActiveEatingControllers.Count == 0)
        {
            // only request a full plate if there is no berrykin eating
            plateDataItem = m_ConveyorBelt.MoveClosestFilledPlateToCenter();
        }
        else
        {
            // get empty plate 
            plateDataItem = m_ConveyorBelt.GetClosestEdiblePlateToCenter();
        }

        // With no plate, nothing else changes: no customer, no controller, and scrolling is left
        // as it was.
        if (plateDataItem != null)
        {
            plateDataItem.LockTreat();
            // get and activate a customer
            CreativityLabCustomer customer = m_CustomerPool.GetFromPool() as CreativityLabCustomer;
            InitializeCustomer(customer);
            customer.ToggleRootTransform(true);

            // Set up Eating Particles
            InitializeEatingParticles(plateDataItem, customer);

            // set the starting position of the customer
            customer.transform.parent = m_StartAnchor;
            customer.transform.localScale = Vector3.one;

            Vector3 position = m_StartAnchor.transform.position;
            // Each new walker is pushed back in z by its index, e.g. index 2 adds 6, so walkers
            // that overlap sort consistently.
            position.z = position.z + m_CurrentWalkingDepthIndex * WALKING_DEPTH_MODIFIER;
            customer.transform.position = position;
            customer.WalkingDepth = position.z;
            // The index wraps after seven arrivals, so depths then repeat.
            m_CurrentWalkingDepthIndex = (m_CurrentWalkingDepthIndex + 1) % CUSTOMER_POOL_START_AMOUNT;

            // calculate the end position of the customer
            position = m_StartAnchor.transform.position;

            // if a berrykin is currently eating, move towards the plate that was clicked
            // otherwise, move toward the center
            if (m_ActiveEatingControllers.Count == 0)
            {
                // This matches the plate that MoveClosestFilledPlateToCenter just brought to the
                // center.
                position.x = m_ConveyorBelt.CenterPoint.position.x;
            }
            else
            {
                // Scrolling is already locked while someone eats, so the customer walks to where
                // the plate currently stands.
                position.x = plateDataItem.m_ToBeDisplayed.transform.position.x;
            }
            position += BERRYKIN_EATING_OFFSET;

            customer.MoveToPosition(position, false, OnCustomerReachedPlate);
            customer.PlayWalkingAnimation(true);

            //play SFX
            AudioManager.Instance.PlaySFX(m_BerrykinWalkInSFX, 1f);

            // assign an eating controller
            EatingController eatingController = m_EatingControllerPool.GetFromPool();
            // The controller ties the customer to the plate. OnCustomerReachedPlate and
            // OnCelebrationComplete find it again by comparing Customer.
            eatingController.Initialize(customer, plateDataItem);
            m_ActiveEatingControllers.Add(eatingController);

            // lock down controls
            m_ConveyorBelt.LockScrolling();

            // Stop hint wait 
            SingletonComponent<HintManager>.Instance.StopReminderTimer();
        }
    }
    #endregion

    #region Whistle
    /// <summary>
    /// Callback for when the whistle is done.
    /// </summary>
    private void OnWhistleDone()
    {
        // nothing to do here right now
    }
    #endregion

    #region Customer
    /// <summary>
    /// Initializes a customer with some props.
    /// </summary>
    /// <param name="customer">The customer to initialize with props.</param>
    private void InitializeCustomer(Customer customer)
    {
        // One prop per category, in the order head, face, neck, body.
        List<string> propsToSpawn = new List<string>();
        propsToSpawn.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.HEAD));
        propsToSpawn.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.FACE));
        propsToSpawn.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.NECK));
        propsToSpawn.Add(m_PropDefinition.GetNextProp(CustomerPropDefinition.ePropCategory.BODY));
        customer.Initialize(null, propsToSpawn, m_PropDefinition.AllUsedPropNames);
    }

     private void InitializeEatingParticles(PlateScrollDataItem plate, CreativityLabCustomer customer)
     {
        // If either argument is null, particle setup is skipped.
        if (plate != null && customer != null)
        { 
            customer.SetupEatingParticles(plate.GetTreatColors());
        }
     }

    /// <summary>
    /// Initializes the eating animation and assigns the Customer to the eatingController found by the coroutine
    /// </summary>
    /// <param name="customer">The customer that has just arrived</param>
    private void OnCustomerReachedPlate(Customer customer)
    {
        // A customer with no matching active controller gets no eating sequence.
        for (int i = 0; i < m_ActiveEatingControllers.Count; i++)
        {
            if (m_ActiveEatingControllers[i].Customer == customer)
            {
                // move up so they don't clip with front ite
                Vector3 customerPosition = customer.transform.position;
                customerPosition.z = EATING_DEPTH;
                customer.transform.position = customerPosition;

                // order matters
                m_ActiveEatingControllers[i].BeginEatingSequence(OnEatingComplete);
                m_ActiveEatingControllers[i].Customer.PlayEatingAnimation();
				AudioManager.Instance.PlaySFX(m_BerrykinEatingSFX);
                break;
            }
        }
    }
    
    /// <summary>
    /// Handles complete eating event from controller.
    /// </summary>
    private void OnEatingComplete(EatingController eatingController)
    {
        if (eatingController.PlateDataItem != null)
        {
            // destroy plate item
            eatingController.PlateDataItem.DestroySlottedItem();
        }

        // celebrate
        m_Confetti.Play();
        AudioManager.Instance.PlayRandomSFX(m_ConfettiSFX);

        // OnCelebrationComplete continues the flow by sending this customer off stage.
        eatingController.Customer.PlayCorrectTreatAnimation(OnCelebrationComplete);
    }

    /// <summary>
    /// Sends the customer off-screen again.
    /// Returns its eating controller to the pool
    /// </summary>
    private void OnCelebrationComplete(Customer customer)
    {
        // Matched customers come from the CreativityLabCustomer pool, so the cast result is used
        // without a null check inside the loop.
        CreativityLabCustomer creativityLabCustomer = customer as CreativityLabCustomer;

        for (int i = 0; i < m_ActiveEatingControllers.Count; i++)
        {
            if (m_ActiveEatingControllers[i].Customer == customer)
            {
                Vector3 customerPosition = creativityLabCustomer.transform.position;
                // Restores the depth recorded when the customer spawned, undoing EATING_DEPTH so
                // the walk out sorts like the walk in.
                customerPosition.z = creativityLabCustomer.WalkingDepth;
                creativityLabCustomer.transform.position = customerPosition;

                // move off stage
                Vector3 endPosition = m_EndAnchor.position;
                // The end anchor's z is replaced, so the customer does not change depth on the way
                // out.
                endPosition.z = creativityLabCustomer.transform.position.z;
                m_ActiveEatingControllers[i].Customer.PlayWalkingAnimation(true);
                m_ActiveEatingControllers[i].Customer.MoveToPosition(endPosition, false, OnCustomerReachedEnd);
				AudioManager.Instance.PlaySFX(m_BerrykinWalkOutSFX, 0.2f);


                // revert eating stuff
                m_ActiveEatingControllers[i].Reset();
                // The controller is reset before it goes back to the pool, so it no longer matches
                // this customer. The break after Remove keeps the loop from continuing over the
                // shortened list.
                m_EatingControllerPool.ReturnToPool(m_ActiveEatingControllers[i]);

                // remove from active list
                m_ActiveEatingControllers.Remove(m_ActiveEatingControllers[i]);

                // resume scrolling only when all eating controllers are done
                // so we don't skip any food
                if (m_ActiveEatingControllers.Count == 0)
                {
                    // Scrolling and hint reminders resume only when the last eater finishes.
                    m_ConveyorBelt.ResumeScrolling();

                    // reset hint wait
                    SingletonComponent<HintManager>.Instance.StartReminderTimer();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Returns the customer to the pool.
    /// </summary>
    private void OnCustomerReachedEnd(Customer customer)
    {
        // Customers go back to the pool only after reaching the end anchor, not when eating
        // finishes.
        CreativityLabCustomer creativityLabCustomer = customer as CreativityLabCustomer;
        if (creativityLabCustomer != null)
        {
            creativityLabCustomer.ToggleRootTransform(false);
            m_CustomerPool.ReturnToPool(creativityLabCustomer);
        }
    }
    #endregion

    #region GalleryItem Creation
    /// <summary>
    /// Counts a treat slotted on the conveyor.
    /// </summary>
    private void OnItemSlotted()
    {
        // This count is reported once, by OnLabClosed.
        ++m_TelemetryHelper.CurrentTreatCount;
    }

    #region Init
    /// <summary>
    /// Refills the pools when the fill timer is done
    /// </summary>
    private void OnFillTimerDone()
    {
        bool shouldRestartTimer = false;

        // refill Customer Pool
        if (m_CustomerPool.ItemsInPool.Count < CUSTOMER_POOL_START_AMOUNT)
        {
            // One item per tick. For example, an empty customer pool needs seven ticks, about 1.05
            // seconds of unpaused time.
            m_CustomerPool.PopulatePool(1);
            shouldRestartTimer = true;
        }

        // refill Eating Controller Pool
        if (m_EatingControllerPool.ItemsInPool.Count < EATING_CONTROLLER_POOL_START_AMOUNT)
        {
            m_EatingControllerPool.PopulatePool(1);
            shouldRestartTimer = true;
        }

        // restart timer if at least one pool needs refilling
        if (shouldRestartTimer)
        {
            // Once both pools reach their start amounts the timer stays stopped. Taking items from
            // a pool later does not restart it.
            m_FillTimer.Start(FILL_TIMER_TIME);
        }
    }

    /// <summary>
    /// Initializes a Customer that was just added to the pool.
    /// </summary>
    private void OnCustomerAddedToPool(Customer customer)
    {
        // New pool items are set up the same way as the base customer and stay hidden until
        // GetFromPool hands them out.
        customer.Initialize(null, m_PropDefinition.AllUsedPropNames);
        customer.ToggleRootTransform(false);
    }
    #endregion
    #endregion

    #endregion

}
