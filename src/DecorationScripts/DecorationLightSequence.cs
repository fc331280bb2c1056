/*
 * Runs a light sequence as a coroutine when the decoration is pressed. Lights switch on one by
 * one, all flash off and on twice, then all turn off. m_IsAnimating blocks new presses until the
 * sequence ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecorationLightSequence : DecorationNonAnimated
{
    #region Fields
    protected bool m_IsAnimating = false;

    [SerializeField]
    protected float m_TimeBetweenNextLight = 0.1f;
    [SerializeField]
    protected float m_TimeBetweenFlashingLights = 0.2f;

    [SerializeField]
    protected List<GameObject> m_Lights = new List<GameObject>();
    #endregion

    #region Methods
    public override bool OnButtonDown()
    {
        if (base.OnButtonDown() && !m_IsAnimating)
        {
            // Started by name, so PlayLights must keep this exact name.
            StartCoroutine("PlayLights");
            return true;
        }
        return false;
    }

    protected IEnumerator PlayLights()
    {
        m_IsAnimating = true;

        for(int i = 0; i < m_Lights.Count; i++)
        {
            m_Lights[i].SetActive(true);
            yield return new WaitForSeconds(m_TimeBetweenNextLight);
        }
        yield return new WaitForSeconds(m_TimeBetweenFlashingLights);

        // Two off/on cycles. With N lights and the default timings, the whole run takes N × 0.1 +
        // 0.2 + 4 × 0.2 = N × 0.1 + 1.0 seconds.
        for(int i = 0; i < 2; i++)
        {
            for (int j = 0; j < m_Lights.Count; j++)
            {
                m_Lights[j].SetActive(false);
            }
            yield return new WaitForSeconds(m_TimeBetweenFlashingLights);
            for (int j = 0; j < m_Lights.Count; j++)
            {
                m_Lights[j].SetActive(true);
            }
            yield return new WaitForSeconds(m_TimeBetweenFlashingLights);
        }

        for (int i = 0; i < m_Lights.Count; i++)
        {
            m_Lights[i].SetActive(false);
        }

        // Cleared only at the end of the coroutine, so presses made during the run return false.
        m_IsAnimating = false;
    }
    #endregion
}
