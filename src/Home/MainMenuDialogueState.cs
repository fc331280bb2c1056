/*
 * Plays, in order, the monument dialogue cutscene for each entry in CurrentMonumentReveal that has
 * not been played and has a dialogue asset, then marks the state done. Cutscenes start through the
 * flow manager as an additive scene, and ResumeState re-enters the same loop when control returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuDialogueState : MainMenuState
{
    const string DIALOGUE_OBJECT_FORMAT = "Monument{0}";

    DialogueObject m_DialogueObject;
    /// <summary>
    /// Not advanced when a cutscene starts, so on resume the same entry is checked again. It is
    /// passed over only once it reports as played or has no asset.
    /// </summary>
    int m_CurrentDialogueIndex;

    public override void OnBegin()
    {
        base.OnBegin();

        PlayNextDialogue();
    }

    public override void ResumeState()
    {
        base.ResumeState();

        PlayNextDialogue();
    }

    private void PlayNextDialogue()
    {
        if (m_CurrentDialogueIndex >= m_MainMenuContext.CurrentMonumentReveal.Count)
        {
            m_IsDone = true;
            return;
        }

        m_MainMenuContext.MainMenu.StopVOTimer();

        // Monument number 3 gives "Monument3". That name is used both for the played check and as
        // the asset name under the payoff character's folder.
        string dialogueCharacterString = string.Format(DIALOGUE_OBJECT_FORMAT, AchievementManager.Instance.GetMonumentNumber(m_MainMenuContext.MainMenu.CharacterPayOffId, m_MainMenuContext.CurrentMonumentReveal[m_CurrentDialogueIndex]));

        if(!AchievementManager.Instance.HasPlayedDialogue(m_MainMenuContext.MainMenu.CharacterPayOffId, dialogueCharacterString))
        {
            m_DialogueObject = Resources.Load<DialogueObject>(string.Format("Gameplay/ScriptableObjects/DialogueObjects/{0}/{1}", m_MainMenuContext.MainMenu.CharacterPayOffId, dialogueCharacterString));

            if (m_DialogueObject != null)
            {
                Dictionary<string, object> dialoguePair = new Dictionary<string, object> { { "DialogueCharacter", m_MainMenuContext.MainMenu.CharacterPayOffId }, { "DialogueObject", m_DialogueObject } };
                FlowManager.Instance.TriggerAction("GO_TO_DIALOGUE_CUTSCENE", dialoguePair, null, LoadSceneMode.Additive);
            }
            else
            {
                m_CurrentDialogueIndex++;
                PlayNextDialogue();
            }
        }
        else
        {
            m_CurrentDialogueIndex++;
            PlayNextDialogue();
        }
    }
}
