/*
 * Keeps a fixed pool of customer slots, seats queued customers in free active slots, and passes
 * slot events on to the game. Initialize must run first, because it builds every slot that
 * SetNumSlots later positions and marks active. QueueCustomer only adds to a FIFO queue. Each
 * unpaused frame, Update tries to seat the head of that queue in a random free active slot.
 * Seating a customer adds to running totals behind the average properties. Slot callbacks come
 * back here to refresh the hint requests and to decide when the "slots empty" and "all exited"
 * delegates fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotController : MonoBehaviour
{
	private const int MIN_NUM_SLOTS = 1;
	private const int MAX_NUM_SLOTS = 3;
	private const float BUFFER_BETWEEN_SLOTS = 15.0f;
	private const float SPACE_BETWEEN_LANES = 2.0f;
	
	/// <summary>
	/// Static, so it is shared by every SlotController. When false, a customer is seated only while
	/// no active slot is occupied.
	/// </summary>
	public static bool m_MoreThanOneCustomerAllowed = true;
	
	private System.Action m_OnCustomerReachedSlot;
	private System.Action<Customer> m_OnCustomerReachedEnd;
	private System.Action m_OnSlotsEmpty;
	private System.Action m_OnAllCustomersExitedSlots;
	
	[SerializeField]
	private CustomerSlot m_BaseSlot;
	[SerializeField]
	private Transform m_SlotAnchor;
	[SerializeField]
	private Transform m_CustomerStartPosition;
	[SerializeField]
	private Transform m_CustomerStopPosition;
	[SerializeField]
	private Transform m_OffscreenSlotAnchor;
	
	private List<CustomerSlot> m_Slots = new List<CustomerSlot>();
	private List<CustomerSlot> m_ActiveSlots = new List<CustomerSlot>();
	private Queue<Customer> m_CustomerQueue = new Queue<Customer>();
	private List<CustomerSlot> m_AssignationSlots = new List<CustomerSlot>();
	
	private int m_NumAssignedCustomers;
	private int m_NumCustomersReachedEnd;

	private float m_AccumulatedHeartDepletionTime;
	private int m_TotalNbMinHearts;
	private int m_TotalCustomerCount;
	
	public int AverageMinHearts
	{
		get
		{
			// Rounds up, so 7 minimum hearts over 3 customers gives 2.33, which becomes 3.
			return Mathf.CeilToInt((float)m_TotalNbMinHearts / (float)m_TotalCustomerCount);
		}
	}

	public float AverageHeartDepletionTime
	{
		get
		{
			return m_AccumulatedHeartDepletionTime / m_TotalCustomerCount;
		}
	}
	
	public System.Action OnCustomerReachedSlotDelegate
	{
		get { return m_OnCustomerReachedSlot; }
		set { m_OnCustomerReachedSlot = value; }
	}
	
	void Update()
	{
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        // Peek comes before Dequeue, so a customer who can't be seated stays at the head and is
        // tried again next frame, which keeps queue order.
        if (m_CustomerQueue.Count > 0 && AssignCustomer(m_CustomerQueue.Peek()))
		{	
			m_CustomerQueue.Dequeue();
		}
	}
	
	public void Initialize(FoodItemRequestManager foodItemRequestManager, Vector3 customerHeartTrailTarget, System.Action<int> onCustomerTreatAccepted, System.Action<Customer> onCustomerReachedEnd, System.Action onAllSlotsEmpty, System.Action onAllCustomersExitedSlots)
	{
		m_OnCustomerReachedEnd = onCustomerReachedEnd;
		m_OnSlotsEmpty = onAllSlotsEmpty;
		m_OnAllCustomersExitedSlots = onAllCustomersExitedSlots;
		
		m_AccumulatedHeartDepletionTime = 0.0f;
		m_TotalNbMinHearts = 0;
		m_TotalCustomerCount = 0;
		
		Vector3 start = m_CustomerStartPosition.position;
		Vector3 stop = m_CustomerStopPosition.position;
		// Builds MAX_NUM_SLOTS slots once and parks them offscreen, and SetNumSlots later picks
		// which ones are shown.
		for (int i = 0; i < MAX_NUM_SLOTS; i++)
		{
			CustomerSlot slot = Instantiate(m_BaseSlot);
			slot.transform.parent = m_SlotAnchor;
			
			start.z = m_CustomerStartPosition.position.z + ((i + 1) * SPACE_BETWEEN_LANES);
			// Start lanes move back as i grows, while stop lanes move forward, plus a fixed 8.
			// With 3 slots and a spacing of 2, slot 0 starts at +2 and stops at +12, slot 1 at +4
			// and +10, and slot 2 at +6 and +8.
			stop.z = m_CustomerStopPosition.position.z + (((MAX_NUM_SLOTS - (i + 1)) * SPACE_BETWEEN_LANES) + (8.0f));
			
			slot.Initialize(foodItemRequestManager, start, stop, customerHeartTrailTarget, OnCustomerReachedSlot, onCustomerTreatAccepted, OnCustomerLeftSlot, OnCustomerReachedEnd);
			
			slot.transform.position = m_OffscreenSlotAnchor.position;
			m_Slots.Add(slot);
		}
	}
	
	public void SetNumSlots(int numSlots)
	{
		m_ActiveSlots.Clear();
		
		// Clamped to 1 through the number of built slots, so SetNumSlots before Initialize leaves
		// no active slots.
		numSlots = Mathf.Clamp(numSlots, MIN_NUM_SLOTS, m_Slots.Count);
		
		for (int i = 0; i < m_Slots.Count; i++)
		{
			if (i < numSlots)
			{
				Vector3 pos = Vector3.zero;
				// Centers the row on the anchor. With 3 slots of width 10 and a buffer of 15, the
				// span is 50, so x is -25, 0 and 25 for i equal to 0, 1 and 2.
				pos.x = -(((numSlots - 1) * m_Slots[i].Width) + (numSlots - 1) * BUFFER_BETWEEN_SLOTS) / 2.0f + (i * m_Slots[i].Width + (i * BUFFER_BETWEEN_SLOTS));
				m_Slots[i].transform.localPosition = pos;
				
				m_Slots[i].SetupBubble(i);
				
				m_ActiveSlots.Add(m_Slots[i]);
			}
			else
			{
				m_Slots[i].transform.position = m_OffscreenSlotAnchor.position;
			}
		}
	}
	
	public void QueueCustomer(Customer customer)
	{
		m_CustomerQueue.Enqueue(customer);
	}
	
	public CustomerSlot GetSlotForRequest(Request request)
	{
		for (int i = 0; i < m_ActiveSlots.Count; i++)
		{
			// Only occupied slots are matched, and the first slot whose Request equals the given
			// one is returned.
			if (m_ActiveSlots[i].Customer != null && m_ActiveSlots[i].Request != null && m_ActiveSlots[i].Request == request)
			{
				return m_ActiveSlots[i];
			}
		}
		
		return null;
	}

	public CustomerSlot GetSpecialCustomerSlot()
	{
		for (int i = 0; i < m_ActiveSlots.Count; i++)
		{
			if (m_ActiveSlots[i].Customer != null && eCustomerId.SPECIAL_CUSTOMERS.Contains(m_ActiveSlots[i].Customer.CustomerData.CustomerId))
			{
				return m_ActiveSlots[i];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Returns true only when the customer was seated, which tells Update to dequeue it. A null
	/// customer is never seated, so it stays at the head of the queue.
	/// </summary>
	private bool AssignCustomer(Customer customer)
	{
		if (customer != null)
		{
			m_AssignationSlots.Clear();
			
			int numOccupiedSlots = 0;
			for (int i = 0; i < m_ActiveSlots.Count; i++)
			{
				if (m_ActiveSlots[i].Customer == null)
				{
					m_AssignationSlots.Add(m_ActiveSlots[i]);
				}
				else
				{
					numOccupiedSlots++;
				}
			}
			
			if (m_AssignationSlots.Count > 0 && (m_MoreThanOneCustomerAllowed || numOccupiedSlots == 0))
			{
				// Random.Range with int arguments excludes the maximum, so any free slot can be
				// picked.
				CustomerSlot slot = m_AssignationSlots[Random.Range(0, m_AssignationSlots.Count)];
				slot.SetCustomer(customer);
				m_NumAssignedCustomers++;
				// These totals feed AverageHeartDepletionTime and AverageMinHearts, and Initialize
				// resets them.
				m_AccumulatedHeartDepletionTime += customer.CustomerData.HeartDepletionTime;
				m_TotalNbMinHearts += customer.CustomerData.MinHearts;
				m_TotalCustomerCount++;
				return true;
			}
		}
		
		return false;
	}
	
	private void UpdateCurrentRequests()
	{
		// Lists the requests of occupied active slots only, so HintManager never gets requests
		// from empty slots.
		List<Request> requests = new List<Request>();
		for (int i = 0; i < m_ActiveSlots.Count; i++)
		{
			if (m_ActiveSlots[i].Customer != null)
			{
				requests.Add(m_ActiveSlots[i].Request);
			}
		}
		
		HintManager.Instance.UpdateActiveRequests(requests);
	}
	
	private void OnCustomerReachedSlot()
	{
		UpdateCurrentRequests();
		
		if (m_OnCustomerReachedSlot != null)
		{
			m_OnCustomerReachedSlot();
		}
	}
	
	private void OnCustomerLeftSlot()
	{
		// "Slots empty" needs both an empty queue and no customer left in any active slot.
		bool shouldFireSlotsEmptyDelegate = m_CustomerQueue.Count == 0;
		
		if (shouldFireSlotsEmptyDelegate)
		{
			List<CustomerSlot> slots = new List<CustomerSlot>(m_ActiveSlots);
			
			slots.Sort(SortByHeartsRatio);
			
			for (int i = 0; i < slots.Count; i++)
			{
				if (slots[i].Customer != null)
				{
					shouldFireSlotsEmptyDelegate = false;
				}
			}
			
			if (shouldFireSlotsEmptyDelegate && m_OnSlotsEmpty != null)
			{
				m_OnSlotsEmpty();
			}
		}
		
		UpdateCurrentRequests();
	}
	
	private void OnCustomerReachedEnd(Customer customer)
	{
		m_NumCustomersReachedEnd++;
		
		// This fires once the number of customers who reached the end catches up with the number
		// seated, and it fires before the per-customer callback.
		if (m_NumCustomersReachedEnd >= m_NumAssignedCustomers && m_OnAllCustomersExitedSlots != null)
		{
			m_OnAllCustomersExitedSlots();
		}
		
		if (m_OnCustomerReachedEnd != null)
		{
			m_OnCustomerReachedEnd(customer);
		}
	}
	
	/// <summary>
	/// Orders slots by ascending HeartsRatio, and a null on either side counts as equal.
	/// </summary>
	public static int SortByHeartsRatio(CustomerSlot a, CustomerSlot b)
	{
		if (a == null || b == null) { return 0; }
		return a.HeartsRatio.CompareTo(b.HeartsRatio);
	}
}
