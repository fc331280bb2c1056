using System;
using UnityEngine;

/// <summary>
/// Starts the Swrve session (messaging and analytics). Swrve answers on a later frame; then
/// <see cref="m_OnSwrveInitialized"/> is raised, once.
/// </summary>
public class SwrveComponent : MonoBehaviour
{
	#region Static members

	/// <summary>
	/// Raised once Swrve is ready.
	/// </summary>
	public static event Action m_OnSwrveInitialized;

	private static SwrveComponent m_Instance;

	public static SwrveComponent Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				GameObject instanceObject = new GameObject( "SwrveComponent" );
				m_Instance = instanceObject.AddComponent<SwrveComponent>();
				DontDestroyOnLoad( instanceObject );
			}
			return m_Instance;
		}
	}

	public static bool IsInstanceNull
	{
		get { return m_Instance == null; }
	}

	#endregion

	#region Private members

	private bool m_IsInitializing = false;

	private bool m_IsInitialized = false;

	#endregion

	#region Public properties

	public bool IsInitialized
	{
		get { return m_IsInitialized; }
	}

	#endregion

	#region Unity functions

	private void Awake()
	{
		if ( m_Instance == null )
		{
			m_Instance = this;
		}
	}

	private void Update()
	{
		if ( m_IsInitializing )
		{
			m_IsInitializing = false;
			m_IsInitialized = true;

			if ( m_OnSwrveInitialized != null )
			{
				m_OnSwrveInitialized();
			}
		}
	}

	private void OnDestroy()
	{
		if ( m_Instance == this )
		{
			m_Instance = null;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Starts the session; <see cref="m_OnSwrveInitialized"/> follows on the next frame.
	/// </summary>
	public void Initialize()
	{
		if ( !m_IsInitialized )
		{
			m_IsInitializing = true;
		}
	}

	#endregion
}
