using System;
using UnityEngine;

namespace TelraTia.Utilities.DeepLinks
{
	/// <summary>
	/// Receives the links the app is opened with (the native layer calls <see cref="OnDeepLinkReceived"/> by name
	/// on the manager's object) and tells the listeners.
	/// </summary>
	public class DeepLinkManager : SingletonComponent<DeepLinkManager>
	{
		#region Events

		/// <summary>
		/// Raised with each link received.
		/// </summary>
		public static event Action<string> DeepLinkReceived;

		#endregion

		#region Public properties

		/// <summary>
		/// The last link received, or empty.
		/// </summary>
		public string LastDeepLink { get; private set; }

		#endregion

		#region SingletonComponent

		protected override void Initialize()
		{
			base.Initialize();
			LastDeepLink = string.Empty;
		}

		#endregion

		#region Native callbacks

		/// <summary>
		/// Called from native code with the link the app was opened with.
		/// </summary>
		public void OnDeepLinkReceived( string url )
		{
			if ( string.IsNullOrEmpty( url ) )
			{
				return;
			}

			LastDeepLink = url;
			Debug.Log( "DeepLinkManager: " + url );

			if ( DeepLinkReceived != null )
			{
				DeepLinkReceived( url );
			}
		}

		#endregion
	}
}
