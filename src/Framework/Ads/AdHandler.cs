using System;
using System.Collections.Generic;
using System.Linq;

namespace Advertisement
{
	/// <summary>
	/// Serves an ad from a list of placements sorted by priority: asks the network for each one in turn until one
	/// shows, then answers the callback (true when an ad was shown).
	/// </summary>
	public abstract class AdHandler<T> where T : AdHandler<T>, new()
	{
		#region Singleton

		private static T m_Instance;

		public static T Instance
		{
			get
			{
				if ( m_Instance == null )
				{
					m_Instance = new T();
				}
				return m_Instance;
			}
		}

		public static bool IsInstanceNull
		{
			get { return m_Instance == null; }
		}

		public virtual void Clear()
		{
			m_Instance = null;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Tries the placements in order.
		/// </summary>
		/// <param name="sortedAds">The placements, highest priority first.</param>
		/// <param name="callback">Gets whether an ad was shown.</param>
		/// <param name="testMode">Whether the network shows test ads.</param>
		public virtual void ManageAd( IOrderedEnumerable<AdConfig.AdEntry> sortedAds, Action<bool> callback, bool testMode )
		{
			List<AdConfig.AdEntry> ads = sortedAds != null ? sortedAds.ToList() : new List<AdConfig.AdEntry>();
			TryAd( ads, 0, callback, testMode );
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Asks the network to show an ad for the placement; <paramref name="onResult"/> gets whether it showed.
		/// </summary>
		protected abstract void ShowAd( AdConfig.AdEntry ad, bool testMode, Action<bool> onResult );

		#endregion

		#region Private methods

		private void TryAd( List<AdConfig.AdEntry> ads, int index, Action<bool> callback, bool testMode )
		{
			if ( index >= ads.Count )
			{
				if ( callback != null )
				{
					callback( false );
				}
				return;
			}

			ShowAd( ads[ index ], testMode, shown =>
			{
				if ( shown )
				{
					if ( callback != null )
					{
						callback( true );
					}
				}
				else
				{
					TryAd( ads, index + 1, callback, testMode );
				}
			} );
		}

		#endregion
	}
}
