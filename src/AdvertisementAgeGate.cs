/*
 * Decides whether the player passes an age gate on the way to the main menu, recording the result
 * under PASSED_ADVERTISEMENT_AGEGATE through SaveManager. Awake shows either a message box or the
 * birth-year gate, based on the UseMessageBox setting. It hides both when the user has bought
 * products or no advertisement warning is needed. LateUpdate repeats that check every frame; while
 * it holds, it saves a pass and triggers GO_TO_MAIN_MENU. Otherwise success, failure or the CLOSE
 * button decide the result.
 */
using UnityEngine;
using TelraTia.AgeGates;
using TelraTia.AgeGates.Legacy.Views;

public class AdvertisementAgeGate : BirthYearAgeGateView
{
	private bool m_UseMessageBox;
	private bool m_SkipAdCheck;
	[SerializeField] private GameObject m_MessageBox = null;

	protected override void Awake ()
	{
		base.Awake();

		// Inverted so that true means no warning is needed; LateUpdate reads it every frame.
		m_SkipAdCheck = !AdvertisementHelper.ShouldShowAdvertisementWarning();

		m_UseMessageBox = ConfigurationManager.Instance.GetBoolValue ("UseMessageBox", true);
		if (m_UseMessageBox) 
		{
			m_MessageBox.SetActive (true);
			m_AgeGate.gameObject.SetActive (false);
		}
		else
		{
			m_MessageBox.SetActive (false);
			m_AgeGate.gameObject.SetActive (true);
		}

        // Runs after the branch above, so a purchase or a skip overrides the UseMessageBox choice
        // and hides both views.
        if (InAppStoreController.Instance.HasUserPurchasedProducts() || m_SkipAdCheck)
        {
            m_MessageBox.SetActive(false);
            m_AgeGate.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Opens this view
	/// </summary>
	protected override void OnViewOpened()
	{
		base.OnViewOpened();
	}

	protected override void OnSuccess ()
	{
		base.OnSuccess ();
		SaveManager.Instance.Save ("PASSED_ADVERTISEMENT_AGEGATE", true);
		FlowManager.Instance.TriggerAction ("GO_TO_MAIN_MENU");
	}

	protected override void OnFailed ()
	{
		base.OnFailed ();
		SaveManager.Instance.Save ("PASSED_ADVERTISEMENT_AGEGATE", false);
		if (ConfigurationManager.Instance.GetBoolValue ("ExitOnAdvertisementAgeGateFail", true)) 
		{
			Application.Quit ();
		} 
		else
		{
			FlowManager.Instance.TriggerAction ("GO_TO_MAIN_MENU");
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		if (subject as UIButton && (subject as UIButton).m_ActionKey == "CLOSE") 
		{
			SaveManager.Instance.Save ("PASSED_ADVERTISEMENT_AGEGATE", false);
			// Here the configuration default is false, unlike in OnFailed, so without the key a
			// close saves a fail but does not quit.
			if (ConfigurationManager.Instance.GetBoolValue ("ExitOnAdvertisementAgeGateFail", false))
			{
				Application.Quit ();
			}
		}
	}

    private void LateUpdate()
    {
        if (InAppStoreController.Instance.HasUserPurchasedProducts() || m_SkipAdCheck)
        {
            SaveManager.Instance.Save("PASSED_ADVERTISEMENT_AGEGATE", true);
            FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
        }
    }
}
