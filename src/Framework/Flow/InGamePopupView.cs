using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A popup over the in-game view (e.g. pause): besides closing, it can leave the level for the character's
/// sub map or restart the level. It is given CHARACTER_KEY and the LevelDefinition by the in-game view.
/// </summary>
public class InGamePopupView : PopupView
{
	#region Constants

	protected const string SUBMAP_OPTION_PARAM = "SUBMAP_OPTION";
	protected const string RESTART_OPTION_PARAM = "RESTART_OPTION";

	protected const string CHARACTER_KEY = "CHARACTER_KEY";

	private const string SUB_MAP_ACTION_FORMAT = "GO_TO_SUB_MAP_{0}";
	private const string RESTART_ACTION = "GO_TO_IN_GAME";

	#endregion

	#region Variables

	[SerializeField]
	protected UIButton m_SubMapButton;

	[SerializeField]
	protected UIButton m_RestartButton;

	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();

		if (m_SubMapButton != null)
		{
			m_SubMapButton.ButtonFiredResponse += OnSubMapButtonFire;
		}

		if (m_RestartButton != null)
		{
			m_RestartButton.ButtonFiredResponse += OnRestartButtonFired;
		}
	}

	protected override void OnDestroy()
	{
		if (m_SubMapButton != null)
		{
			m_SubMapButton.ButtonFiredResponse -= OnSubMapButtonFire;
		}

		if (m_RestartButton != null)
		{
			m_RestartButton.ButtonFiredResponse -= OnRestartButtonFired;
		}

		base.OnDestroy();
	}

	#endregion

	#region Protected functions

	/// <summary>
	/// Leaves the level for the sub map of its character.
	/// </summary>
	protected virtual void OnSubMapButtonFire()
	{
		string character = GetCharacter();

		if (string.IsNullOrEmpty(character))
		{
			Debug.LogError("InGamePopupView: no character to go back to.");
			return;
		}

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add(CHARACTER_KEY, character);

		FlowManager.Instance.TriggerAction(string.Format(SUB_MAP_ACTION_FORMAT, character), parameters, null, LoadSceneMode.Additive);
	}

	/// <summary>
	/// Plays the same level again.
	/// </summary>
	protected virtual void OnRestartButtonFired()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		object level = GetParameter(BaseInGameView.PARAM_KEY_LEVEL_DEFINITION);

		if (level != null)
		{
			parameters.Add(BaseInGameView.PARAM_KEY_LEVEL_DEFINITION, level);
		}

		string character = GetCharacter();

		if (!string.IsNullOrEmpty(character))
		{
			parameters.Add(CHARACTER_KEY, character);
		}

		FlowManager.Instance.TriggerAction(RESTART_ACTION, parameters, null, LoadSceneMode.Additive);
	}

	#endregion

	#region Private functions

	private string GetCharacter()
	{
		string character = GetParameter(CHARACTER_KEY) as string;

		if (string.IsNullOrEmpty(character))
		{
			LevelDefinition level = GetParameter(BaseInGameView.PARAM_KEY_LEVEL_DEFINITION) as LevelDefinition;

			if (level != null)
			{
				character = level.CharacterId.ToString();
			}
		}

		return character;
	}

	#endregion
}
