using UnityEngine;

/// <summary>
/// Main menu area complete state.
/// This state check if the player has completed all three monument for the payoff character. 
/// If the check passes it will cause a sparkle to be emitted from the pay off character node. 
/// </summary>
public class MainMenuAreaCompleteState : MainMenuState
{
	#region Fields
	protected ParticleSystem m_Spakle;

	[SerializeField]
	private float m_Timer = 3f;
	#endregion
    #region MainMenuState Functions and Overrides
    /// <summary>
    /// Called when this state has been made the current state.
    /// </summary>
	public override void OnBegin()
	{
        var achievements = AchievementManager.Instance.GetMonumentInfoForCharacter(m_MainMenuContext.MainMenu.CharacterPayOffId);

        // An empty monument list leaves this true, so the sparkle then depends only on a pending
        // monument reveal.
        bool areAchievementsComplete = true;

        for (int i = 0; i < achievements.Count; i++)
        {
            if(achievements[i].Achievement.IsCompleted == false)
            {
                areAchievementsComplete = false;
                break;
            }
        }

        // Both a pending monument reveal and every monument achievement completed are needed;
        // otherwise the state ends at once.
        if(m_MainMenuContext.CurrentMonumentReveal.Count > 0 && areAchievementsComplete)
		{
			m_MainMenuContext.MainMenu.StopVOTimer();

            BeginSparkle();
		}
		else
		{
			IsDone = true;
		}
	}

	public override void UpdateState()
	{
		// OnBegin never restores m_Timer, so a later run of this state ends on its first update.
		m_Timer -= Time.deltaTime;

		if(m_Timer <= 0f)
		{
			IsDone = true;
		}
	}
	#endregion

	#region Protected Functions
	protected void BeginSparkle()
	{
		MainMenuNode node = m_MainMenuContext.MainMenu.GetNode(m_MainMenuContext.MainMenu.CharacterPayOffId);
		if(node != null)
		{
			m_Spakle = node.Sparkles; // Cached the particle system from node.

			if(m_Spakle != null)
			{
				m_Spakle.gameObject.SetActive(true);
				m_Spakle.Play();
			}
			else
			{
				// With no particle system the state ends at once instead of waiting out the timer.
				IsDone = true;

				Debug.LogError("No Particle system found");
			}
		}
		else
		{
			IsDone = true;

			Debug.LogError("No Node found");
		}
	}
	#endregion
}
