/*
 * Runs one customer position at the counter. Initialize must run first: it wires the drop zone
 * callbacks, creates the Request, prepares the heart trails and registers with HintManager.
 * SetCustomer then walks a customer in from the start position. On arrival a request bubble
 * appears, and once it has appeared the hearts begin to deplete. A dropped treat container that
 * satisfies the request completes it, and heart trails play. When both the correct-treat animation
 * and the first heart trail have finished, the customer walks to the end position. If the hearts
 * run out, the bubble disappears and the customer leaves without being served.
 */
using TelraTia.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomerSlot : MonoBehaviour, IHintable
{
    private const float DELAY_BETWEEN_HEART_TRAILS = 0.2f;
    private const float DELAY_BUBBLE_SHOW = 1.5f;

    /// <summary>
    /// One of these is picked at random when a treat is accepted by a customer that is not a
    /// CustomerCharacter.
    /// </summary>
    private static readonly string[] SFX_ORDER_GIVEN_PATHS = new string[]
    {
        "SSCICI_IG_OderGiven_1",
        "SSCICI_IG_OderGiven_2",
        "SSCICI_IG_OderGiven_3"
    };

    private Action m_OnCustomerReachedSlot;
    private Action m_OnCustomerLeftSlot;
    private Action<Customer> m_OnCustomerReachedEnd;
    private Action<int> m_OnTreatAccepted;

    [SerializeField]
    [Header("Drop Zone")]
    private DropZone m_DropZone;

    [SerializeField]
    private HintManager.eHintPriority m_HintPriority;

    [SerializeField]
    private PolygonCollider2D m_Collider;

    [SerializeField]
    [Header("Customer")]
    private Transform m_CustomerAnchor;

    [Header("Request")]
    [SerializeField]
    private RequestBubble m_RequestBubble;

    [Header("Hearts")]
    [SerializeField]
    private HeartController m_HeartController;

    [SerializeField]
    private ProgressionTrail m_HeartTrailTemplate;

    [SerializeField]
    [Header("Particle")]
    private ParticleSystem m_ParticleSystem;

    /// <summary>
    /// Null while the slot is empty; WalkToEndPosition clears it as soon as the customer starts
    /// leaving, so drop checks and hints treat the slot as free from then on.
    /// </summary>
    private Customer m_Customer;
    private float m_Width;

    private Vector3 m_StartPosition = Vector3.zero;
    private Vector3 m_EndPosition = Vector3.zero;

    private GameObject m_CurrentTreat;
    private Request m_Request;
    private List<ProgressionTrail> m_HeartTrails = new List<ProgressionTrail>();
    private Vector3 m_HeartTrailTarget = Vector3.zero;
    /// <summary>
    /// Both of these must be true before the customer leaves; OnRequestSatisfiedByTreat resets them
    /// for each request.
    /// </summary>
    private bool m_HeartTrailDone;
    private bool m_CorrectTreatAnimationPlayed;
    /// <summary>
    /// While paused, CompleteRequest only sets m_RequestAwaitingCompletion, and
    /// ResumeRequestCompletion replays that deferred completion.
    /// </summary>
    private bool m_IsRequestCompletionPaused;
    private bool m_RequestAwaitingCompletion;

    public float Width { get { return m_Width; } }
    public Customer Customer { get { return m_Customer; } }
    public Request Request { get { return m_Request; } }
    public float HeartsRatio { get { return m_HeartController.HeartsRatio; } }
    public bool IsRequestCompletionPaused { get { return m_IsRequestCompletionPaused; } }
    public bool RequestAwaitingCompletion { get { return m_RequestAwaitingCompletion; } }
    public Vector3 HeartsWorldPosition { get { return m_HeartController.HeartsWorldPosition; } }
    public Vector3 RequestBubbleWorldPosition { get { return m_RequestBubble != null ? m_RequestBubble.transform.position : transform.position; } }
    public HintManager.eHintPriority HintPriority { get { return m_HintPriority; } }

    /// <summary>
    /// Drop zone delegates are cleared so the zone stops calling into this destroyed slot;
    /// unregistering is skipped when no HintManager instance exists.
    /// </summary>
    private void OnDestroy()
    {
        if (m_DropZone != null)
        {
            m_DropZone.OnDropZoneVerification = null;
            m_DropZone.OnItemDropped = null;
        }

        if (!SingletonComponent<HintManager>.IsInstanceNull)
        {
            SingletonComponent<HintManager>.Instance.UnregisterHintable(this);
        }
    }

    public void Initialize(FoodItemRequestManager foodItemRequestManager, Vector3 startPosition, Vector3 endPosition, Vector3 customerHeartTrailTarget,
        Action onCustomerReachedSlot, Action<int> onTreatAccepted, Action onCustomerLeftSlot, Action<Customer> onCustomerReachedEnd)
    {
        if (m_DropZone != null)
        {
            m_DropZone.OnDropZoneVerification = OnItemVerifyDropAcceptance;
            m_DropZone.OnItemDropped = OnItemDropped;
        }

        m_StartPosition = startPosition;
        m_EndPosition = endPosition;

        m_OnCustomerReachedSlot = onCustomerReachedSlot;
        m_OnCustomerLeftSlot = onCustomerLeftSlot;
        m_OnCustomerReachedEnd = onCustomerReachedEnd;
        m_OnTreatAccepted = onTreatAccepted;

        // Width is read from the collider bounds before the collider is turned off; the collider
        // stays off until ShowBubbleDelayed shows a request.
        m_Width = m_Collider.bounds.size.x;
        m_Collider.enabled = false;

        m_Request = new Request();
        m_Request.FoodItemRequestManager = foodItemRequestManager;

        m_RequestBubble.Initialize();
        m_RequestBubble.gameObject.SetActive(false);

        m_HeartController.Initialize(OnLastHeartReachedRatio, OnCustomerHeartDepleted);

        InitializeHeartTrails(customerHeartTrailTarget);

        // Uses HintManager.Instance directly, so a HintManager must already exist when Initialize
        // runs.
        SingletonComponent<HintManager>.Instance.RegisterHintable(this);
    }

    public void SetupBubble(int index)
    {
        m_RequestBubble.SetupAnchor(index);
    }

    /// <summary>
    /// A null customer is ignored. Otherwise the customer is reparented to the anchor, placed at
    /// the start position, given its heart settings from CustomerData, and sent walking to
    /// Vector3.zero, the local position OnCustomerReachedSlot snaps it to on arrival.
    /// </summary>
    public void SetCustomer(Customer customer)
    {
        if (customer != null)
        {
            m_Customer = customer;
            m_Customer.ToggleRootTransform(true);

            m_Customer.transform.parent = m_CustomerAnchor;
            m_Customer.transform.position = m_StartPosition;
            m_Customer.transform.localScale = Vector3.one;

            m_HeartController.SetCustomerHearts(customer.CustomerData.HeartDepletionTime, customer.CustomerData.MinHearts);

            m_Customer.PlayWalkingAnimation(true, null);
            m_Customer.MoveToPosition(Vector3.zero, true, OnCustomerReachedSlot);
        }
    }
    public void PauseRequestCompletion()
    {
        m_IsRequestCompletionPaused = true;
    }
    /// <summary>
    /// A completion deferred during the pause runs once here; if none was pending, only the pause
    /// flag is cleared.
    /// </summary>
    public void ResumeRequestCompletion()
    {
        m_IsRequestCompletionPaused = false;

        if (m_RequestAwaitingCompletion)
        {
            CompleteRequest();
        }
    }

    /// <summary>
    /// Skips the drop zone checks and behaves as if the correct treat had been dropped, but does
    /// nothing when the slot has no customer.
    /// </summary>
    public void AutoCompleteRequest()
    {
        if (m_Customer != null)
        {
            OnRequestSatisfiedByTreat();
        }
    }
    /// <summary>
    /// Passes zero hearts remaining, so the bubble disappears and the customer walks off; nothing
    /// happens if the slot is empty.
    /// </summary>
    public void AutoFailRequest()
    {
        OnCustomerHeartDepleted(0);
    }

    /// <summary>
    /// OnCustomerReachedSlot shows no request for customers listed in
    /// eCustomerId.SPECIAL_CUSTOMERS, so this method is the public way to show a bubble for them,
    /// after DELAY_BUBBLE_SHOW seconds.
    /// </summary>
    public void ShowBubble(Customer customer)
    {
        if (customer != null)
        {
            this.StartStoppableCoroutine(ShowBubbleDelayed(customer, DELAY_BUBBLE_SHOW));
        }
        else
        {
            Debug.LogError("No Customer Given");
        }
    }

    private void InitializeHeartTrails(Vector3 customerHeartTrailTarget)
    {
        m_HeartTrailTarget = customerHeartTrailTarget;

        // The template itself becomes trail 0, and clones with the same parent and local transform
        // are added until there are MaxNumHearts trails; for example, 3 hearts give the template
        // plus 2 clones.
        m_HeartTrails.Add(m_HeartTrailTemplate);

        while (m_HeartTrails.Count < CustomerData.MaxNumHearts)
        {
            ProgressionTrail progressionTrail = Instantiate(m_HeartTrailTemplate);
            progressionTrail.name = m_HeartTrailTemplate.name;
            progressionTrail.transform.parent = m_HeartTrailTemplate.transform.parent;
            progressionTrail.transform.localPosition = m_HeartTrailTemplate.transform.localPosition;
            progressionTrail.transform.localEulerAngles = m_HeartTrailTemplate.transform.localEulerAngles;
            progressionTrail.transform.localScale = m_HeartTrailTemplate.transform.localScale;

            m_HeartTrails.Add(progressionTrail);
        }

        ProgressionTrail firstHeartTrail = m_HeartTrails[0];
        // Only the first trail's sequence end is listened to, and it drives OnHeartTrailDone.
        firstHeartTrail.OnSequenceDone += OnHeartTrailDone;
    }

    /// <summary>
    /// When no hearts are left, the method returns without calling acceptance. Otherwise it accepts
    /// exactly when a customer is present and the item is a TreatContainer.
    /// </summary>
    private void OnItemVerifyDropAcceptance(DraggableItem draggableItem, Action<bool> acceptance)
    {
        if (m_HeartController.NumHeartsLeft < 1)
        {
            return;
        }

        acceptance?.Invoke(GetValidTreatContainer(draggableItem) != null);
    }

    /// <summary>
    /// A matching treat is removed from its parent slot, hidden and stored as m_CurrentTreat, and
    /// the drop zone is turned off. A non-matching treat plays a refusal sound and animation, and
    /// OnDragEnd returns the item.
    /// </summary>
    private void OnItemDropped(DraggableItem draggableItem)
    {
        if (m_HeartController.NumHeartsLeft < 1)
        {
            return;
        }

        TreatContainer treatContainer = GetValidTreatContainer(draggableItem);

        if (treatContainer != null)
        {
            if (m_Request.IsSatisfiedByTreat(treatContainer))
            {
                if (treatContainer.ParentSlot != null)
                {
                    treatContainer.ParentSlot.UnslotItem();
                    treatContainer.ParentSlot = null;
                }

                m_CurrentTreat = draggableItem.gameObject;
                treatContainer.DropZoneActive = false;
                m_DropZone.IsActive = false;
                m_CurrentTreat.gameObject.SetActive(false);

                OnRequestSatisfiedByTreat();
            }
            else
            {
                // The refusal sound depends on whether the customer is a CustomerCharacter.
                if (m_Customer is CustomerCharacter)
                {
                    AudioManager.Instance.PlaySFX("SSCICI_IG_SCNope");
                }
                else
                {
                    AudioManager.Instance.PlaySFX("SSCICI_IG_BerrykinNope");
                }

                m_Customer.PlayWrongTreatAnimation();
                draggableItem.OnDragEnd();
            }
        }
        else
        {
            draggableItem.OnDragEnd();
        }
    }

    /// <summary>
    /// The flags are reset before the animation starts, so values left over from an earlier request
    /// cannot make this customer leave early.
    /// </summary>
    private void OnRequestSatisfiedByTreat()
    {
        m_HeartTrailDone = false;
        m_CorrectTreatAnimationPlayed = false;

        m_Customer.PlayCorrectTreatAnimation(OnCustomerPlayedCorrectTreatAnimation);

        if (m_Customer is CustomerCharacter)
        {
            AudioManager.Instance.PlaySFX("SSCICI_IG_OderGivenSC");
        }
        else
        {
            AudioManager.Instance.PlayRandomSFX(SFX_ORDER_GIVEN_PATHS);
        }

        CompleteRequest();
    }
    /// <summary>
    /// Order matters: the request is cleared and HeartController is told before NumHeartsLeft is
    /// read for the trail loop. Trail i starts after i × 0.2 s, so 3 hearts left gives delays of 0,
    /// 0.2 and 0.4 s.
    /// </summary>
    private void CompleteRequest()
    {
        if (m_IsRequestCompletionPaused)
        {
            m_RequestAwaitingCompletion = true;
            return;
        }

        m_RequestAwaitingCompletion = false;

        m_ParticleSystem.Play();

        m_RequestBubble.Disappear();

        m_Request.ClearRequest();

        m_HeartController.RequestComplete();

        // When no trails exist, OnHeartTrailDone is called directly, so the acceptance callback
        // still fires and the customer can still leave.
        if (m_HeartTrails.Count > 0)
        {
            for (int i = 0; i < m_HeartController.NumHeartsLeft; i++)
            {
                m_HeartTrails[i].PlayTrailSequence(m_HeartTrailTarget, i * DELAY_BETWEEN_HEART_TRAILS, i);
            }
        }
        else
        {
            OnHeartTrailDone();
        }
    }
    /// <summary>
    /// Returns the item as a TreatContainer only when a customer occupies the slot; otherwise, or
    /// for any other draggable type, it returns null.
    /// </summary>
    private TreatContainer GetValidTreatContainer(DraggableItem draggableItem)
    {
        if (m_Customer != null)
        {
            TreatContainer treatContainer = draggableItem as TreatContainer;

            if (treatContainer != null)
            {
                return treatContainer;
            }
        }

        return null;
    }

    /// <summary>
    /// The customer is moved to the drop zone's outline layer and the zone is activated. Special
    /// customers get no automatic request, and idle animation starts at MaxNumHearts because the
    /// hearts are still full.
    /// </summary>
    private void OnCustomerReachedSlot(Customer customer)
    {
        if (customer != null)
        {
            m_CustomerAnchor.gameObject.ChangeLayersRecursively(m_DropZone.OutlineLayer);
            m_DropZone.IsActive = true;

            if (!eCustomerId.SPECIAL_CUSTOMERS.Contains(customer.CustomerData.CustomerId))
            {
                SetCustomerRequest(customer);
            }

            customer.transform.localPosition = Vector3.zero;
            customer.UpdateIdleAnimation(CustomerData.MaxNumHearts);

            m_OnCustomerReachedSlot?.Invoke();
        }
    }

    private void SetCustomerRequest(Customer customer)
    {
        this.StartStoppableCoroutine(ShowBubbleDelayed(customer, 0f));
    }
    /// <summary>
    /// Hearts start depleting only once the bubble has appeared, so the walk-in and any bubble
    /// delay cost no hearts.
    /// </summary>
    private void OnBubbleAppeared()
    {
        m_HeartController.StartDepletingHearts();
    }

    private void OnCustomerPlayedCorrectTreatAnimation(Customer customer)
    {
        m_CorrectTreatAnimationPlayed = true;
        TryWalkToEndPosition();
    }
    private void OnHeartTrailDone()
    {
        m_HeartTrailDone = true;
        m_OnTreatAccepted?.Invoke(m_HeartController.NumHeartsLeft);
        TryWalkToEndPosition();
    }
    /// <summary>
    /// Called from both completion paths; whichever of the animation and the heart trail finishes
    /// second sends the customer away.
    /// </summary>
    private void TryWalkToEndPosition()
    {
        if (m_Customer != null && m_HeartTrailDone && m_CorrectTreatAnimationPlayed)
        {
            WalkToEndPosition(true, m_CurrentTreat);
        }
    }
    /// <summary>
    /// Layers are reset to Default and the collider is turned off. The customer's z is matched to
    /// the end position before moving. The customer and treat references are cleared right away, so
    /// m_OnCustomerLeftSlot reports a free slot while the customer is still walking; the customer
    /// itself comes back later through OnCustomerReachedEnd.
    /// </summary>
    private void WalkToEndPosition(bool isHappy, GameObject treat)
    {
        m_CustomerAnchor.gameObject.ChangeLayersRecursively("Default");

        m_Collider.enabled = false;

        Vector3 customerPosition = m_Customer.transform.position;
        customerPosition.z = m_EndPosition.z;
        m_Customer.transform.position = customerPosition;

        m_Customer.PlayWalkingAnimation(isHappy, treat);
        m_Customer.MoveToPosition(m_EndPosition, false, OnCustomerReachedEnd);
        m_Customer = null;
        m_CurrentTreat = null;

        m_OnCustomerLeftSlot?.Invoke();
    }
    private void OnCustomerReachedEnd(Customer customer)
    {
        m_OnCustomerReachedEnd?.Invoke(customer);
    }
    private void OnLastHeartReachedRatio()
    {
        m_RequestBubble.StartPulsing();

        if (m_Customer != null)
        {
            m_Customer.PlaySadAnimation();
        }
    }
    /// <summary>
    /// At zero hearts the request is cleared and the customer leaves after the bubble has
    /// disappeared; above zero, only the idle animation is updated to the remaining heart count.
    /// </summary>
    private void OnCustomerHeartDepleted(int numHeartsRemaining)
    {
        if (m_Customer != null)
        {
            if (numHeartsRemaining == 0)
            {
                m_RequestBubble.Disappear(OnBubbleDisappeared);
                m_Request.ClearRequest();
            }
            else
            {
                m_Customer.UpdateIdleAnimation(numHeartsRemaining);
            }
        }
    }
    /// <summary>
    /// With no treat stored the customer walks off unhappy; with a treat it walks off happy
    /// carrying it.
    /// </summary>
    private void OnBubbleDisappeared()
    {
        m_RequestBubble.gameObject.SetActive(false);

        if (m_CurrentTreat == null)
        {
            WalkToEndPosition(false, null);
        }
        else
        {
            WalkToEndPosition(true, m_CurrentTreat);
        }
    }
    /// <summary>
    /// Builds the request and its visual from the customer's CustomerData, shows the bubble with
    /// OnBubbleAppeared as its callback, and turns the collider back on.
    /// </summary>
    private IEnumerator ShowBubbleDelayed(Customer customer, float delay)
    {
        yield return new WaitForSeconds(delay);

        CustomerRequest customerRequest = customer.CustomerData.Request;
        m_Request.CreateRequest(customerRequest.TreatType, customerRequest.RequestItems);

        m_Request.BuildTreatVisual();

        m_RequestBubble.gameObject.SetActive(true);
        m_RequestBubble.SetTreat(m_Request.RequestVisual, OnBubbleAppeared, gameObject);

        m_Collider.enabled = true;
    }
    /// <summary>
    /// The outline is shown only while a customer is present and the hinted item is a treat
    /// container holding at least one food item.
    /// </summary>
    public virtual void PlayDropZoneHint(TouchableItem item)
    {
        if (m_Customer != null && item is TreatContainer && (item as TreatContainer).FoodItems.Count > 0)
        {
            m_DropZone.ToggleOutlineVisibility(true);
        }
    }
    public virtual void StopDropZoneHint(TouchableItem item)
    {
        m_DropZone.ToggleOutlineVisibility(false);
    }
    /// <summary>
    /// Always returns false; this slot has no reminder hint.
    /// </summary>
    public virtual bool PlayReminderHint()
    {
        return false;
    }
    public virtual void StopReminderHint()
    {

    }
}
