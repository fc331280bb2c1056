using UnityEngine;

public abstract class SingletonComponent<T> : SingletonComponent
	where T : SingletonComponent
{
	private static T m_Instance;
	public static T  Instance
	{ 
		get	{
			if (IsInstanceNull)
			{
				CreateInstance ();
			}
			return m_Instance;
		}
	}

	private static void CreateInstance ()
	{
		if ( IsInstanceNull )
		{
			// Reuses a scene object named after T, adding the component if that object lacks it.
			GameObject instanceObj = GameObject.Find( typeof(T).Name ); // If there was a instance existing somewhere else in the scene
			if ( null != instanceObj )
			{
				// Use it as our instance
				m_Instance = instanceObj.GetComponent<T>();
				if ( IsInstanceNull )
				{
					m_Instance = instanceObj.AddComponent<T>();
				}
			}
			else
			{
				GameObject newInstanceObj = new GameObject(typeof(T).Name);
				m_Instance = newInstanceObj.AddComponent<T>();
			}
			
			GameObject.DontDestroyOnLoad( m_Instance.gameObject );
		}
	}

	/**
	 * Prewarm makes sure we have an instance so no destructor will be called at any point of the game
	 */
	public static void PrewarmInstance()
	{
		if ( IsInstanceNull )
		{
			CreateInstance();
		}
	}

	public static bool IsInstanceNull { 
		// Unity's overloaded == also treats a destroyed component as null, so the next Instance
		// access recreates it.
		get { return m_Instance == null; }
	}
	
	public override void Clear ()
	{
		// Only the current instance clears the reference, so a stale duplicate cannot unset it.
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
	
	protected override void Initialize ()
	{
		if (m_Instance != this)
		{
			// The most recently initialized component replaces any earlier instance.
			m_Instance = this as T;
		}
	}
}
