using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The buy button of a store pack card: shows the price (and the price before a sale with the discount),
/// and on tap asks for the age gate; the pack is bought once the gate is passed.
/// </summary>
public class StoreBuyButton : UIButton
{
	#region Constants

	/// <summary>
	/// Flow action that opens the age gate over the store.
	/// </summary>
	public const string AGE_GATE_ACTION_KEY = "GO_TO_AGE_GATE";

	/// <summary>
	/// Parameter the age gate hands back to the store view on success: what to do then.
	/// </summary>
	public const string AGE_GATE_PARAMETER_KEY = "PARAMETER";

	#endregion

	#region Serialized fields

	[SerializeField]
	protected TextMesh m_PriceText;

	[SerializeField]
	protected TextMesh m_OriginalPriceText;

	[SerializeField]
	protected TextMesh m_DiscountText;

	[SerializeField]
	protected string m_DiscountFormat = "-{0}%";

	#endregion

	#region Public properties

	/// <summary>
	/// The pack card this button belongs to.
	/// </summary>
	public StorePackController PackController
	{
		get { return GetComponentInParent<StorePackController>(); }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Shows the current price of the pack.
	/// </summary>
	public void RefreshPrice()
	{
		StorePackController packController = PackController;
		UnlockableInAppStoreProduct pack = packController != null ? packController.Pack : null;
		if ( pack == null )
		{
			UpdateBuyText( string.Empty, string.Empty, 0 );
			return;
		}

		string originalPrice = string.Empty;
		int discount = 0;

		if ( InAppStore.Instance.ShowOriginalPrice( pack ) )
		{
			originalPrice = InAppStore.Instance.GetOriginalSalePrice( pack );
		}

		if ( InAppStore.Instance.ShowDiscount( pack ) )
		{
			double originalAmount = InAppStore.Instance.GetOriginalSaleAmount( pack );
			if ( originalAmount > 0.0 && pack.Price < originalAmount )
			{
				discount = (int)Math.Round( ( originalAmount - pack.Price ) / originalAmount * 100.0 );
			}
		}

		UpdateBuyText( pack.DisplayPrice, originalPrice, discount );
	}

	public override void OnButtonFire()
	{
		base.OnButtonFire();

		StorePackController packController = PackController;
		if ( packController != null )
		{
			OnBuyButtonClicked( packController.PackName );
		}
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Shows the price texts. The original price and the discount are hidden when empty / zero.
	/// </summary>
	protected virtual void UpdateBuyText( string text, string originalPrice, int discount )
	{
		if ( m_PriceText != null )
		{
			m_PriceText.text = text;
		}

		if ( m_OriginalPriceText != null )
		{
			m_OriginalPriceText.text = originalPrice;
			m_OriginalPriceText.gameObject.SetActive( !string.IsNullOrEmpty( originalPrice ) );
		}

		if ( m_DiscountText != null )
		{
			m_DiscountText.text = discount > 0 ? string.Format( m_DiscountFormat, discount ) : string.Empty;
			m_DiscountText.gameObject.SetActive( discount > 0 );
		}
	}

	/// <summary>
	/// Opens the age gate; the store view buys the pack when the gate is passed.
	/// </summary>
	protected virtual void OnBuyButtonClicked( string packName )
	{
		StorePackController packController = PackController;
		if ( packController == null || string.IsNullOrEmpty( packName ) )
		{
			return;
		}

		Action purchase = packController.Purchase;

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters[ AGE_GATE_PARAMETER_KEY ] = purchase;

		FlowManager.Instance.TriggerAction( AGE_GATE_ACTION_KEY, parameters );
	}

	#endregion
}
