using UnityEngine;

/// <summary>
/// MonoBehaviour that is both a subject (observers register to it and get its notifications) and an
/// observer (it can register to other subjects). Base of View, State and SingletonComponent.
/// </summary>
public abstract class SubjectObserver : MonoBehaviour, ISubject, IObserver
{
	#region Protected Fields

	protected BaseSubject m_BaseSubject;

	#endregion

	#region Protected Properties

	protected BaseSubject BaseSubject
	{
		get
		{
			if (m_BaseSubject == null)
			{
				m_BaseSubject = new BaseSubject(this);
			}

			return m_BaseSubject;
		}
	}

	#endregion

	#region Constructor

	protected SubjectObserver()
	{
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		m_BaseSubject = null;
	}

	#endregion

	#region ISubject

	/// <summary>
	/// Registers an observer that will be notified by this subject.
	/// </summary>
	public void RegisterObserver(IObserver observer)
	{
		BaseSubject.RegisterObserver(observer);
	}

	/// <summary>
	/// Removes an observer of this subject.
	/// </summary>
	public void UnregisterObserver(IObserver observer)
	{
		if (m_BaseSubject != null)
		{
			m_BaseSubject.UnregisterObserver(observer);
		}
	}

	/// <summary>
	/// Sends a notification to every observer of this subject.
	/// </summary>
	public virtual void NotifyObservers(object args = null)
	{
		BaseSubject.NotifyObservers(args);
	}

	#endregion

	#region IObserver

	/// <summary>
	/// Receives the notifications of the subjects this object observes.
	/// </summary>
	public virtual void OnNotify(ISubject aSubject, object aArgs)
	{
	}

	#endregion
}
