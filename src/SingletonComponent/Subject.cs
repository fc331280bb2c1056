using UnityEngine;

public class Subject : MonoBehaviour, ISubject
{
	protected BaseSubject m_BaseSubject;

	/// <summary>
	/// Created on first access. After OnDestroy clears it, a later call builds a new instance, and
	/// the one that held earlier registrations is dropped.
	/// </summary>
	protected BaseSubject BaseSubject
	{
		get
		{
			if( m_BaseSubject == null )
			{
				m_BaseSubject = new BaseSubject( this );
			}

			return m_BaseSubject;
		}
	}

	/// <summary>
	/// Overrides must call base.OnDestroy so the BaseSubject reference is released.
	/// </summary>
	protected virtual void OnDestroy()
	{
		m_BaseSubject = null;
	}

	/// <summary>
	/// Interface implementation for registering an observer.
	/// </summary>
	/// <param name="observer">
	/// The observer to register.
	/// </param>
	public void RegisterObserver( IObserver observer )
	{
		BaseSubject.RegisterObserver( observer );
	}

	/// <summary>
	/// Interface implementation for removing an observer.
	/// </summary>
	/// <param name="observer">
	/// The observer to remove.
	/// </param>
	public void UnregisterObserver( IObserver observer )
	{
		BaseSubject.UnregisterObserver( observer );
	}

	/// <summary>
	/// Interface implementation for sending a notification to all observers of this subject.
	/// </summary>
	/// <param name="args">
	/// A set of arguments that will be passed along to each observer.
	/// </param>
	public virtual void NotifyObservers( object args = null )
	{
		// Virtual so subclasses can change or add to notification. Args defaults to null when
		// omitted.
		BaseSubject.NotifyObservers( args );
	}
}
