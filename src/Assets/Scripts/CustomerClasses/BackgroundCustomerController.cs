/*
 * Runs a timed loop that asks its owner for a background customer whenever fewer wanders are in
 * use than the star-based cap, and gives each supplied customer a free BackgroundWander from the
 * serialized pool. Inititalize must come first: it computes the cap, stores both callbacks and
 * starts the spawn timer, which Update advances only while unpaused. Wanders move from the
 * available list to the in-use list in SetCustomer and back in OnWanderComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BackgroundCustomerController : MonoBehaviour
{
    private const string MAX_NUMB_BACKGROUND_CUSTOMERS_KEY = "MaxBackgroundCustomers";
    private const int DEFAULT_MAX_NUM_BACKGROUND_CUSTOMERS = 5;
    private const string NUM_LEVELS_NEW_BACKGROUND_CUSTOMER_KEY = "NumLevelsForNewBackgroundCustomer";
    private const int DEFAULT_NUM_LEVELS_NEW_BACKGROUND_CUSTOMER = 2;

    [SerializeField]
    private List<BackgroundWander> m_Wanders;
    [SerializeField]
    private MinMaxFloat m_MinMaxSpawnTime;

    private int m_MaxNumBackgroundCharacters;

    private List<BackgroundWander> m_WandersInUse = new List<BackgroundWander>();
	private List<BackgroundWander> m_WandersAvailable = new List<BackgroundWander>();
    private Timer m_SpawnTimer = new Timer(0);

    private System.Action<Customer> m_OnCustomerDoneWandering;
    private System.Action m_OnSpawnTimerComplete;

    private void Update()
    {
	if (PauseManager.Instance.IsPaused)
	{
	    return;
	}
	m_SpawnTimer.Update();
    }

    public void Inititalize(eCharacterId characterId, System.Action onSpawnTimerComplete, System.Action<Customer> onCustomerDoneWandering)
    {
		m_MaxNumBackgroundCharacters = GetNumberOfBackgroundCustomers(characterId);
		// A cap of zero or less leaves the timer unstarted, so no customers are ever requested.
		if (m_MaxNumBackgroundCharacters <= 0)
		{
			return;
		}

		m_OnSpawnTimerComplete = onSpawnTimerComplete;
	m_OnCustomerDoneWandering = onCustomerDoneWandering;

	m_SpawnTimer.m_OnDone = OnSpawnTimerComplete;
	m_SpawnTimer.Start(m_MinMaxSpawnTime.GetRandomValue());

	m_WandersAvailable = m_Wanders;
    }

    public void SetCustomer(Customer customer)
    {
		// With no free wander the customer is not placed anywhere.
		if (m_WandersAvailable.Count > 0)
		{
			BackgroundWander wander = m_WandersAvailable[UnityEngine.Random.Range(0, m_WandersAvailable.Count)];
			wander.transform.localPosition = Vector3.zero;

			m_WandersAvailable.Remove(wander);
			m_WandersInUse.Add(wander);

			wander.Initialize(customer, OnWanderComplete);
		}
    }

	public static int GetNumberOfBackgroundCustomers(eCharacterId characterId)
	{
		int levelsPerTier = ConfigurationManager.Instance.GetIntValue(NUM_LEVELS_NEW_BACKGROUND_CUSTOMER_KEY, DEFAULT_NUM_LEVELS_NEW_BACKGROUND_CUSTOMER);
		// A tier size of zero is forced to one so the division cannot divide by zero. Example: 7
		// stars with the default 2 per tier gives 3, and Mathf.Min with the default cap 5 returns
		// 3.
		if (levelsPerTier == 0)
		{
			levelsPerTier = 1;
		}

        int numberByStars = AchievementManager.Instance.GetNumberOfStars(characterId) / levelsPerTier;
		int maxAllowed = ConfigurationManager.Instance.GetIntValue(MAX_NUMB_BACKGROUND_CUSTOMERS_KEY, DEFAULT_MAX_NUM_BACKGROUND_CUSTOMERS);
		int numToReturn = Mathf.Min(numberByStars, maxAllowed);

		return numToReturn;
	}

    private void OnSpawnTimerComplete()
    {
	if (m_WandersInUse.Count < m_MaxNumBackgroundCharacters)
	{
		if (m_OnSpawnTimerComplete != null)
		{
			m_OnSpawnTimerComplete();
		}
	}
	// The timer restarts with a new random delay either way, so the check repeats until a slot
	// frees up.
	m_SpawnTimer.Start(m_MinMaxSpawnTime.GetRandomValue());
    }

    private void OnWanderComplete(BackgroundWander bgWander)
    {
		// Only wanders this controller placed return to the pool, but the customer is reported
		// done either way.
		if (m_WandersInUse.Contains(bgWander))
		{
			m_WandersAvailable.Add(bgWander);
			m_WandersInUse.Remove(bgWander);
		}
		if (m_OnCustomerDoneWandering != null)
		{
			m_OnCustomerDoneWandering(bgWander.Customer);
		}
    }
}
