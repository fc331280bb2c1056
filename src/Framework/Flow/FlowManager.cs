using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.FlowState;

/// <summary>
/// Moves the game between its views on action keys, as the flow definition (Resources XML) says.
/// A full view replaces every open view: they are closed, their scenes unloaded, and the target view's scene is loaded.
/// A popup view opens additively over the current view, which loses focus until the popup is closed (CLOSE) and gains it back.
/// CLOSE on a full view goes back to the full view it was reached from.
/// The parameters given to an action reach the views' lifecycle calls, with FROM (key of the view the action left)
/// and ACTION (the action key) added.
/// </summary>
public class FlowManager : MonoBehaviour
{
	#region Constants

	public const string CLOSE_ACTION_KEY = "CLOSE";
	public const string FROM_PARAM_KEY = "FROM";
	public const string ACTION_PARAM_KEY = "ACTION";

	private const string GAME_OBJECT_NAME = "FlowManager";
	private const string DONT_DESTROY_ON_LOAD_SCENE_NAME = "DontDestroyOnLoad";

	// Frames to wait for a view to reach a state or a scene to load before going on without it
	private const int MAX_WAIT_FRAMES = 1800;

	#endregion

	#region Nested types

	/// <summary>
	/// An open view: its node, the View found in its scene (null if none), its scene and its opening parameters.
	/// </summary>
	private class ViewEntry
	{
		public ViewNode Node;
		public View View;
		public Scene Scene;
		public bool HasScene;
		public Dictionary<string, object> Parameters;
	}

	#endregion

	#region Singleton

	private static FlowManager m_Instance;

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	public static FlowManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject instanceObj = GameObject.Find(GAME_OBJECT_NAME);
				FlowManager instance = instanceObj != null ? instanceObj.GetComponent<FlowManager>() : null;

				if (instance == null)
				{
					if (instanceObj == null)
					{
						instanceObj = new GameObject(GAME_OBJECT_NAME);
					}

					instance = instanceObj.AddComponent<FlowManager>();
				}

				m_Instance = instance;
				DontDestroyOnLoad(instanceObj);
			}

			return m_Instance;
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// Raised when the device's back button is pressed while no transition runs.
	/// </summary>
	public event Action OnBackButtonPressed;

	#endregion

	#region Private fields

	private FlowDefinition m_Definition;

	// Open views, the full view first, then the popups over it
	private List<ViewEntry> m_ViewStack = new List<ViewEntry>();

	// Full views left for another one, that CLOSE goes back to
	private List<ViewEntry> m_History = new List<ViewEntry>();

	private string m_LastActiveViewKey = string.Empty;
	private string m_LastUsedActionKey = string.Empty;

	private bool m_IsBusy = false;

	// Counts the transitions; the one whose view is opening or gaining focus
	private int m_TransitionId;
	private int m_OpeningTransitionId = -1;

	// Scene being loaded for a view
	private string m_PendingSceneName;
	private bool m_IsPendingSceneLoaded;
	private Scene m_PendingScene;

	// Set when a view reports it has opened / gained focus, or closed / lost focus
	private bool m_IsViewOpenedReported;
	private bool m_IsViewClosedReported;

	#endregion

	#region Properties

	/// <summary>
	/// True while a transition between views runs; actions are refused meanwhile.
	/// </summary>
	public bool IsBusy
	{
		get { return m_IsBusy; }
	}

	/// <summary>
	/// Key of the view that was on top when the last action was taken (the view that action left).
	/// </summary>
	public string LastActiveViewKey
	{
		get { return m_LastActiveViewKey; }
	}

	/// <summary>
	/// Key of the last action taken.
	/// </summary>
	public string LastUsedActionKey
	{
		get { return m_LastUsedActionKey; }
	}

	/// <summary>
	/// The view on top (a popup if one is open); null before the first view is found.
	/// </summary>
	public View CurrentView
	{
		get
		{
			ViewEntry top = TopEntry;
			return top != null ? top.View : null;
		}
	}

	/// <summary>
	/// The flow node of the view on top.
	/// </summary>
	public ViewNode CurrentViewNode
	{
		get
		{
			ViewEntry top = TopEntry;
			return top != null ? top.Node : null;
		}
	}

	private ViewEntry TopEntry
	{
		get { return m_ViewStack.Count > 0 ? m_ViewStack[m_ViewStack.Count - 1] : null; }
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Debug.LogWarning("FlowManager has already been initialized.");
			return;
		}

		m_Instance = this;
		DontDestroyOnLoad(gameObject);

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	protected virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleBackButton();
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			m_Instance = null;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Reads the flow definition from Resources and opens the first view.
	/// </summary>
	/// <param name="flowPath">Resources path of the flow definition XML (e.g. "XML/Flow").</param>
	/// <param name="firstViewKey">Key of the view to open first.</param>
	/// <param name="showLoadingScreen">Show the loading screen (if one is registered) while the first view loads.</param>
	public void Launch(string flowPath, string firstViewKey, bool showLoadingScreen)
	{
		TextAsset flowFile = Resources.Load<TextAsset>(flowPath);

		if (flowFile == null || string.IsNullOrEmpty(flowFile.text))
		{
			Debug.LogError(string.Format("FlowManager: no flow definition at Resources '{0}'", flowPath));
			return;
		}

		try
		{
			m_Definition = FlowDefinition.Parse(flowFile.text);
		}
		catch (Exception exception)
		{
			Debug.LogError(string.Format("FlowManager: cannot read the flow definition '{0}': {1}", flowPath, exception.Message));
			return;
		}

		ViewNode firstView = m_Definition.GetView(firstViewKey);

		if (firstView == null)
		{
			Debug.LogError(string.Format("FlowManager: unknown first view '{0}'", firstViewKey));
			return;
		}

		StopAllCoroutines();
		m_ViewStack.Clear();
		m_History.Clear();
		m_LastActiveViewKey = string.Empty;
		m_LastUsedActionKey = string.Empty;

		m_IsBusy = true;
		m_TransitionId++;
		StartCoroutine(GoToView(firstView, new Dictionary<string, object>(), null, LoadSceneMode.Additive, false, showLoadingScreen));
	}

	public bool TriggerAction(string actionKey)
	{
		return TriggerAction(actionKey, null, null, LoadSceneMode.Additive);
	}

	public bool TriggerAction(string actionKey, Dictionary<string, object> parameters)
	{
		return TriggerAction(actionKey, parameters, null, LoadSceneMode.Additive);
	}

	/// <summary>
	/// Takes an action of the flow definition from the view on top.
	/// </summary>
	/// <param name="actionKey">Key of the action (e.g. GO_TO_MAIN_MENU, CLOSE).</param>
	/// <param name="parameters">Parameters for the views' lifecycle calls (may be null).</param>
	/// <param name="onDone">Called once the transition has ended.</param>
	/// <param name="loadSceneMode">How a full view's scene is loaded: Additive unloads the old views' scenes, Single replaces every scene. Popups always load additively.</param>
	/// <returns>Whether the action was taken: false for an unknown action, while another transition runs, or when the view on top refuses it.</returns>
	public bool TriggerAction(string actionKey, Dictionary<string, object> parameters, Action onDone, LoadSceneMode loadSceneMode)
	{
		if (m_Definition == null)
		{
			Debug.LogError(string.Format("FlowManager: action '{0}' refused, the flow has not been launched", actionKey));
			return false;
		}

		ViewEntry top = TopEntry;
		ActionNode action = m_Definition.FindAction(top != null ? top.Node : null, actionKey);

		if (action == null)
		{
			Debug.LogError(string.Format("FlowManager: unknown action '{0}' (view '{1}')", actionKey, top != null ? top.Node.Key : string.Empty));
			return false;
		}

		if (m_IsBusy)
		{
			Debug.LogWarning(string.Format("FlowManager: action '{0}' refused, a transition is running", actionKey));
			return false;
		}

		Dictionary<string, object> flowParameters = CreateFlowParameters(action, parameters, top);

		if (top != null && top.View != null && !top.View.OnTriggerAction(actionKey, flowParameters))
		{
			Debug.Log(string.Format("FlowManager: action '{0}' refused by view '{1}'", actionKey, top.Node.Key));
			return false;
		}

		// An action that calls back what the view on top was given (e.g. a dialog's confirm button)
		if (!string.IsNullOrEmpty(action.CallbackKey) && top != null)
		{
			Action viewCallback = GetCallback(top.Parameters, action.CallbackKey);

			if (viewCallback != null)
			{
				m_LastUsedActionKey = actionKey;
				viewCallback();
				InvokeCallback(onDone);
				return true;
			}
		}

		// An action the view on top handles itself
		if (string.IsNullOrEmpty(action.TargetViewKey))
		{
			if (top == null || top.View == null)
			{
				Debug.LogWarning(string.Format("FlowManager: action '{0}' refused, no view to handle it", actionKey));
				return false;
			}

			m_LastUsedActionKey = actionKey;
			top.View.HandleAction(actionKey, flowParameters);
			InvokeCallback(onDone);
			return true;
		}

		if (action.TargetViewKey == CLOSE_ACTION_KEY)
		{
			return Close(actionKey, flowParameters, onDone, loadSceneMode);
		}

		ViewNode target = m_Definition.GetView(action.TargetViewKey);

		if (target == null)
		{
			Debug.LogError(string.Format("FlowManager: action '{0}' targets unknown view '{1}'", actionKey, action.TargetViewKey));
			return false;
		}

		StartTransition(top, actionKey);

		if (target.IsPopup)
		{
			StartCoroutine(OpenPopup(target, flowParameters, onDone));
		}
		else
		{
			StartCoroutine(GoToView(target, flowParameters, onDone, loadSceneMode, true, true));
		}

		return true;
	}

	/// <summary>
	/// Called by a view once it has opened or gained focus.
	/// </summary>
	public void OnViewOpenedOrFocusGained()
	{
		m_IsViewOpenedReported = true;

		// The view is open: the transition's work is done, and the view may already trigger the next action
		if (m_OpeningTransitionId == m_TransitionId)
		{
			m_IsBusy = false;
		}
	}

	/// <summary>
	/// Called by a view once it has closed or lost focus.
	/// </summary>
	/// <param name="parameters">The parameters of the view's close or focus loss.</param>
	public void OnViewClosedOrFocusLost(Dictionary<string, object> parameters)
	{
		m_IsViewClosedReported = true;
	}

	#endregion

	#region Transitions

	private void StartTransition(ViewEntry top, string actionKey)
	{
		m_LastActiveViewKey = top != null ? top.Node.Key : string.Empty;
		m_LastUsedActionKey = actionKey;
		m_IsBusy = true;
		m_TransitionId++;
	}

	private bool Close(string actionKey, Dictionary<string, object> flowParameters, Action onDone, LoadSceneMode loadSceneMode)
	{
		ViewEntry top = TopEntry;

		if (top == null)
		{
			Debug.LogWarning(string.Format("FlowManager: action '{0}' refused, no view to close", actionKey));
			return false;
		}

		if (top.Node.IsPopup && m_ViewStack.Count > 1)
		{
			StartTransition(top, actionKey);
			StartCoroutine(ClosePopup(top, flowParameters, onDone));
			return true;
		}

		// Closing a full view goes back to the one it was reached from
		if (m_History.Count == 0)
		{
			Debug.LogWarning(string.Format("FlowManager: action '{0}' refused, no view to go back to from '{1}'", actionKey, top.Node.Key));
			return false;
		}

		ViewEntry previous = m_History[m_History.Count - 1];
		m_History.RemoveAt(m_History.Count - 1);

		Dictionary<string, object> backParameters = new Dictionary<string, object>(previous.Parameters);

		foreach (KeyValuePair<string, object> parameter in flowParameters)
		{
			backParameters[parameter.Key] = parameter.Value;
		}

		StartTransition(top, actionKey);
		StartCoroutine(GoToView(previous.Node, backParameters, onDone, loadSceneMode, false, true));
		return true;
	}

	/// <summary>
	/// Closes every open view (top first), unloads their scenes, then loads and opens the target view.
	/// </summary>
	private IEnumerator GoToView(ViewNode target, Dictionary<string, object> parameters, Action onDone, LoadSceneMode loadSceneMode, bool addToHistory, bool useLoadingScreen)
	{
		int transition = m_TransitionId;

		for (int i = m_ViewStack.Count - 1; i >= 0; i--)
		{
			ViewEntry entry = m_ViewStack[i];

			if (entry.View != null)
			{
				m_IsViewClosedReported = false;
				entry.View.CloseView(parameters);
				yield return WaitForViewState(entry, View.eStateId.CLOSED);
			}
		}

		if (m_ViewStack.Count > 0 && addToHistory)
		{
			ViewEntry left = m_ViewStack[0];
			m_History.Add(new ViewEntry { Node = left.Node, Parameters = left.Parameters });
		}

		// Reaching a view again drops the way back past it
		int historyIndex = m_History.FindIndex(entry => entry.Node == target);

		if (historyIndex >= 0)
		{
			m_History.RemoveRange(historyIndex, m_History.Count - historyIndex);
		}

		LoadingScreen loadingScreen = useLoadingScreen ? LoadingScreen.Instance : null;

		if (loadingScreen != null)
		{
			loadingScreen.Show();
			yield return WaitForLoadingScreen(loadingScreen);
		}

		if (loadSceneMode == LoadSceneMode.Additive)
		{
			foreach (ViewEntry entry in m_ViewStack)
			{
				UnloadScene(entry);
			}
		}

		m_ViewStack.Clear();

		yield return LoadView(target, parameters, loadSceneMode);

		if (loadingScreen != null)
		{
			loadingScreen.Hide();
			yield return WaitForLoadingScreen(loadingScreen);
		}

		yield return OpenView(TopEntry, parameters);

		EndTransition(onDone, transition);
	}

	/// <summary>
	/// Takes the focus from the view on top, then loads and opens the popup over it.
	/// </summary>
	private IEnumerator OpenPopup(ViewNode target, Dictionary<string, object> parameters, Action onDone)
	{
		int transition = m_TransitionId;

		ViewEntry below = TopEntry;

		if (below != null && below.View != null)
		{
			m_IsViewClosedReported = false;
			below.View.LoseFocus(parameters);
			yield return WaitForViewState(below, View.eStateId.FOCUS_LOST);
		}

		yield return LoadView(target, parameters, LoadSceneMode.Additive);
		yield return OpenView(TopEntry, parameters);

		EndTransition(onDone, transition);
	}

	/// <summary>
	/// Closes the popup on top, unloads its scene and gives the focus back to the view below.
	/// </summary>
	private IEnumerator ClosePopup(ViewEntry popup, Dictionary<string, object> parameters, Action onDone)
	{
		int transition = m_TransitionId;

		if (popup.View != null)
		{
			m_IsViewClosedReported = false;
			popup.View.CloseView(parameters);
			yield return WaitForViewState(popup, View.eStateId.CLOSED);
		}

		m_ViewStack.Remove(popup);
		UnloadScene(popup);

		ViewEntry below = TopEntry;

		if (below != null && below.View != null)
		{
			m_IsViewOpenedReported = false;
			m_OpeningTransitionId = m_TransitionId;
			below.View.GainFocus(parameters);
			yield return WaitForViewState(below, View.eStateId.OPENED);
		}

		EndTransition(onDone, transition);

		// Tell whoever opened the popup that it has been closed (e.g. a dialog's CLOSED_ACTION)
		if (!string.IsNullOrEmpty(popup.Node.ClosedCallbackKey))
		{
			InvokeCallback(GetCallback(popup.Parameters, popup.Node.ClosedCallbackKey));
		}
	}

	/// <summary>
	/// Loads the view's scene, finds its View and calls OnViewLoaded; the view goes on top.
	/// </summary>
	private IEnumerator LoadView(ViewNode node, Dictionary<string, object> parameters, LoadSceneMode loadSceneMode)
	{
		ViewEntry entry = new ViewEntry { Node = node, Parameters = parameters };

		m_PendingSceneName = node.SceneName;
		m_IsPendingSceneLoaded = false;

		SceneManager.LoadScene(node.SceneName, loadSceneMode);

		int frames = 0;

		while (!m_IsPendingSceneLoaded && frames++ < MAX_WAIT_FRAMES)
		{
			yield return null;
		}

		if (m_IsPendingSceneLoaded)
		{
			entry.Scene = m_PendingScene;
			entry.HasScene = true;
		}
		else
		{
			Debug.LogWarning(string.Format("FlowManager: scene '{0}' of view '{1}' did not load", node.SceneName, node.Key));
		}

		m_PendingSceneName = null;

		// Let the scene's objects wake and start (and anyone else filling the scene on load) before looking for its view
		yield return null;

		if (entry.HasScene && !node.IsPopup)
		{
			// What the full view creates belongs to its scene and goes with it
			SceneManager.SetActiveScene(entry.Scene);
		}

		entry.View = FindView(entry);
		m_ViewStack.Add(entry);

		if (entry.View == null)
		{
			Debug.LogWarning(string.Format("FlowManager: no View found in scene '{0}' of view '{1}'", node.SceneName, node.Key));
			yield break;
		}

		entry.View.Key = node.Key;
		entry.View.StartLoading();
		entry.View.OnViewLoaded(parameters);
		entry.View.StopLoading();
	}

	private IEnumerator OpenView(ViewEntry entry, Dictionary<string, object> parameters)
	{
		if (entry == null || entry.View == null)
		{
			yield break;
		}

		m_IsViewOpenedReported = false;
		m_OpeningTransitionId = m_TransitionId;
		entry.View.OpenView(parameters);
		yield return WaitForViewState(entry, View.eStateId.OPENED);
	}

	private void EndTransition(Action onDone, int transition)
	{
		if (transition == m_TransitionId)
		{
			m_IsBusy = false;
		}

		InvokeCallback(onDone);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Waits until the view reaches the state or reports it (OnViewOpenedOrFocusGained / OnViewClosedOrFocusLost),
	/// is destroyed, or too long has passed.
	/// </summary>
	private IEnumerator WaitForViewState(ViewEntry entry, View.eStateId state)
	{
		int frames = 0;

		while (entry.View != null && entry.View.State != state && !IsReported(state))
		{
			if (frames++ >= MAX_WAIT_FRAMES)
			{
				Debug.LogWarning(string.Format("FlowManager: view '{0}' did not reach {1} (still {2}); going on", entry.Node.Key, state, entry.View.State));
				yield break;
			}

			yield return null;
		}
	}

	private bool IsReported(View.eStateId state)
	{
		return state == View.eStateId.OPENED ? m_IsViewOpenedReported : m_IsViewClosedReported;
	}

	private IEnumerator WaitForLoadingScreen(LoadingScreen loadingScreen)
	{
		int frames = 0;

		while (loadingScreen != null && loadingScreen.IsBusy && frames++ < MAX_WAIT_FRAMES)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Finds the View of a loaded view: in its scene's objects, else a View no view entry holds yet.
	/// </summary>
	private View FindView(ViewEntry entry)
	{
		if (entry.HasScene)
		{
			foreach (GameObject root in entry.Scene.GetRootGameObjects())
			{
				View view = root.GetComponentInChildren<View>(true);

				if (view != null)
				{
					return view;
				}
			}
		}

		foreach (View view in FindObjectsOfType<View>())
		{
			if (string.IsNullOrEmpty(view.Key) && !m_ViewStack.Exists(open => open.View == view))
			{
				// The view was put outside its scene: it belongs to it, and is unloaded with it
				GameObject root = view.transform.root.gameObject;

				if (entry.HasScene && root.scene != entry.Scene && root.scene.name != DONT_DESTROY_ON_LOAD_SCENE_NAME)
				{
					SceneManager.MoveGameObjectToScene(root, entry.Scene);
				}

				return view;
			}
		}

		return null;
	}

	private void UnloadScene(ViewEntry entry)
	{
		if (entry.HasScene)
		{
			entry.HasScene = false;
			SceneManager.UnloadSceneAsync(entry.Scene);
		}
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
	{
		if (!m_IsPendingSceneLoaded && m_PendingSceneName != null && scene.name == m_PendingSceneName)
		{
			m_PendingScene = scene;
			m_IsPendingSceneLoaded = true;
		}
	}

	private void HandleBackButton()
	{
		if (!m_IsBusy && OnBackButtonPressed != null)
		{
			OnBackButtonPressed();
		}
	}

	/// <summary>
	/// Copies the caller's parameters, adds the action's own ones and FROM / ACTION where the caller set none.
	/// </summary>
	private static Dictionary<string, object> CreateFlowParameters(ActionNode action, Dictionary<string, object> parameters, ViewEntry top)
	{
		Dictionary<string, object> flowParameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();

		foreach (KeyValuePair<string, string> parameter in action.Parameters)
		{
			if (!flowParameters.ContainsKey(parameter.Key))
			{
				flowParameters[parameter.Key] = parameter.Value;
			}
		}

		if (!flowParameters.ContainsKey(FROM_PARAM_KEY))
		{
			flowParameters[FROM_PARAM_KEY] = top != null ? top.Node.Key : string.Empty;
		}

		if (!flowParameters.ContainsKey(ACTION_PARAM_KEY))
		{
			flowParameters[ACTION_PARAM_KEY] = action.Key;
		}

		return flowParameters;
	}

	private static Action GetCallback(Dictionary<string, object> parameters, string callbackKey)
	{
		object callback;

		if (parameters != null && parameters.TryGetValue(callbackKey, out callback))
		{
			return callback as Action;
		}

		return null;
	}

	private static void InvokeCallback(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	#endregion
}
