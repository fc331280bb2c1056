using UnityEngine;

/// <summary>
/// Screen shown while the flow swaps one view's scene for another. The FlowManager shows the registered loading
/// screen before a full view change and hides it once the new view is loaded, waiting while it is busy.
/// Subclasses animate the sequences and call <see cref="OnShown"/> / <see cref="OnHidden"/> when they end.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	#region Static

	/// <summary>
	/// The loading screen the flow uses, if any (the last one awoken).
	/// </summary>
	public static LoadingScreen Instance { get; private set; }

	#endregion

	#region Properties

	/// <summary>
	/// True while a show or hide sequence runs.
	/// </summary>
	public bool IsBusy { get; protected set; }

	/// <summary>
	/// True once shown, until hidden.
	/// </summary>
	public bool IsShown { get; private set; }

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		Instance = this;
		IsBusy = false;
		IsShown = false;
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Starts showing the loading screen; IsBusy stays true until it is shown.
	/// </summary>
	public void Show()
	{
		IsBusy = true;
		StartShowSequence();
	}

	/// <summary>
	/// Starts hiding the loading screen; IsBusy stays true until it is hidden.
	/// </summary>
	public void Hide()
	{
		IsBusy = true;
		StartHideSequence();
	}

	#endregion

	#region Protected methods

	protected virtual void StartShowSequence()
	{
		OnShowSequenceStarted();
	}

	protected virtual void StartHideSequence()
	{
		OnHidingSequenceStarted();
	}

	/// <summary>
	/// Runs the show sequence; without one the screen is shown at once.
	/// </summary>
	protected virtual void OnShowSequenceStarted()
	{
		OnShown();
	}

	/// <summary>
	/// Runs the hide sequence; without one the screen is hidden at once.
	/// </summary>
	protected virtual void OnHidingSequenceStarted()
	{
		OnHidden();
	}

	protected virtual void OnShown()
	{
		IsShown = true;
		IsBusy = false;
	}

	protected virtual void OnHidden()
	{
		IsShown = false;
		IsBusy = false;
	}

	#endregion
}
