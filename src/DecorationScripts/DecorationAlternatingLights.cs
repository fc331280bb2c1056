/*
 * On tap, lights one group at a time, stepping through the list a fixed number of times, then
 * turns every group off. Taps are ignored while a run is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MonoBehaviourExtensions = TelraTia.Extensions.MonoBehaviourExtensions;

public class DecorationAlternatingLights : DecorationNonAnimated
{
    [SerializeField] protected List<GameObject> m_LightGroups = new List<GameObject>();
    [SerializeField] protected float m_TimeBetweenNextLight = 0.2f;
    [SerializeField] protected int m_Iterations = 10;

    protected int m_Index;
    protected bool m_IsAnimating;


    public override bool OnButtonDown()
    {
        if (base.OnButtonDown() && !m_IsAnimating)
        {
            MonoBehaviourExtensions.StartStoppableCoroutine(this, PlayLights(), true);
            return true;
        }

        return false;
    }

    protected IEnumerator PlayLights()
    {
        m_IsAnimating = true;

        // m_Index is not reset between runs, so each run continues where the last ended. With 3
        // groups and 10 iterations the lit order is 0,1,2,0,1,2,0,1,2,0, and the next run starts
        // at 1. Null entries are skipped but still take a step.
        for (var j = 0; j < m_Iterations; j++)
        {
            for (var i = 0; i < m_LightGroups.Count; i++)
            {
                if (m_LightGroups[i] != null)
                {
                    if (i == m_Index)
                    {
                        m_LightGroups[i].SetActive(true);
                    }
                    else
                    {
                        m_LightGroups[i].SetActive(false);
                    }
                }
            }

            m_Index++;
            if (m_Index >= m_LightGroups.Count)
            {
                m_Index = 0;
            }

            yield return new WaitForSeconds(m_TimeBetweenNextLight);
        }

        // The extra wait keeps the final group lit before all of them go dark.
        yield return new WaitForSeconds(m_TimeBetweenNextLight);
        for (var j = 0; j < m_LightGroups.Count; j++)
        {
            if (m_LightGroups[j] != null)
            {
                m_LightGroups[j].SetActive(false);
            }
        }

        m_IsAnimating = false;
    }
}
