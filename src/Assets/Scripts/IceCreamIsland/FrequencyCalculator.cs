/*
 * A weighted random picker over named options. Each option's chance grows every round it is not
 * picked and drops back to its start value when it is picked. Call Initailize on each calculator
 * before ChooseNext so its step is set. ChooseNext then advances every calculator and resets the
 * winner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelraTia.Extensions;

[Serializable]
public class FrequencyCalculator
{
    #region Constants
    public const float DEFAULT_START_PROBABILITY = 0.1f;
    public const int DEFAULT_NB_CYCLES_UNTIL_FORCED = 3;
    #endregion


    #region Variables
    [SerializeField]
    private float m_StartingProbability = DEFAULT_START_PROBABILITY;
    [SerializeField]
    private int m_NbCyclesUntilForced = DEFAULT_NB_CYCLES_UNTIL_FORCED;

    private float m_Increment = 1.0f;
    private float m_CurrentProbability;
    #endregion


    #region Properties
    public float CurrentProbability
    {
        get { return m_CurrentProbability; }
        set { m_CurrentProbability = value; }
    }

    public bool IsForced
    {
        get { return m_CurrentProbability >= 1f; }
    }
    #endregion


    #region Functions
    public void Initailize()
    {
        // With the defaults (0.1 start, 3 cycles) the step is 0.9 / 3 = 0.3. The probability then
        // climbs 0.1, 0.4, 0.7 and on to about 1.0, where IsForced turns true.
        m_Increment = (1.0f - m_StartingProbability) / m_NbCyclesUntilForced;
        Reset();
    }

    public void Reset()
    {
        m_CurrentProbability = m_StartingProbability;
    }

    public void IncrementCycle()
    {
        // Clamped so it never goes past 1 or below 0.
        m_CurrentProbability = Mathf.Clamp01(m_CurrentProbability + m_Increment);
    }

    public static string ChooseNext(Dictionary<string, FrequencyCalculator> frequencies)
    {
        if (frequencies.Count == 0)
        {
            return string.Empty;
        }

        float probabilityTotal = 0;
        List<string> choices = new List<string>();
        // Sums every current probability so the roll below can be normalised, and collects the
        // options that are already forced.
        frequencies.ForEach(x =>
        {
            probabilityTotal += x.Value.CurrentProbability;
            if (x.Value.IsForced)
            {
                choices.Add(x.Key);
            }
        });

        if (choices.Count == 0)
        {
            // Roulette pick. With A at 0.1 and B at 0.3 the total is 0.4, so A covers 0 to 0.25
            // and B covers 0.25 to 1; a roll of 0.5 passes A and lands on B.
            float randomValue = UnityEngine.Random.value;

            float accumulatedProbability = 0.0f;
            foreach (string key in frequencies.Keys)
            {
                float probability = frequencies[key].CurrentProbability / probabilityTotal;
                if (randomValue <= probability + accumulatedProbability)
                {
                    choices.Add(key);
                    break;
                }
                accumulatedProbability += probability;
            }
        }

        string choice = string.Empty;
        if (choices.Count > 0)
        {
            // When several options are forced, each is equally likely. Every calculator is
            // advanced and then only the winner is reset, so the winner ends at its start value.
            choice = choices[UnityEngine.Random.Range(0, choices.Count)];
            frequencies.ForEach(x => x.Value.IncrementCycle());
            frequencies[choice].Reset();
        }
        else if (frequencies.Count > 0)
        {
            // If we get here, all frequencies were at 0. we should add logs here since we shouldn't technically be able to get in this situation.
            List<string> keys = new List<string>(frequencies.Keys);
            // This path picks a key without advancing or resetting any calculator.
            choice = keys[UnityEngine.Random.Range(0, keys.Count)];
            Debug.LogWarning("Frequency Calculator: All frequencies were at 0%. '" + choice + "' has been chosen randomly");
        }

        return choice;
    }
    #endregion
}
