using UnityEngine;

/// <summary>
/// MonoBehaviour observer: override OnNotify to receive the notifications of the subjects it registers to.
/// </summary>
public abstract class Observer : MonoBehaviour, IObserver
{
	#region MonoBehaviour Methods

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	#endregion

	#region IObserver

	public virtual void OnNotify(ISubject aSubject, object aArgs)
	{
	}

	#endregion
}
