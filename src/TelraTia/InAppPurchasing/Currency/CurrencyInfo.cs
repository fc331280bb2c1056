using System;
using System.Globalization;

namespace TelraTia.InAppPurchasing.Currency
{
	/// <summary>
	/// A price: an amount in the currency of a store region (two letter ISO region name, e.g. "US"),
	/// and its text for display.
	/// </summary>
	public class CurrencyInfo
	{
		#region Private members

		private double m_Amount;

		private string m_TwoLetterISORegionName;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="CurrencyInfo"/> class.
		/// </summary>
		/// <param name="amount">The amount.</param>
		/// <param name="twoLetterISORegionName">The store region (null when not known yet).</param>
		public CurrencyInfo( double amount, string twoLetterISORegionName )
		{
			m_Amount = amount;
			m_TwoLetterISORegionName = twoLetterISORegionName;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the amount.
		/// </summary>
		public double Amount
		{
			get { return m_Amount; }
			set { m_Amount = value; }
		}

		/// <summary>
		/// Gets or sets the two letter ISO name of the store region.
		/// </summary>
		public string TwoLetterISORegionName
		{
			get { return m_TwoLetterISORegionName; }
			set { m_TwoLetterISORegionName = value; }
		}

		/// <summary>
		/// Gets the three letter ISO currency symbol of the region (e.g. "USD"), empty when the region is not known.
		/// </summary>
		public string ISOCurrencySymbol
		{
			get
			{
				RegionInfo region = Region;
				return region != null ? region.ISOCurrencySymbol : string.Empty;
			}
		}

		/// <summary>
		/// Gets the price as shown to the user: the region's currency sign before the amount with two decimals
		/// (e.g. "$1.99"); the bare amount when the region is not known.
		/// </summary>
		public string DisplayPrice
		{
			get
			{
				string amount = m_Amount.ToString( "0.00", CultureInfo.InvariantCulture );
				RegionInfo region = Region;
				return region != null ? region.CurrencySymbol + amount : amount;
			}
		}

		#endregion

		#region Private properties

		private RegionInfo Region
		{
			get
			{
				if ( string.IsNullOrEmpty( m_TwoLetterISORegionName ) )
				{
					return null;
				}

				try
				{
					return new RegionInfo( m_TwoLetterISORegionName );
				}
				catch ( ArgumentException )
				{
					return null;
				}
			}
		}

		#endregion

		public override string ToString()
		{
			return DisplayPrice;
		}
	}
}
