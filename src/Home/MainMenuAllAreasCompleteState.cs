/*
 * Main menu step that plays a one-time payoff cutscene once every level is complete. OnBegin
 * checks a saved flag and the completed-level count. If the cutscene is due, StartCutScene saves
 * the flag, loads the character's dialogue asset and hands it to the flow manager; otherwise the
 * state ends. On resume, ResumeState sends a once-only completion telemetry event and, if stars
 * are missing, fires an event whose callback ends the state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuAllAreasCompleteState : MainMenuState 
{
	const string DIALOGUE_ID = "AllAreasComplete";
	const int NUMBER_OF_STARS_PER_LEVEL = 3;
	DialogueObject m_DialogueObject;

	public override void OnBegin()
	{
		base.OnBegin ();

		// if the payoff hasn't played yet and every level is complete, start the cutscene.
		if (SaveManager.Instance.Load("AllAreasCompletePayOff", false) == false && 
			AchievementManager.Instance.GetNumLevelsCompleted () == AchievementManager.Instance.GetNumberOfLevels())
		{
			StartCutScene ();
			m_MainMenuContext.MainMenu.StopVOTimer (); 

		}
		else // otherwise complete the state
		{
			IsDone = true;
		}
	}

	public override void ResumeState()
	{
		base.ResumeState ();
		// A saved flag named after the event keeps this telemetry from being sent more than once.
		if(SaveManager.Instance.Load (Telemetry.eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED.ToString (), false) == false)
		{
			SaveManager.Instance.Save (Telemetry.eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED.ToString (), true);
			Telemetry.SendTelemetryEvent (Telemetry.eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED);
		}

		// if we don't have all the stars, we need to go to that
		if (AchievementManager.Instance.GetNumberOfStars () != AchievementManager.Instance.GetNumberOfLevels () * NUMBER_OF_STARS_PER_LEVEL) 
		{
			// set this so we don't mention any gems again
			m_MainMenuContext.MainMenu.SkipMarketing = true;
			GameEvents.Fire (GameEvent.OnMainMenuAreasCompleteNeedStars,this, new System.Action<TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource>(FinshState));
		} 
		else
		{
			IsDone = true;
		}
	}

	void FinshState(TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource vo)
	{
		IsDone = true;
	}

	void StartCutScene()
	{
		// The payoff flag is saved before the dialogue checks, so the cutscene is not attempted
		// again even when its asset fails to load.
		SaveManager.Instance.Save ("AllAreasCompletePayOff", true);

		if (! AchievementManager.Instance.HasPlayedDialogue(m_MainMenuContext.DefaultCharacterToShow, DIALOGUE_ID))
		{
			m_DialogueObject = Resources.Load<DialogueObject> (string.Format ("Gameplay/ScriptableObjects/DialogueObjects/{0}/{1}",m_MainMenuContext.DefaultCharacterToShow,DIALOGUE_ID));

			var parms = new Dictionary<string,object> ();
			if (m_DialogueObject != null) {
				parms.Add ("DialogueCharacter", m_MainMenuContext.DefaultCharacterToShow);
				parms.Add ("DialogueObject", m_DialogueObject);
				FlowManager.Instance.TriggerAction ("GO_TO_DIALOGUE_CUTSCENE", parms);
			} else {
				Debug.LogError ("No CutScene");
				IsDone = true;
			}

		}
		else
		{
	 		Debug.LogError ("CutScene already played");
			IsDone = true;
		}
	}
}
