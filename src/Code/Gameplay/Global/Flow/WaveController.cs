/*
 * Feeds a level's waves to its caller one customer at a time: waves are queued at Initialize,
 * SetNextWave dequeues one and returns its MaxCustomers, and StartWave releases each customer
 * either at once or when its own timer ends. The caller must call SetNextWave before StartWave,
 * and must drive Update every frame for delayed customers to arrive.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WaveController
{
    private const string TIME_BETWEEN_CUSTOMER_FACTOR_KEY = "TimeBetweenCustomersFactor";

    private Action<CustomerData> m_OnCustomerTimerComplete;
    private Action m_OnAllWavesComplete;

    private CustomerWave m_CurrentWave;
    private int m_CurrentCustomerCount;

    private Queue<CustomerWave> m_CustomerWaves = new Queue<CustomerWave>();
    private List<Timer> m_CustomerTimers = new List<Timer>();
    /// <summary>
    /// Multiplier on every customer delay, read from configuration; a Delay of 2 with a factor of
    /// 1.5 waits 3 seconds.
    /// </summary>
    private float m_TimeBetweenCustomersFactor = 1f;

    /// <summary>
    /// Counts dispatched customers, not served ones: true once every customer of the wave has been
    /// released, or when there is no current wave.
    /// </summary>
    public bool IsWaveComplete { get { return m_CurrentWave == null || m_CurrentCustomerCount == m_CurrentWave.Customers.Length; } }

    public void Update()
    {
        for ( int i = 0; i < m_CustomerTimers.Count; i++ )
        {
            m_CustomerTimers[i].Update();
        }
    }

    public void Initialize( CustomerWave[] customerWaves, Action<CustomerData> onCustomerTimerComplete, Action onAllWavesComplete )
    {
        // Waves are appended behind any already queued.
        for( int i = 0; i < customerWaves.Length; i++ )
        {
            m_CustomerWaves.Enqueue( customerWaves[i] );
        }

        m_OnCustomerTimerComplete = onCustomerTimerComplete;

        m_OnAllWavesComplete = onAllWavesComplete;

        m_TimeBetweenCustomersFactor = ConfigurationManager.Instance.GetFloatValue( TIME_BETWEEN_CUSTOMER_FACTOR_KEY, m_TimeBetweenCustomersFactor );
    }

    public int SetNextWave()
    {
        int maxCustomers = 0;
        if( m_CustomerWaves.Count > 0 )
        {
            m_CurrentWave = m_CustomerWaves.Dequeue();
            maxCustomers = m_CurrentWave.MaxCustomers;
        }
        else
        {
            m_CurrentWave = null;
        }
        return maxCustomers;
    }

    public void StartWave()
    {
        if( m_CurrentWave != null )
        {
            m_CurrentCustomerCount = 0;
            // Timers from the previous wave are dropped here and are no longer updated.
            m_CustomerTimers.Clear();

            for( int i = 0; i < m_CurrentWave.Customers.Length; i++ )
            {
                if( m_CurrentWave.Customers[i].Delay > 0f )
                {
                    Timer newTimer = new Timer( m_CurrentWave.Customers[i].Delay * m_TimeBetweenCustomersFactor );
                    // Copying into a local gives each lambda its own customer; capturing i would
                    // read it after the loop ends, when it equals Customers.Length.
                    CustomerData customer = m_CurrentWave.Customers[i];
                    newTimer.m_OnDone = () => OnCustomerDelayComplete( customer );
                    newTimer.Start();
                    m_CustomerTimers.Add( newTimer );
                }
                else
                {
                    // A customer with no positive delay is released synchronously inside
                    // StartWave.
                    OnCustomerDelayComplete( m_CurrentWave.Customers[i] );
                }
            }
        }
        else
        {
            // Reached when there is no current wave, as after SetNextWave finds the queue empty.
            OnAllWavesCompleted();
        }
    }

    public void StartSpecialEventWave( CustomerData[] customers, int nbSlots )
    {
        m_CurrentWave = new CustomerWave( "Special Event", nbSlots, customers );
        StartWave();
    }

    public void StopWaves()
    {
        for ( int i = 0; i < m_CustomerTimers.Count; i++ )
        {
            m_CustomerTimers[i].Stop();
        }
    }

    private void OnCustomerDelayComplete( CustomerData customer )
    {
        if( m_OnCustomerTimerComplete != null )
        {
            m_OnCustomerTimerComplete( customer );
        }
        // Incremented after the callback, so the caller still sees this customer as pending while
        // handling it.
        m_CurrentCustomerCount++;
    }

    private void OnAllWavesCompleted()
    {
        if( m_OnAllWavesComplete != null )
        {
            m_OnAllWavesComplete();
        }
    }
}
