using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Host of a state machine made of State components (on this object or its children).
/// The context is assigned to every state; SetCurrentState begins a state by id; each frame the current
/// state is updated and, once it is done, it is ended and the state named by its GetNextStateId() begins.
/// A null or empty next id ends the machine (CurrentState becomes null).
/// </summary>
public class Context : SubjectObserver
{
	#region Protected Fields

	[SerializeField]
	protected List<State> m_States = new List<State>();

	protected State m_CurrentState;

	#endregion

	#region Public Properties

	/// <summary>
	/// The running state, or null when no state runs.
	/// </summary>
	public State CurrentState
	{
		get { return m_CurrentState; }
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		CollectStates();
	}

	protected override void Start()
	{
		base.Start();
		CollectStates();
	}

	protected virtual void Update()
	{
		if (m_CurrentState != null)
		{
			// A state that is already done (e.g. by a tap earlier in the frame) is ended, not updated again.
			if (!m_CurrentState.IsDone)
			{
				m_CurrentState.UpdateState();
			}
			CheckCurrentStateDone();
		}
	}

	protected virtual void LateUpdate()
	{
		if (m_CurrentState != null)
		{
			if (!m_CurrentState.IsDone)
			{
				m_CurrentState.LateUpdateState();
			}
			CheckCurrentStateDone();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_CurrentState = null;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Ends the running state (if any) and begins the state whose StateId is <paramref name="stateId"/>.
	/// A null or empty id, or an id no state has, leaves no state running.
	/// </summary>
	public void SetCurrentState(string stateId)
	{
		if (m_CurrentState != null)
		{
			State previousState = m_CurrentState;
			m_CurrentState = null;
			previousState.OnEnd();
		}

		if (string.IsNullOrEmpty(stateId))
		{
			return;
		}

		State nextState = FindState(stateId);
		if (nextState == null)
		{
			CollectStates();
			nextState = FindState(stateId);
		}

		if (nextState == null)
		{
			Debug.LogError(string.Format("{0}: no state with id \"{1}\".", name, stateId));
			return;
		}

		nextState.AssignContext(this);
		m_CurrentState = nextState;
		nextState.OnBegin();
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Adds the State components of this object and its children to m_States and assigns this context to all of them.
	/// States under a nested context (e.g. an appliance inside its tutorial) belong to that nearer context.
	/// </summary>
	protected void CollectStates()
	{
		if (m_States == null)
		{
			m_States = new List<State>();
		}

		m_States.RemoveAll(state => state == null);

		State[] states = GetComponentsInChildren<State>(true);
		for (int i = 0; i < states.Length; ++i)
		{
			if (!m_States.Contains(states[i]) && NearestContext(states[i]) == this)
			{
				m_States.Add(states[i]);
			}
		}

		for (int i = 0; i < m_States.Count; ++i)
		{
			if (m_States[i].CurrentContext != this)
			{
				m_States[i].AssignContext(this);
			}
		}
	}

	/// <summary>
	/// The context on the state's object or its closest ancestor.
	/// </summary>
	private static Context NearestContext(State state)
	{
		for (Transform t = state.transform; t != null; t = t.parent)
		{
			Context context = t.GetComponent<Context>();
			if (context != null)
			{
				return context;
			}
		}
		return null;
	}

	/// <summary>
	/// The state whose StateId is <paramref name="stateId"/>, or null.
	/// </summary>
	protected State FindState(string stateId)
	{
		for (int i = 0; i < m_States.Count; ++i)
		{
			if (m_States[i] != null && m_States[i].StateId == stateId)
			{
				return m_States[i];
			}
		}
		return null;
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// When the running state is done: ends it, then begins the state it names as next.
	/// </summary>
	private void CheckCurrentStateDone()
	{
		if (m_CurrentState != null && m_CurrentState.IsDone)
		{
			State doneState = m_CurrentState;
			m_CurrentState = null;
			doneState.OnEnd();

			// The state's end may already have moved the machine on.
			if (m_CurrentState == null)
			{
				SetCurrentState(doneState.GetNextStateId());
			}
		}
	}

	#endregion
}
