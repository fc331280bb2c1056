using System.Collections.Generic;

namespace ChartboostMetrics
{
	/// <summary>
	/// Chartboost caps for one location: show every n-th attempt (paid / unpaid user; 0 never), and whether it
	/// shows before the free loop is completed. Attempts are counted as interstitials are asked for the location.
	/// </summary>
	public class LocationMetric
	{
		#region Constructor

		public LocationMetric( string name )
		{
			Name = name ?? string.Empty;
		}

		#endregion

		#region Public properties

		public string Name { get; private set; }

		public int PaidFrequency { get; set; }

		public int UnpaidFrequency { get; set; }

		public bool ShowBeforeFreeLoop { get; set; }

		/// <summary>
		/// How many interstitials have been asked for the location.
		/// </summary>
		public int Attempts { get; private set; }

		/// <summary>
		/// Whether the current attempt passes the paid user cap.
		/// </summary>
		public bool PaidFrequencyCheck
		{
			get { return FrequencyCheck( PaidFrequency ); }
		}

		/// <summary>
		/// Whether the current attempt passes the unpaid user cap.
		/// </summary>
		public bool UnpaidFrequencyCheck
		{
			get { return FrequencyCheck( UnpaidFrequency ); }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Counts an interstitial asked for the location.
		/// </summary>
		public void RecordAttempt()
		{
			Attempts++;
		}

		#endregion

		#region Private methods

		private bool FrequencyCheck( int frequency )
		{
			return frequency > 0 && Attempts > 0 && Attempts % frequency == 0;
		}

		#endregion
	}

	/// <summary>
	/// The Chartboost caps of every location.
	/// </summary>
	public class LocationMetrics
	{
		private readonly List<LocationMetric> m_All = new List<LocationMetric>();

		/// <summary>
		/// Every location's caps.
		/// </summary>
		public List<LocationMetric> All
		{
			get { return m_All; }
		}

		/// <summary>
		/// The caps of the location; a location not configured gets caps that never show.
		/// </summary>
		public LocationMetric GetOrCreateLocation( string name )
		{
			LocationMetric metric = m_All.Find( m => m.Name == name );
			if ( metric == null )
			{
				metric = new LocationMetric( name );
				m_All.Add( metric );
			}
			return metric;
		}
	}
}
