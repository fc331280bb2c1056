using System.Collections;
using TelraTia.JsonUtilities;

/// <summary>
/// A reward of a character's sub map, tied to one of the achievements of XML/Achievements and
/// given when a level of that character is completed (its trigger, read from the "Configurations"
/// data: "3" is level 3, "3:2" is level 3 with the reward placed at level node 2).
/// AchievementManager creates one per achievement of the &lt;CHARACTER&gt;_CRATES, _CHESTS and
/// _MONUMENTS categories and keeps what Serialize writes in the save file.
/// </summary>
public class RewardInfo
{
	#region Nested Types

	/// <summary>
	/// When a reward is given: the level whose completion triggers it, and the level node it goes to.
	/// </summary>
	public class LevelTrigger
	{
		private int m_TriggerNumber;
		private int m_DestinationNumber;

		/// <param name="triggerNumber">Level (1 based) whose completion gives the reward.</param>
		/// <param name="destinationNumber">Level node (1 based) where the reward is placed.</param>
		public LevelTrigger(int triggerNumber, int destinationNumber)
		{
			m_TriggerNumber = triggerNumber;
			m_DestinationNumber = destinationNumber;
		}

		public int TriggerNumber
		{
			get { return m_TriggerNumber; }
		}

		public int DestinationNumber
		{
			get { return m_DestinationNumber; }
		}
	}

	#endregion // Nested Types


	#region Constants

	protected const string HAS_BEEN_REVEALED_KEY = "HasBeenRevealed";

	#endregion // Constants


	#region Protected Variables

	protected LevelTrigger m_Trigger;
	protected Achievement m_Achievement;
	protected eCharacterId m_Character;
	protected bool m_HasBeenRevealed = false;

	#endregion // Protected Variables


	#region Constructors

	public RewardInfo()
	{
	}

	#endregion // Constructors


	#region Properties

	public LevelTrigger Trigger
	{
		get { return m_Trigger; }
	}

	/// <summary>
	/// The achievement of the reward; it is completed when the player gets the reward.
	/// </summary>
	public Achievement Achievement
	{
		get { return m_Achievement; }
	}

	/// <summary>
	/// The character whose sub map gives the reward.
	/// </summary>
	public eCharacterId Character
	{
		get { return m_Character; }
	}

	/// <summary>
	/// Whether the reward has been shown to the player.
	/// </summary>
	public virtual bool HasBeenRevealed
	{
		get { return m_HasBeenRevealed; }
		set { m_HasBeenRevealed = value; }
	}

	#endregion // Properties


	#region Public Functions

	/// <summary>
	/// Sets the trigger, achievement and character of the reward and restores its state from
	/// <paramref name="savedData"/> (what Serialize wrote; empty or null for a new game).
	/// </summary>
	public virtual void Initialize(LevelTrigger trigger, Achievement achievement, eCharacterId characterId, Hashtable savedData)
	{
		m_Trigger = trigger;
		m_Achievement = achievement;
		m_Character = characterId;

		Deserialize(savedData ?? new Hashtable());
	}

	/// <summary>
	/// Writes the state of the reward into <paramref name="data"/>.
	/// </summary>
	public virtual void Serialize(Hashtable data)
	{
		if (data != null)
		{
			data[HAS_BEEN_REVEALED_KEY] = m_HasBeenRevealed;
		}
	}

	/// <summary>
	/// Back to a new game: not revealed, its achievement not completed.
	/// </summary>
	public virtual void Reset()
	{
		m_HasBeenRevealed = false;
		if (m_Achievement != null)
		{
			m_Achievement.Reset();
		}
	}

	#endregion // Public Functions


	#region Protected Functions

	protected virtual void Deserialize(Hashtable data)
	{
		m_HasBeenRevealed = data.GetValue<bool>(HAS_BEEN_REVEALED_KEY, false);
	}

	#endregion // Protected Functions
}
