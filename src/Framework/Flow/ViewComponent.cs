using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of a View's hierarchy that follows the view's lifecycle: the view passes each of its lifecycle calls
/// on to every ViewComponent below it. Override the calls a component needs.
/// </summary>
public class ViewComponent : MonoBehaviour
{
	#region Properties

	/// <summary>
	/// The view this component belongs to (set by the view when it gathers its components).
	/// </summary>
	public View CurrentView { get; set; }

	#endregion

	#region Lifecycle calls from the view

	public virtual void OnViewLoaded(Dictionary<string, object> parameters)
	{
	}

	public virtual void OpenView(Dictionary<string, object> parameters)
	{
	}

	public virtual void GainFocus(Dictionary<string, object> parameters)
	{
	}

	public virtual void CloseView(Dictionary<string, object> parameters)
	{
	}

	public virtual void LoseFocus(Dictionary<string, object> parameters)
	{
	}

	public virtual void HandleAction(string action, Dictionary<string, object> parameters)
	{
	}

	/// <summary>
	/// Asked before the flow takes an action while the view is on top.
	/// </summary>
	/// <returns>False to refuse the action.</returns>
	public virtual bool OnTriggerAction(string action, Dictionary<string, object> parameters)
	{
		return true;
	}

	public virtual void StartOpeningSequence()
	{
	}

	public virtual void StartFocusGainingSequence()
	{
	}

	public virtual void StartClosingSequence()
	{
	}

	public virtual void StartFocusLosingSequence()
	{
	}

	public virtual void OnViewOpened()
	{
	}

	public virtual void OnFocusGain()
	{
	}

	public virtual void OnViewClosed()
	{
	}

	public virtual void OnFocusLost()
	{
	}

	#endregion
}
