using System.Collections;
using TelraTia.JsonUtilities;

/// <summary>
/// A gift crate: new food items or a new treat machine for the character's truck, also shown as
/// new in the Creativity Lab once the crate is opened.
/// </summary>
public class CrateRewardInfo : SupplyDropRewardInfo
{
	#region Constants

	protected const string HAS_BEEN_REVEALED_IN_CREATIVITY_LAB_KEY = "HasBeenRevealedInCreativityLab";

	#endregion // Constants


	#region Protected Variables

	protected bool m_HasBeenRevealedInCreativityLab = false;

	#endregion // Protected Variables


	#region Properties

	/// <summary>
	/// Whether the Creativity Lab has shown the crate's items as new.
	/// </summary>
	public bool HasBeenRevealedInCreativityLab
	{
		get { return m_HasBeenRevealedInCreativityLab; }
		set { m_HasBeenRevealedInCreativityLab = value; }
	}

	#endregion // Properties


	#region Public Functions

	public override void Serialize(Hashtable data)
	{
		base.Serialize(data);
		if (data != null)
		{
			data[HAS_BEEN_REVEALED_IN_CREATIVITY_LAB_KEY] = m_HasBeenRevealedInCreativityLab;
		}
	}

	public override void Reset()
	{
		m_HasBeenRevealedInCreativityLab = false;
		base.Reset();
	}

	#endregion // Public Functions


	#region Protected Functions

	protected override void Deserialize(Hashtable data)
	{
		base.Deserialize(data);
		m_HasBeenRevealedInCreativityLab = data.GetValue<bool>(HAS_BEEN_REVEALED_IN_CREATIVITY_LAB_KEY, false);
	}

	#endregion // Protected Functions
}
