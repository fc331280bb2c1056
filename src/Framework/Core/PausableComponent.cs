/// <summary>
/// Registers its owner with the PauseManager and forwards the game's pause and resume to it.
/// </summary>
public class PausableComponent
{
	#region Private Fields

	private IPausable m_Owner;
	private bool m_IsRegistered;

	#endregion

	#region Constructor

	/// <param name="owner">The object told about pauses and resumes.</param>
	public PausableComponent(IPausable owner)
	{
		m_Owner = owner;
		PauseManager.Instance.RegisterListener(this);
		m_IsRegistered = true;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Stops receiving the PauseManager's pause and resume.
	/// </summary>
	public void Unregister()
	{
		if (m_IsRegistered && !PauseManager.IsInstanceNull)
		{
			PauseManager.Instance.UnregisterListener(this);
		}
		m_IsRegistered = false;
	}

	/// <summary>
	/// Called by the PauseManager when the game pauses.
	/// </summary>
	public void PauseBegin()
	{
		if (m_Owner != null)
		{
			m_Owner.OnPause();
		}
	}

	/// <summary>
	/// Called by the PauseManager when the game resumes.
	/// </summary>
	public void PauseEnd()
	{
		if (m_Owner != null)
		{
			m_Owner.OnResume();
		}
	}

	#endregion
}
