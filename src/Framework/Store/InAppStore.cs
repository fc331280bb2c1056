using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Billing;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The in-app store: the products on sale (one per paid pack of the pack catalogue), purchases and restores
/// through the platform billing service, and which products are unlocked (kept by each product in the save).
/// Listeners follow purchases and restores through the m_Purchase* / m_Restore* delegates.
/// </summary>
public class InAppStore : SingletonComponent<InAppStore>
{
	/// <summary>
	/// Key of the data server's product document.
	/// </summary>
	private const string PRODUCTS_KEY = "InAppStore";

	#region Delegates

	public delegate void PurchaseSuccess( string productName );

	public delegate void PurchaseCancellation( string productName );

	public delegate void PurchaseFailure( string productName );

	public delegate void PurchaseError();

	public delegate void RestoreCallback();

	public delegate void RestoreSuccess( List<string> restoredProductNames );

	#endregion

	#region Public delegate fields

	/// <summary>A purchase has been asked of the billing service.</summary>
	public PurchaseSuccess m_PurchaseInitiated;

	/// <summary>A purchase has been paid; the product is unlocked.</summary>
	public PurchaseSuccess m_PurchaseSucceeded;

	/// <summary>A purchase ended without payment.</summary>
	public PurchaseCancellation m_PurchaseCancelled;

	/// <summary>A purchase failed.</summary>
	public PurchaseFailure m_PurchaseFailed;

	/// <summary>A purchase was asked for a product the store does not sell.</summary>
	public PurchaseError m_PurchaseErrorInvalidProduct;

	/// <summary>A purchase was asked while the billing service cannot be reached.</summary>
	public PurchaseError m_PurchaseErrorNoInternet;

	public RestoreCallback m_RestoreInitiated;

	public RestoreSuccess m_RestoreSucceeded;

	public RestoreCallback m_RestoreCancelled;

	public RestoreCallback m_RestoreFailed;

	#endregion

	#region Private members

	private Dictionary<string, InAppStoreProduct> m_StoreProducts = new Dictionary<string, InAppStoreProduct>();

	private List<string> m_PendingPurchases = new List<string>();

	private string m_LicenseKey = string.Empty;

	private bool m_IsStoreInitialized = false;

	#endregion

	#region Public properties

	/// <summary>
	/// The products on sale, by product name.
	/// </summary>
	public IDictionary<string, InAppStoreProduct> StoreProducts
	{
		get { return m_StoreProducts; }
	}

	/// <summary>
	/// Whether purchases have been asked that the billing service has not answered yet.
	/// </summary>
	public bool ArePurchasesPending
	{
		get { return m_PendingPurchases.Count > 0; }
	}

	public int PendingPurchasesCount
	{
		get { return m_PendingPurchases.Count; }
	}

	/// <summary>
	/// Whether the billing account is a test account.
	/// </summary>
	public bool IsSandboxUser
	{
		get { return BillingClient.IsSandboxAccount; }
	}

	public bool IsStoreInitialized
	{
		get { return m_IsStoreInitialized; }
	}

	#endregion

	#region SingletonComponent

	public override void Clear()
	{
		m_PendingPurchases.Clear();
		base.Clear();
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Opens the store: puts every paid pack of the pack catalogue on sale and connects to the billing service.
	/// </summary>
	/// <param name="licenseKey">The application's license key for the billing service.</param>
	public void InitStore( string licenseKey )
	{
		m_LicenseKey = licenseKey;

		// The data server's product document: one entry per catalogue pack (id, title, price ...)
		JSONFile productsFile = DataServerClient.Instance.CachedJSONFileForKey( PRODUCTS_KEY );
		Hashtable products = productsFile != null ? productsFile.GetObjectValue( PRODUCTS_KEY ) as Hashtable : null;

		foreach ( PackDefinition.Pack pack in PackDefinition.Instance.Packs )
		{
			if ( pack.IsFree || m_StoreProducts.ContainsKey( pack.Name ) )
			{
				continue;
			}

			Hashtable productTable = products != null ? products[ pack.Name ] as Hashtable : null;
			UnlockableInAppStoreProduct product = UnlockableInAppStoreProduct.FromHashtable( pack.Name, productTable ?? new Hashtable() );
			if ( productTable == null )
			{
				product.ProductId = pack.Name;
				product.InternalName = pack.Name;
				product.ProductNamesToUnlock = new List<string>( pack.Unlocks );
			}
			m_StoreProducts.Add( pack.Name, product );
		}

		BillingClient.Connect( m_LicenseKey );
		m_IsStoreInitialized = true;
	}

	/// <summary>
	/// Asks the billing service to buy the product. The result comes through the m_Purchase* delegates.
	/// </summary>
	public void Buy( string productName )
	{
		InAppStoreProduct product = GetProduct( productName );
		if ( product == null )
		{
			Debug.LogWarning( "InAppStore: no product named " + productName );
			if ( m_PurchaseErrorInvalidProduct != null )
			{
				m_PurchaseErrorInvalidProduct();
			}
			return;
		}

		if ( !BillingClient.IsConnected )
		{
			if ( m_PurchaseErrorNoInternet != null )
			{
				m_PurchaseErrorNoInternet();
			}
			return;
		}

		m_PendingPurchases.Add( product.ProductName );

		if ( m_PurchaseInitiated != null )
		{
			m_PurchaseInitiated( product.ProductName );
		}

		BillingClient.Purchase( product.ProductId, OnPurchaseAnswered );
	}

	/// <summary>
	/// Asks the billing service for the products the account owns and unlocks them.
	/// The result comes through the m_Restore* delegates.
	/// </summary>
	public void RestorePurchases()
	{
		if ( m_RestoreInitiated != null )
		{
			m_RestoreInitiated();
		}

		BillingClient.RestorePurchases( OnRestoreAnswered );
	}

	/// <summary>
	/// Whether the device forbids purchases.
	/// </summary>
	public bool IsPurchaseRestricted()
	{
		return BillingClient.ArePurchasesRestricted;
	}

	/// <summary>
	/// Whether the product has been bought.
	/// </summary>
	public bool IsProductUnlocked( string productName )
	{
		UnlockableInAppStoreProduct product = GetProduct( productName ) as UnlockableInAppStoreProduct;
		return product != null && product.IsUnlocked;
	}

	/// <summary>
	/// Whether the product is on sale.
	/// </summary>
	public bool IsOnSale( string productName )
	{
		InAppStoreProduct product = GetProduct( productName );
		return product != null && product.IsOnSale;
	}

	/// <summary>
	/// Whether the product's price before the sale should be shown.
	/// </summary>
	public bool ShowOriginalPrice( InAppStoreProduct product )
	{
		return product != null && product.IsOnSale && product.ShowOriginalPrice && !string.IsNullOrEmpty( GetOriginalSalePrice( product ) );
	}

	/// <summary>
	/// Whether the product's discount should be shown.
	/// </summary>
	public bool ShowDiscount( InAppStoreProduct product )
	{
		return product != null && product.IsOnSale && product.ShowDiscount;
	}

	/// <summary>
	/// The product's price before the sale, as shown to the user; empty when the product has none.
	/// </summary>
	public string GetOriginalSalePrice( InAppStoreProduct product )
	{
		double amount = GetOriginalSaleAmount( product );
		return amount > 0.0 ? product.GetDisplayPriceForAmount( amount ) : string.Empty;
	}

	/// <summary>
	/// The product's price before the sale (0 when it has none). The original price is a number, or a table of
	/// numbers by store region ("Default" for the other regions).
	/// </summary>
	public double GetOriginalSaleAmount( InAppStoreProduct product )
	{
		if ( product == null || product.OriginalPrice == null )
		{
			return 0.0;
		}

		object price = product.OriginalPrice;

		Hashtable prices = price as Hashtable;
		if ( prices != null )
		{
			string region = product.TwoLetterISORegionName;
			if ( !string.IsNullOrEmpty( region ) && prices.ContainsKey( region ) )
			{
				price = prices[ region ];
			}
			else if ( prices.ContainsKey( "Default" ) )
			{
				price = prices[ "Default" ];
			}
			else
			{
				return 0.0;
			}
		}

		double amount;
		string text = Convert.ToString( price, CultureInfo.InvariantCulture );
		if ( !double.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out amount ) )
		{
			return 0.0;
		}
		return amount;
	}

	#endregion

	#region Billing answers

	private void OnPurchaseAnswered( string productId, BillingResponse response )
	{
		InAppStoreProduct product = GetProductById( productId );
		string productName = product != null ? product.ProductName : productId;

		m_PendingPurchases.Remove( productName );

		switch ( response )
		{
			case BillingResponse.Purchased:
				Unlock( product as UnlockableInAppStoreProduct );
				if ( m_PurchaseSucceeded != null )
				{
					m_PurchaseSucceeded( productName );
				}
				break;

			case BillingResponse.UserCancelled:
				if ( m_PurchaseCancelled != null )
				{
					m_PurchaseCancelled( productName );
				}
				break;

			default:
				if ( m_PurchaseFailed != null )
				{
					m_PurchaseFailed( productName );
				}
				break;
		}
	}

	private void OnRestoreAnswered( bool succeeded, List<string> ownedProductIds )
	{
		List<string> restoredProductNames = new List<string>();

		if ( succeeded && ownedProductIds != null )
		{
			foreach ( string productId in ownedProductIds )
			{
				UnlockableInAppStoreProduct product = GetProductById( productId ) as UnlockableInAppStoreProduct;
				if ( product != null )
				{
					Unlock( product );
					restoredProductNames.Add( product.ProductName );
				}
			}
		}

		if ( restoredProductNames.Count > 0 )
		{
			if ( m_RestoreSucceeded != null )
			{
				m_RestoreSucceeded( restoredProductNames );
			}
		}
		else if ( m_RestoreFailed != null )
		{
			m_RestoreFailed();
		}
	}

	#endregion

	#region Private methods

	private InAppStoreProduct GetProduct( string productName )
	{
		InAppStoreProduct product = null;
		if ( !string.IsNullOrEmpty( productName ) )
		{
			m_StoreProducts.TryGetValue( productName, out product );
		}
		return product;
	}

	private InAppStoreProduct GetProductById( string productId )
	{
		foreach ( InAppStoreProduct product in m_StoreProducts.Values )
		{
			if ( product.ProductId == productId || Array.IndexOf( product.AlternateIds, productId ) >= 0 )
			{
				return product;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlocks the product and the products it unlocks too.
	/// </summary>
	private void Unlock( UnlockableInAppStoreProduct product )
	{
		if ( product == null )
		{
			return;
		}

		product.IsUnlocked = true;

		if ( product.UnlocksMultiplePacks )
		{
			foreach ( string productName in product.ProductNamesToUnlock )
			{
				UnlockableInAppStoreProduct unlocked = GetProduct( productName ) as UnlockableInAppStoreProduct;
				if ( unlocked != null && !unlocked.IsUnlocked )
				{
					unlocked.IsUnlocked = true;
				}
			}
		}
	}

	#endregion
}
