using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Main menu all stars collected state.
/// Plays a cut scene only the first time the player completes all the levels with 3 stars each.
/// </summary>
public class MainMenuAllStarsCollectedState : MainMenuState
{
	private const string DIALOGUE_ID = "AllStarsCollected";

	#region Fields
	[SerializeField]
	protected ParticleSystem[] m_FireworkParticles; // Firework Particle System.
	[SerializeField]
	protected ParticleSystem[] m_SparkleParticles; // Spakle Particle System.

	[SerializeField]
	private AudioClip m_UltimatePayOffJingle;  // Jingle when the player complete everything.

	[SerializeField]
	private AudioClip m_FireworkSFX; // SFX for firework.

	protected float m_FireworkTimerReset;
	protected int m_Index;

	protected bool m_Sparkle;

	protected bool m_CutscenePlayed;

	[SerializeField]
	private float m_TimerForFirework = 5f; // Duration of Firework

	[SerializeField]
	private float m_TimerForSparkle = 5f; // Duration of Spakle

	private DialogueObject m_DialogueObject;
	#endregion

	#region MonoBehavior Functions and Overrides
    /// <summary>
    /// Called when this state has been made the current state.
    /// </summary>
    public override void OnBegin()
    {
		base.OnBegin();

		// Only play this one time.
		if(!SaveManager.Instance.Load(DIALOGUE_ID, false) && (AchievementManager.Instance.GetNumberOfStars() == (AchievementManager.Instance.GetNumberOfLevels()*3)))
		{
			m_MainMenuContext.MainMenu.StopVOTimer();

			// Now play the first time ever celebration
			AudioManager.Instance.PlayJingle(m_UltimatePayOffJingle);

			// Check to see if we need to play the all stars cutscene
			// Yes it will only play once.
			StartCutScene();
		}
		else
		{
			IsDone = true;
		}
    }

    public override void ResumeState()
    {
		base.ResumeState();

        m_MainMenuContext.MainMenu.TouchBlocker.gameObject.SetActive(true);

		m_MainMenuContext.MainMenu.SkipMarketing = true;

		// Force the event to fire
		StartCelebration();

		// User completed entire game
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.ENTIRE_GAME_COMPLETED_ALL_STARS);
    }

	public override void UpdateState()
	{
		if(m_CutscenePlayed)
		{
			if(m_Sparkle)
			{
				// Spakle Code.
				m_TimerForSparkle -= Time.deltaTime;
				if(m_TimerForSparkle <= 0f)
				{
					for(int i = 0; i < m_SparkleParticles.Length; i++)
					{
						m_SparkleParticles[i].Stop();
					}

					IsDone = true;
				}
			}
			else
			{
				// Firework Code.
				m_TimerForFirework -= Time.deltaTime;
				if(m_TimerForFirework <= 0f)
				{
					if(m_Index < m_FireworkParticles.Length)
					{
						m_FireworkParticles[m_Index].Stop();
					}

					m_Index++;

					if(m_Index >= m_FireworkParticles.Length)
					{
						if(!m_FireworkParticles[m_FireworkParticles.Length - 1].IsAlive())
						{
							StartSparkle();
						}
					}
					else
					{
						StartFireWork(m_Index);
					}
				}
			}
		}
	}
    #endregion

    #region Protected Functions
	protected void StartCelebration()
	{
		m_CutscenePlayed = true;

		AudioManager.Instance.PlaySFX(m_FireworkSFX);

		if(m_FireworkParticles.Length > 0)
		{
			StartFireWork(m_Index);
		}
		else
		{
			Debug.LogError("No ParticleSystem");

			StartSparkle();
		}
	}

	protected void StartFireWork(int index)
	{
		// Safety check.
		if(m_FireworkParticles[m_Index] != null)
		{
			m_TimerForFirework = m_FireworkTimerReset;
			m_FireworkParticles[m_Index].Stop();
			ParticleSystem.MainModule main = m_FireworkParticles[m_Index].main;
			main.duration = m_TimerForFirework;
			m_FireworkParticles[m_Index].Play();
		}
		else
		{
			Debug.LogError("No FireWork at index : " + m_Index);

			StartSparkle();
		}
	}

	protected void StartSparkle()
	{
		m_Sparkle = true;

		if(m_SparkleParticles.Length > 0)
		{
			for(int i = 0; i < m_SparkleParticles.Length; i++)
			{
				if(m_SparkleParticles[i] != null)
				{
					m_SparkleParticles[i].gameObject.SetActive(true);
					m_SparkleParticles[i].Stop();
					ParticleSystem.MainModule main = m_SparkleParticles[i].main;
					main.duration = m_TimerForSparkle;
					m_SparkleParticles[i].Play();
				}
				else
				{
					Debug.LogError("No Sparkles at index: " + i);
				}
			}
		}
		else
		{
			Debug.LogError("No Sparkles");

            IsDone = true;
		}
	}

	/// <summary>
	/// Starts the cut scene.
	/// </summary>
	private void StartCutScene()
	{
		// So that this is only played once.
		SaveManager.Instance.Save(DIALOGUE_ID, true);
		m_FireworkTimerReset = m_TimerForFirework;
		if(!AchievementManager.Instance.HasPlayedDialogue(m_MainMenuContext.DefaultCharacterToShow, DIALOGUE_ID))
		{
			// Load the config file for this cut scene.
			m_DialogueObject = Resources.Load<DialogueObject>(string.Format("Gameplay/ScriptableObjects/DialogueObjects/{0}/{1}", m_MainMenuContext.DefaultCharacterToShow, DIALOGUE_ID));
			if(m_DialogueObject != null)
			{
				// Parameters
				Dictionary<string, object> actionParameters = new Dictionary<string, object>();
				actionParameters.Add("DialogueCharacter", m_MainMenuContext.DefaultCharacterToShow);
				actionParameters.Add("DialogueObject", m_DialogueObject);

				FlowManager.Instance.TriggerAction("GO_TO_DIALOGUE_CUTSCENE", actionParameters, null, LoadSceneMode.Additive);
			}
			else
			{
				Debug.LogError("No CutScene");

				StartCelebration();
			}
		}
		else
		{
			StartCelebration();
		}
	}
	#endregion
}
