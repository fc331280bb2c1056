using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pack card of the store front: shows whether its pack is owned and its price, and buys it.
/// Observers (the store view) are told when a purchase of the pack starts, completes, fails or is restored.
/// </summary>
public class StorePackController : Subject
{
	#region Enums

	public enum eSubjectNotifications
	{
		START_PURCHASE,
		PURCHASE_COMPLETED,
		PURCHASE_FAILED,
		PURCHASE_RESTORED
	}

	#endregion

	#region Serialized fields

	[SerializeField]
	protected string m_PackName = string.Empty;

	[SerializeField]
	protected StoreBuyButton m_BuyButton;

	[SerializeField]
	protected GameObject m_PurchasedVisual;

	[SerializeField]
	protected GameObject m_SaleVisual;

	#endregion

	#region Public properties

	/// <summary>
	/// The pack (store product) name.
	/// </summary>
	public string PackName
	{
		get { return m_PackName; }
		set { m_PackName = value; }
	}

	/// <summary>
	/// The store product of the pack, or null when the store does not sell it.
	/// </summary>
	public UnlockableInAppStoreProduct Pack
	{
		get
		{
			InAppStoreProduct product;
			if ( !string.IsNullOrEmpty( m_PackName ) && InAppStore.Instance.StoreProducts.TryGetValue( m_PackName, out product ) )
			{
				return product as UnlockableInAppStoreProduct;
			}
			return null;
		}
	}

	/// <summary>
	/// Whether the pack is free or bought.
	/// </summary>
	public bool IsOwned
	{
		get
		{
			StoreFrontScrollData scrollData = GetComponentInParent<StoreFrontScrollData>();
			if ( scrollData != null )
			{
				return scrollData.IsPackOwned( m_PackName );
			}
			return InAppStore.Instance.IsProductUnlocked( m_PackName );
		}
	}

	#endregion

	#region Unity functions

	protected virtual void Awake()
	{
		InAppStore store = InAppStore.Instance;
		store.m_PurchaseSucceeded += OnPurchaseSucceeded;
		store.m_PurchaseCancelled += OnPurchaseCancelled;
		store.m_PurchaseFailed += OnPurchaseFailed;
		store.m_RestoreSucceeded += OnRestoreSucceeded;

		if ( m_BuyButton == null )
		{
			m_BuyButton = GetComponentInChildren<StoreBuyButton>( true );
		}
	}

	protected virtual void Start()
	{
		UpdatePackVisual();
	}

	protected override void OnDestroy()
	{
		if ( !InAppStore.IsInstanceNull )
		{
			InAppStore store = InAppStore.Instance;
			store.m_PurchaseSucceeded -= OnPurchaseSucceeded;
			store.m_PurchaseCancelled -= OnPurchaseCancelled;
			store.m_PurchaseFailed -= OnPurchaseFailed;
			store.m_RestoreSucceeded -= OnRestoreSucceeded;
		}

		base.OnDestroy();
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Shows the pack as owned, or its buy button with the price.
	/// </summary>
	public virtual void UpdatePackVisual()
	{
		bool isOwned = IsOwned;
		UnlockableInAppStoreProduct pack = Pack;

		if ( m_PurchasedVisual != null )
		{
			m_PurchasedVisual.SetActive( isOwned );
		}

		if ( m_SaleVisual != null )
		{
			m_SaleVisual.SetActive( !isOwned && pack != null && pack.IsOnSale );
		}

		if ( m_BuyButton != null )
		{
			m_BuyButton.gameObject.SetActive( !isOwned );
			if ( !isOwned )
			{
				m_BuyButton.RefreshPrice();
			}
		}
	}

	/// <summary>
	/// Buys the pack (once the buyer has passed the age gate). The purchase starts when the flow has ended its
	/// transition, so the purchase dialogs can open.
	/// </summary>
	public virtual void Purchase()
	{
		if ( IsOwned )
		{
			return;
		}

		StartCoroutine( PurchaseWhenFlowIsIdle() );
	}

	#endregion

	#region Private methods

	private IEnumerator PurchaseWhenFlowIsIdle()
	{
		while ( !FlowManager.IsInstanceNull && FlowManager.Instance.IsBusy )
		{
			yield return null;
		}

		NotifyObservers( eSubjectNotifications.START_PURCHASE );
		InAppStoreController.Instance.BuyPack( m_PackName );
	}

	#endregion

	#region Store callbacks

	protected virtual void OnPurchaseSucceeded( string productName )
	{
		// Another product (e.g. "UnlockAll") may have unlocked this pack too
		UpdatePackVisual();

		if ( productName == m_PackName )
		{
			NotifyObservers( eSubjectNotifications.PURCHASE_COMPLETED );
		}
	}

	protected virtual void OnPurchaseCancelled( string productName )
	{
		if ( productName == m_PackName )
		{
			NotifyObservers( eSubjectNotifications.PURCHASE_FAILED );
		}
	}

	protected virtual void OnPurchaseFailed( string productName )
	{
		if ( productName == m_PackName )
		{
			NotifyObservers( eSubjectNotifications.PURCHASE_FAILED );
		}
	}

	protected virtual void OnRestoreSucceeded( List<string> restoredProductNames )
	{
		UpdatePackVisual();

		if ( restoredProductNames != null && restoredProductNames.Contains( m_PackName ) )
		{
			NotifyObservers( eSubjectNotifications.PURCHASE_RESTORED );
		}
	}

	#endregion
}
