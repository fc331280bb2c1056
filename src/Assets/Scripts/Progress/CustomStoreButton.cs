/*
 * A store buy button that refreshes its discount outline after the price text changes. It also
 * refuses to start a purchase when the device reports full storage and shows a localized message
 * instead.
 */
using UnityEngine;

public class CustomStoreButton : StoreBuyButton
{
	private const string MEMORY_FULL_POPUP_KEY = "NoMemory_PopUp";

	#region Variables

	[SerializeField]
	private DiscountTextOutline m_DiscountTextOutline;
	#endregion

	#region Protected functions

	protected override void UpdateBuyText(string text, string originalPrice, int discount)
	{
		base.UpdateBuyText(text, originalPrice, discount);

		if (m_DiscountTextOutline != null)
		{
			m_DiscountTextOutline.SetupOutline();
		}
	}

	protected override void OnBuyButtonClicked(string packName)
	{
		AndroidModel.AdShowFailed();

		if (GenericFunctions.IsDeviceFull())
		{
			GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString(MEMORY_FULL_POPUP_KEY), false);
		}
		else
		{
			base.OnBuyButtonClicked(packName);
		}
	}

	#endregion
}
