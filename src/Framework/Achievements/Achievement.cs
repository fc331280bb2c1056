using System.Collections.Generic;
using System.Security;

/// <summary>
/// An achievement read from an &lt;Achievement&gt; element of XML/Achievements, e.g.
/// <c>&lt;Achievement name="STRAWBERRY_CRATE_1"&gt;&lt;Reward name="ChocolateIceCream"/&gt;&lt;/Achievement&gt;</c>.
/// Attributes: name (required), unlockedBy (name of the achievement that unlocks this one; the
/// achievement starts locked when it is set), locked, repeatable. Its completed and locked states
/// are kept in the save file under its name.
/// AchievementManager creates it through <c>Activator.CreateInstance(type, element)</c>, so a
/// subclass named in the element's classType attribute must keep the (SecurityElement) constructor.
/// </summary>
public class Achievement
{
	#region Nested Types

	/// <summary>
	/// A reward given by an achievement: an &lt;Reward name="..."/&gt; element. The name is an asset
	/// name (food item, treat type, decoration ...).
	/// </summary>
	public class sReward
	{
		public string m_RewardName = string.Empty;

		public sReward()
		{
		}

		public sReward(string rewardName)
		{
			m_RewardName = rewardName ?? string.Empty;
		}
	}

	#endregion // Nested Types


	#region Constants

	private const string NAME_ATTRIBUTE = "name";
	private const string UNLOCKED_BY_ATTRIBUTE = "unlockedBy";
	private const string LOCKED_ATTRIBUTE = "locked";
	private const string REPEATABLE_ATTRIBUTE = "repeatable";
	private const string REWARD_ELEMENT = "Reward";
	private const string REWARD_NAME_ATTRIBUTE = "name";

	private const string COMPLETED_SAVE_KEY_FORMAT = "ACHIEVEMENT_{0}_COMPLETED";
	private const string LOCKED_SAVE_KEY_FORMAT = "ACHIEVEMENT_{0}_LOCKED";

	#endregion // Constants


	#region Private Variables

	private string m_Name = string.Empty;
	private string m_UnlockedBy = string.Empty;
	private bool m_IsRepeatable = false;
	private bool m_IsLockedByDefault = false;

	private bool m_IsCompleted = false;
	private bool m_IsLocked = false;

	private List<sReward> m_Rewards = new List<sReward>();

	#endregion // Private Variables


	#region Constructors

	public Achievement(SecurityElement element)
	{
		Deserialize(element);
		LoadState();
	}

	#endregion // Constructors


	#region Properties

	public string Name
	{
		get { return m_Name; }
	}

	/// <summary>
	/// Name of the achievement whose completion unlocks this one; empty when none does.
	/// </summary>
	public string UnlockedBy
	{
		get { return m_UnlockedBy; }
	}

	public bool IsRepeatable
	{
		get { return m_IsRepeatable; }
	}

	public List<sReward> Rewards
	{
		get { return m_Rewards; }
	}

	/// <summary>
	/// Whether the achievement has been earned; saved when set.
	/// </summary>
	public bool IsCompleted
	{
		get { return m_IsCompleted; }
		set
		{
			m_IsCompleted = value;
			SaveValue(COMPLETED_SAVE_KEY_FORMAT, m_IsCompleted);
		}
	}

	/// <summary>
	/// Whether the achievement cannot be earned yet; saved when set.
	/// </summary>
	public bool IsLocked
	{
		get { return m_IsLocked; }
		set
		{
			m_IsLocked = value;
			SaveValue(LOCKED_SAVE_KEY_FORMAT, m_IsLocked);
		}
	}

	#endregion // Properties


	#region Public Functions

	/// <summary>
	/// Back to the state the data file gives: not completed, locked if it starts locked.
	/// </summary>
	public virtual void Reset()
	{
		IsCompleted = false;
		IsLocked = m_IsLockedByDefault;
	}

	public override string ToString()
	{
		return m_Name;
	}

	#endregion // Public Functions


	#region Protected Functions

	/// <summary>
	/// Reads the attributes and rewards of the element.
	/// </summary>
	protected virtual void Deserialize(SecurityElement element)
	{
		if (element == null)
		{
			return;
		}

		m_Name = element.Attribute(NAME_ATTRIBUTE) ?? string.Empty;
		if (string.IsNullOrEmpty(m_Name))
		{
			UnityEngine.Debug.LogError("Achievement : an achievement element has no name.");
		}

		m_UnlockedBy = element.Attribute(UNLOCKED_BY_ATTRIBUTE) ?? string.Empty;
		m_IsRepeatable = ParseBool(element.Attribute(REPEATABLE_ATTRIBUTE), false);
		m_IsLockedByDefault = ParseBool(element.Attribute(LOCKED_ATTRIBUTE), !string.IsNullOrEmpty(m_UnlockedBy));

		m_Rewards.Clear();
		if (element.Children != null)
		{
			foreach (SecurityElement child in element.Children)
			{
				if (child.Tag == REWARD_ELEMENT)
				{
					m_Rewards.Add(new sReward(child.Attribute(REWARD_NAME_ATTRIBUTE)));
				}
			}
		}
	}

	#endregion // Protected Functions


	#region Private Functions

	private void LoadState()
	{
		m_IsCompleted = LoadValue(COMPLETED_SAVE_KEY_FORMAT, false);
		m_IsLocked = LoadValue(LOCKED_SAVE_KEY_FORMAT, m_IsLockedByDefault);
	}

	private string GetSaveKey(string format)
	{
		string key = string.Format(format, m_Name);
		if (AchievementManager.m_UseEncryptionSaving)
		{
			SaveManager.Instance.AddEncryptedKey(key);
		}
		return key;
	}

	private bool LoadValue(string format, bool defaultValue)
	{
		if (string.IsNullOrEmpty(m_Name))
		{
			return defaultValue;
		}
		return SaveManager.Instance.Load(GetSaveKey(format), defaultValue);
	}

	private void SaveValue(string format, bool value)
	{
		if (!string.IsNullOrEmpty(m_Name))
		{
			SaveManager.Instance.Save(GetSaveKey(format), value);
		}
	}

	private static bool ParseBool(string value, bool defaultValue)
	{
		bool result;
		return bool.TryParse(value, out result) ? result : defaultValue;
	}

	#endregion // Private Functions
}
