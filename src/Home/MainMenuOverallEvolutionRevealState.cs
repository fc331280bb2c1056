/*
 * Plays the world-wide evolution reveal for the number of monuments unlocked, along with its
 * matching ambient sound. The state finishes when there is nothing to reveal, or once OnRevealDone
 * has been called for each evolution group counted at the start.
 */
using UnityEngine;
using System;

public class MainMenuOverallEvolutionRevealState : MainMenuState
{
    protected int m_NumberOfGroups;

    protected int m_NumberOfGroupsCompleted;

    public override void OnBegin()
    {
        base.OnBegin();

        if(m_MainMenuContext.CurrentMonumentReveal.Count <= 0)
        {
            IsDone = true;
        }
        else
        {    
            //pause ambush voice clip if playing
            m_MainMenuContext.MainMenu.StopVOTimer();

            m_NumberOfGroups = m_MainMenuContext.MainMenu.WorldMapEvolutionGroups.Count;
            StartReveal();
        }
    }

    private void StartReveal()
    {
        if (m_MainMenuContext.MainMenu.WorldMapEvolutionGroups.Count > 0)
        {

            m_MainMenuContext.MainMenu.UpdateOverallProgression(AchievementManager.Instance.GetNumberOfMonumentsUnlocked(), true, OnRevealDone);
            m_MainMenuContext.PlayCorrectAmbSFX(AchievementManager.Instance.GetNumberOfMonumentsUnlocked(), true);
        }
        else
        {
            m_IsDone = true;
        }
    }

    private void OnRevealDone()
    {
        // With three groups, for example, the state ends on the third callback; later calls only
        // set done again.
        m_NumberOfGroupsCompleted++;
        if (m_NumberOfGroupsCompleted >= m_NumberOfGroups)
        {
            m_IsDone = true;
        }
    }
}
