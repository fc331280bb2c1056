/*
 * Opens a character's submap and, on a first visit or while the garage purchase refresh is unseen,
 * plays a camera scroll over the map. It waits for any playing voiceover to end, polling in
 * UpdateState, before SetUpSubMap chooses a case from the saved flags. A first visit saves the
 * intro state, starts the dialogue cutscene and scrolls from the end node back to the truck, while
 * a pending refresh alone scrolls to the garage node, unlocks it, then scrolls on to the truck.
 * With both flags already seen, it only plays a circle transition and ends.
 */
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SubMapIntroScrollState : SubMapState
{
	public const string DIALOGUE_ID = "Level1";

	private const float INTRO_DELAY = 0.75f;
	private const float TOTAL_SCROLL_TIME = 7f;
	private const float HINT_DELAY = 1f;

	private DialogueObject m_DialogueObject;

	/// <summary>
	/// Captured in SetUpSubMap and shared by both scroll steps to compute their durations.
	/// </summary>
	private Vector3 m_StartPosition = Vector3.zero;
	private Vector3 m_EndNodePosition = Vector3.zero;
	private Vector3 m_GarageNodePosition = Vector3.zero;

	/// <summary>
	/// Read from the save before IntroSequence overwrites it, so ScrollToStart still sees the value
	/// at entry.
	/// </summary>
	private bool m_IntroSeen;
	private bool m_ShowPurchaseRefresh;

	/// <summary>
	/// Makes sure SetUpSubMap runs only once, from OnBegin or from UpdateState.
	/// </summary>
	private bool m_TransitionVoDone;

	public override void OnBegin()
	{
		base.OnBegin();

		m_SubMapContext.InIntro = false;
		m_SubMapContext.SubMap.StopHintTimer();
		m_SubMapContext.SubMap.HandleTouches = false;

		m_SubMapContext.SubMap.UIManager.EnableStarCounterButton(false);

		m_TransitionVoDone = false;
		if (!SingletonComponent<VoiceoverManager>.Instance.IsPlaying)
		{
			m_TransitionVoDone = true;
			SetUpSubMap();
		}
	}

	public override void UpdateState()
	{
		// Checked every frame, skipping while paused, until the voiceover stops.
		if (!PauseManager.Instance.IsPaused && !SingletonComponent<VoiceoverManager>.Instance.IsPlaying && !m_TransitionVoDone)
		{
			m_TransitionVoDone = true;
			SetUpSubMap();
		}
	}

	private void SetUpSubMap()
	{
		GameEvents.Fire(GameEvent.OnSubMapOpened, this, m_SubMapContext.SubMap.Character);

		m_IntroSeen = SaveManager.Instance.GetSubMapIntroSeen(m_SubMapContext.SubMap.Character);
		m_ShowPurchaseRefresh = !SaveManager.Instance.GetSubMapPurchaseRefreshSeen(m_SubMapContext.SubMap.Character);

		if (!m_IntroSeen || m_ShowPurchaseRefresh)
		{
			m_StartPosition = m_SubMapContext.SubMap.Truck.transform.position;
			m_EndNodePosition = m_SubMapContext.SubMap.NodeManager.GetEndNodePosition();
			m_GarageNodePosition = m_SubMapContext.SubMap.Progression.ActiveGarageNode.transform.position;

			m_SubMapContext.DisplayUI(false, true);
			m_SubMapContext.SubMap.TruckManager.Reset();

			// The camera is zoomed and snapped to the end node, so each scroll path starts there.
			CameraManager.Instance.MainCamera.orthographicSize = 415f;
			m_SubMapContext.SubMap.Scroller.SnapCameraToPos(m_EndNodePosition);

			if (!m_IntroSeen)
			{
				m_SubMapContext.SubMap.Progression.UpdateProgression(SubMapProgression.eProgressionState.REVEAL_FIRST);
				StartCoroutine(IntroSequence());
				// On a first visit with the refresh also pending, the garage icon is enabled and
				// the refresh is saved as seen at once, so no separate garage scroll happens.
				if (m_ShowPurchaseRefresh)
				{
					GarageLevelIcon garageLevelIcon = m_SubMapContext.SubMap.Progression.ActiveGarageNode.LevelIcon as GarageLevelIcon;
					if (garageLevelIcon != null)
					{
						garageLevelIcon.SetEnabled(true, false);

						SaveManager.Instance.SetSubMapPurchaseRefreshSeen(m_SubMapContext.SubMap.Character, true);
						SaveManager.Instance.Save();
					}
				}
			}
			else if (m_ShowPurchaseRefresh)
			{
				SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(ScrollToGarage);
			}
		}
		else
		{
			CircleTransitionManager.Parameters circleParameters = new CircleTransitionManager.Parameters();
			// The circle opens at the last played node, given relative to the camera.
			circleParameters.Origin = m_SubMapContext.SubMap.GetLastPlayedNodePosition() - CameraManager.Instance.MainCamera.transform.position;
			SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(circleParameters, null);

			m_IsDone = true;
		}
	}

	private IEnumerator IntroSequence()
	{
		m_SubMapContext.InIntro = true;

		// Level 0 is reset to TO_DO and saved as the last played level, together with the intro
		// flag.
		AchievementManager.Instance.SetPreviousLevelState(m_SubMapContext.SubMap.Character, MapNode.eLevelType.NORMAL, 0, LevelIcon.eLevelState.TO_DO);
		AchievementManager.Instance.OnSubMapUpdated();

		SaveManager.Instance.SetSubMapIntroSeen(m_SubMapContext.SubMap.Character, true);
		SaveManager.Instance.SetLastPlayedLevel(m_SubMapContext.SubMap.Character, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 0));
		SaveManager.Instance.Save();

		// The dialogue is loaded only if it has not been played; otherwise m_DialogueObject stays
		// null and the else branch logs an error.
		if (!AchievementManager.Instance.HasPlayedDialogue(m_SubMapContext.SubMap.Character, DIALOGUE_ID))
		{
			m_DialogueObject = Resources.Load<DialogueObject>(string.Format("Gameplay/ScriptableObjects/DialogueObjects/{0}/{1}", m_SubMapContext.SubMap.Character, DIALOGUE_ID));
		}

		yield return new WaitForSeconds(INTRO_DELAY);

		SingletonComponent<CircleTransitionManager>.Instance.ShowScreen(ScrollToStart);
		if (m_DialogueObject != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("DialogueCharacter", m_SubMapContext.SubMap.Character);
			parameters.Add("DialogueObject", m_DialogueObject);
			parameters.Add("UseBlur", false);

			// The cutscene scene is loaded additively, so the submap stays loaded beneath it.
			FlowManager.Instance.TriggerAction("GO_TO_DIALOGUE_CUTSCENE", parameters, null, LoadSceneMode.Additive);
		}
		else
		{
			Debug.LogError("No CutScene");
		}
	}

	private void ScrollToGarage()
	{
		// The scroll time is a share of TOTAL_SCROLL_TIME by x distance: with the truck at x 0,
		// the end node at 1000 and the garage at 600, (1000 - 600) / 1000 * 7 gives 2.8 seconds.
		float delay = TOTAL_SCROLL_TIME * ((m_EndNodePosition.x - m_GarageNodePosition.x) / (m_EndNodePosition.x - m_StartPosition.x));
		m_SubMapContext.SubMap.Scroller.ScrollTo(m_GarageNodePosition, delay, iTween.EaseType.easeInOutQuad, () => { UpdateGarage(); }, gameObject);
	}

	private void UpdateGarage()
	{
		GarageLevelIcon garageLevelIcon = m_SubMapContext.SubMap.Progression.ActiveGarageNode.LevelIcon as GarageLevelIcon;
		if (garageLevelIcon != null)
		{
			// The saved flag is checked again: if still unseen it is set and the icon plays its
			// unlock, otherwise it pulses, and ScrollToStart follows either way.
			if (!SaveManager.Instance.GetSubMapPurchaseRefreshSeen(m_SubMapContext.SubMap.Character))
			{
				SaveManager.Instance.SetSubMapPurchaseRefreshSeen(m_SubMapContext.SubMap.Character, true);
				SaveManager.Instance.Save();

				garageLevelIcon.Unlock(ScrollToStart);
			}
			else
			{
				garageLevelIcon.Pulse(ScrollToStart);
			}
		}
		else
		{
			ScrollToStart();
		}
	}

	private void ScrollToStart()
	{
		// Starts from the garage after a refresh-only scroll, or from the end node otherwise; with
		// the numbers above, 600 / 1000 * 7 gives 4.2 seconds, and from the end node the full 7.
		Vector3 endPosition = m_IntroSeen && m_ShowPurchaseRefresh ? m_GarageNodePosition : m_EndNodePosition;
		float delay = TOTAL_SCROLL_TIME * ((endPosition.x - m_StartPosition.x) / (m_EndNodePosition.x - m_StartPosition.x));
		m_SubMapContext.SubMap.Scroller.ScrollTo(m_StartPosition, delay, iTween.EaseType.easeInOutQuad, () => { RevealDone(); }, gameObject);
	}

	private void RevealDone()
	{
		m_IsDone = true;
	}

	private void OnVODone(VoiceoverResource vo)
	{
		// STRAWBERRY uses the timer's default, while every other character passes 5 seconds.
		if (m_SubMapContext.SubMap.Character == eCharacterId.STRAWBERRY)
		{
			m_SubMapContext.SubMap.StartVOTimer();
		}
		else
		{
			m_SubMapContext.SubMap.StartVOTimer(5.0f);
		}
	}
}
