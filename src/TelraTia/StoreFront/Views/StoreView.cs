using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.StoreFront.Views
{
	/// <summary>
	/// The store screen: observes its pack cards (purchase started, completed, failed, restored) and
	/// refreshes them when it opens or gets the focus back.
	/// </summary>
	public class StoreView : View
	{
		#region Serialized fields

		/// <summary>
		/// The pack cards; the ones below the view when none are set.
		/// </summary>
		[SerializeField]
		protected List<StorePackController> m_PackControllers = new List<StorePackController>();

		#endregion

		#region Unity functions

		protected override void Start()
		{
			base.Start();

			if ( m_PackControllers == null || m_PackControllers.Count == 0 )
			{
				m_PackControllers = new List<StorePackController>( GetComponentsInChildren<StorePackController>( true ) );
			}

			foreach ( StorePackController packController in m_PackControllers )
			{
				if ( packController != null )
				{
					packController.RegisterObserver( this );
				}
			}
		}

		protected override void OnDestroy()
		{
			if ( m_PackControllers != null )
			{
				foreach ( StorePackController packController in m_PackControllers )
				{
					if ( packController != null )
					{
						packController.UnregisterObserver( this );
					}
				}
			}

			base.OnDestroy();
		}

		#endregion

		#region View

		protected override void OnViewOpened()
		{
			base.OnViewOpened();
			RefreshPacks();
		}

		protected override void OnFocusGain()
		{
			base.OnFocusGain();
			RefreshPacks();
		}

		#endregion

		#region Protected methods

		protected void RefreshPacks()
		{
			if ( m_PackControllers == null )
			{
				return;
			}

			foreach ( StorePackController packController in m_PackControllers )
			{
				if ( packController != null )
				{
					packController.UpdatePackVisual();
				}
			}
		}

		#endregion
	}
}
