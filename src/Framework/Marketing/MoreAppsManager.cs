using System;
using UnityEngine;

/// <summary>
/// Shows the "More Apps" button of a screen: the button prefab of the screen is put under the manager and shown,
/// hidden, or removed.
/// </summary>
public class MoreAppsManager : SingletonComponent<MoreAppsManager>
{
	#region Events

	/// <summary>
	/// Raised when the More Apps button is being shown (its object can then be found under the manager).
	/// </summary>
	public event Action moreAppsOpeningCallback;

	#endregion

	#region Private members

	private string m_DefaultPath = string.Empty;

	private GameObject m_ButtonObject;

	private string m_ButtonPath = string.Empty;

	#endregion

	#region Public properties

	/// <summary>
	/// The button shown, or null.
	/// </summary>
	public MoreAppsButton Button
	{
		get { return m_ButtonObject != null ? m_ButtonObject.GetComponentInChildren<MoreAppsButton>( true ) : null; }
	}

	public bool IsButtonShown
	{
		get { return m_ButtonObject != null && m_ButtonObject.activeSelf; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Sets the button prefab used when a screen names none.
	/// </summary>
	public void Initialize( string defaultPath )
	{
		m_DefaultPath = defaultPath ?? string.Empty;
	}

	/// <summary>
	/// Shows the button of a screen (the prefab at <paramref name="path"/>, else the default one).
	/// </summary>
	public void ShowMoreAppsButton( string location, string path )
	{
		if ( string.IsNullOrEmpty( path ) )
		{
			path = m_DefaultPath;
		}

		if ( m_ButtonObject != null && m_ButtonPath != path )
		{
			Destroy( m_ButtonObject );
			m_ButtonObject = null;
		}

		if ( m_ButtonObject == null )
		{
			GameObject prefab = Resources.Load<GameObject>( path );
			if ( prefab == null )
			{
				Debug.LogWarning( "MoreAppsManager: no More Apps button at " + path );
				return;
			}

			m_ButtonObject = Instantiate( prefab );
			m_ButtonObject.transform.SetParent( transform, false );
			m_ButtonPath = path;

			if ( m_ButtonObject.GetComponentInChildren<MoreAppsButton>( true ) == null )
			{
				m_ButtonObject.AddComponent<MoreAppsButton>();
			}
		}

		MoreAppsButton button = Button;
		if ( button != null )
		{
			button.Location = location;
		}

		m_ButtonObject.SetActive( true );
	}

	/// <summary>
	/// Hides the button.
	/// </summary>
	public void HideMoreAppsButton()
	{
		if ( m_ButtonObject != null )
		{
			m_ButtonObject.SetActive( false );
		}
	}

	/// <summary>
	/// Hides the button at once; <paramref name="destroy"/> removes it too.
	/// </summary>
	public void HideMoreAppsButtonImmediately( bool destroy )
	{
		if ( m_ButtonObject == null )
		{
			return;
		}

		m_ButtonObject.SetActive( false );

		if ( destroy )
		{
			Destroy( m_ButtonObject );
			m_ButtonObject = null;
			m_ButtonPath = string.Empty;
		}
	}

	/// <summary>
	/// Tells the listeners the button is being shown.
	/// </summary>
	public void MoreAppsOpeningCallback()
	{
		if ( moreAppsOpeningCallback != null )
		{
			moreAppsOpeningCallback();
		}
	}

	#endregion
}
