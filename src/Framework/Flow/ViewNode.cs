using System.Collections.Generic;
using TelraTia.FlowState;

/// <summary>
/// A view of the flow definition: the key the game names it by, the scene that holds it, whether it opens over
/// the current view as a popup, its telemetry context and the actions that only apply while it is on top.
/// </summary>
public class ViewNode
{
	#region Properties

	/// <summary>
	/// Key of the view (e.g. MAIN_MENU, STORE_POPUP).
	/// </summary>
	public string Key { get; private set; }

	/// <summary>
	/// Name of the scene loaded to show this view.
	/// </summary>
	public string SceneName { get; private set; }

	/// <summary>
	/// A popup opens additively over the current view, which loses focus until the popup is closed.
	/// </summary>
	public bool IsPopup { get; private set; }

	/// <summary>
	/// Name of the telemetry context started while the view is open.
	/// </summary>
	public string ContextName { get; private set; }

	/// <summary>
	/// Whether the view starts a telemetry context and timed event when opened.
	/// </summary>
	public bool TrackTelemetry { get; private set; }

	/// <summary>
	/// Key of a System.Action among the view's opening parameters, called once the view has been closed (e.g. CLOSED_ACTION).
	/// </summary>
	public string ClosedCallbackKey { get; private set; }

	/// <summary>
	/// Actions that only apply while this view is on top; they win over the global actions of the same key.
	/// </summary>
	public Dictionary<string, ActionNode> Actions { get; private set; }

	#endregion

	#region Constructors

	public ViewNode(string key, string sceneName, bool isPopup, string contextName, bool trackTelemetry, string closedCallbackKey)
	{
		Key = key;
		SceneName = string.IsNullOrEmpty(sceneName) ? key : sceneName;
		IsPopup = isPopup;
		ContextName = string.IsNullOrEmpty(contextName) ? key : contextName;
		TrackTelemetry = trackTelemetry;
		ClosedCallbackKey = closedCallbackKey;
		Actions = new Dictionary<string, ActionNode>();
	}

	#endregion

	#region Public methods

	public override string ToString()
	{
		return Key;
	}

	#endregion
}
