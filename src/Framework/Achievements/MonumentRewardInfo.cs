using System.Collections;

/// <summary>
/// A monument raised on the character's sub map (and shown on the main menu) when its level is completed.
/// AchievementManager does not keep monuments in its save data, so whether one has been revealed is
/// saved here, under the name of its achievement.
/// </summary>
public class MonumentRewardInfo : RewardInfo
{
	#region Constants

	private const string REVEALED_SAVE_KEY_FORMAT = "MONUMENT_{0}_REVEALED";

	#endregion // Constants


	#region Properties

	/// <summary>
	/// Whether the monument has been raised in front of the player; saved when set.
	/// </summary>
	public override bool HasBeenRevealed
	{
		get { return m_HasBeenRevealed; }
		set
		{
			m_HasBeenRevealed = value;
			string key = SaveKey;
			if (key != null)
			{
				SaveManager.Instance.Save(key, m_HasBeenRevealed);
			}
		}
	}

	#endregion // Properties


	#region Public Functions

	public override void Reset()
	{
		base.Reset();
		HasBeenRevealed = false;
	}

	#endregion // Public Functions


	#region Protected Functions

	protected override void Deserialize(Hashtable data)
	{
		base.Deserialize(data);
		string key = SaveKey;
		if (key != null)
		{
			m_HasBeenRevealed = SaveManager.Instance.Load(key, m_HasBeenRevealed);
		}
	}

	#endregion // Protected Functions


	#region Private Functions

	private string SaveKey
	{
		get { return m_Achievement != null ? string.Format(REVEALED_SAVE_KEY_FORMAT, m_Achievement.Name) : null; }
	}

	#endregion // Private Functions
}
