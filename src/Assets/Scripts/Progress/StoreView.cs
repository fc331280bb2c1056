/*
 * Extends the shared store view to open on a given or randomly chosen character pack, track which
 * packs a purchase unlocks, and close through the flow manager. OnViewLoaded reads the parameters,
 * snaps the scroller and records every product already unlocked or free; OnNotify later adds to
 * the newly unlocked list only names absent from both lists. ClosePopup runs the stored close
 * callback once and, after a successful purchase, passes the new pack names on and queues their
 * items for reveal in the creativity lab. Focus changes pause and resume the scroller timers and
 * stop any playing voiceover.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.Extensions;
using TelraTia.Voiceovers;
using TelraTia.StoreFront.Views;

public class StoreView : TelraTia.StoreFront.Views.StoreView
{
	public delegate void OnClose();

	public const float MIN_DEVICE_SPACE_REQUIRED_FOR_PURCHASE = 5f;

	private const string FLOW_ACTION_CLOSE = "CLOSE";

	private const string AGE_GATE_FAILED_ACTION = "FAILED";

	private const string ANDROID_TOP_AD_TEXT_KEY = "ADVERTISEMENT_REMOVES_ADS";

	public const string PARAM_KEY_CHARACTER_ID = "CHARACTER_ID";

	public const string PARAM_KEY_CHARACTER_PACK_NAME = "PACK_NAME";

	public const string PARAM_KEY_UNLOCKED_PACKS = "UNLOCKED_PACK_NAMES";

	public const string PARAM_KEY_IS_UPGRADE = "IS_UPGRADE";

	public const string PARAM_KEY_ON_CLOSE = "ON_CLOSE";

	[SerializeField]
	private GameObject m_TouchBlocker;

	[SerializeField]
	private UIButton m_CloseButton;

	[SerializeField]
	private StoreScrollItemController m_ScrollItemController;

	[SerializeField]
	private List<DiscountTextOutline> m_TextOutlines;

	[SerializeField]
	private List<string> m_OutlineLanguages;

	[SerializeField]
	private LocalizedText m_TopAdText;

	private eCharacterId m_CharacterId;

	private string m_PackName;

	private bool m_PurchaseSucceeded;

	private OnClose m_OnClose;

	private List<string> m_NewlyUnlockedPacks = new List<string>();

	private List<string> m_AlreadyUnlockedPacks = new List<string>();

	protected override void Start()
	{
		base.Start();
		m_TopAdText.SetKey("ADVERTISEMENT_REMOVES_ADS");
		// Text outlines are set up only when the current language is in the serialized list.
		if (m_OutlineLanguages.Contains(LocalizationManager.Instance.Language))
		{
			for (int i = 0; i < m_TextOutlines.Count; i++)
			{
				m_TextOutlines[i].SetupOutline();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_CloseButton != null)
		{
			m_CloseButton.ButtonFiredResponse -= ClosePopup;
		}
	}

	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		if (subject is StorePackController && args is StorePackController.eSubjectNotifications)
		{
			UnlockableInAppStoreProduct pack = (subject as StorePackController).Pack;
			StorePackController.eSubjectNotifications eSubjectNotifications = (StorePackController.eSubjectNotifications)args;
			switch (eSubjectNotifications)
			{
				case StorePackController.eSubjectNotifications.START_PURCHASE:
					break;
				case StorePackController.eSubjectNotifications.PURCHASE_COMPLETED:
					{
						m_PurchaseSucceeded = true;
						// Success is flagged even if the pack did not end up unlocked, in which
						// case nothing is added and no telemetry is sent.
						if (!pack.IsUnlocked)
						{
							break;
						}
						if (pack.ProductNamesToUnlock != null)
						{
						    foreach (string item in pack.ProductNamesToUnlock)
						    {
						    	// Bundled products are added too, skipping names already recorded
						    	// or owned before the view loaded, so each name appears once.
						    	if (!m_NewlyUnlockedPacks.Contains(item) && !m_AlreadyUnlockedPacks.Contains(item))
						    	{
						    		m_NewlyUnlockedPacks.Add(item);
						    	}
						    }
						}
						if (!m_NewlyUnlockedPacks.Contains(pack.ProductName) && !m_AlreadyUnlockedPacks.Contains(pack.ProductName))
						{
							m_NewlyUnlockedPacks.Add(pack.ProductName);
						}
						Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.PURCHASE_ENTRY, (string)m_CharacterId);
						Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.PURCHASE, pack.ProductName);
						break;
					}
				case StorePackController.eSubjectNotifications.PURCHASE_FAILED:
					break;
				case StorePackController.eSubjectNotifications.PURCHASE_RESTORED:
					break;
			}
		}
	}

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);
		if (parameters.ContainsKey("CHARACTER_ID"))
		{
			m_CharacterId = (eCharacterId)parameters["CHARACTER_ID"].ToString();
		}
		if (parameters.ContainsKey("PACK_NAME"))
		{
			m_PackName = parameters["PACK_NAME"].ToString();
		}
		// Without a pack name, a random character still missing its starter or upgrade is picked;
		// if every character has both, the pack name stays empty.
		if (string.IsNullOrEmpty(m_PackName))
		{
			List<eCharacterId> list = new List<eCharacterId>();
			foreach (eCharacterId value in eCharacterId.STRAWBERRY.Values)
			{
				if (!GenericFunctions.HasPurchasedStarter(value) || !GenericFunctions.HasPurchasedUpgrade(value))
				{
					list.Add(value);
				}
			}
			if (list.Count > 0)
			{
				m_CharacterId = list[UnityEngine.Random.Range(0, list.Count)];
				m_PackName = GenericFunctions.GetPackName(m_CharacterId);
			}
		}
		m_ScrollItemController.SnapToItem(m_ScrollItemController.GetItemIndexByItemId(m_PackName));
		if (parameters.ContainsKey("ON_CLOSE"))
		{
			m_OnClose = (parameters["ON_CLOSE"] as OnClose);
		}
		if (m_CloseButton != null)
		{
			m_CloseButton.ButtonFiredResponse += ClosePopup;
		}
		if (m_TouchBlocker != null)
		{
			m_TouchBlocker.SetActive(true);
		}
		foreach (InAppStoreProduct value2 in InAppStore.Instance.StoreProducts.Values)
		{
			// A product counts as already owned if it is an unlocked pack or is free in the pack
			// definitions.
			if ((value2 is UnlockableInAppStoreProduct && (value2 as UnlockableInAppStoreProduct).IsUnlocked) || PackDefinition.Instance.IsPackFree(value2.ProductName))
			{
				m_AlreadyUnlockedPacks.Add(value2.ProductName);
			}
		}
        // Stop any Voiceover that is still playing
        VoiceoverManager.Instance.Stop();
    }

	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);
		// flag is a failed age gate result; flag2 is a dialog prompt returning after a successful
		// purchase.
		bool flag = parameters.ContainsKey("FROM") && (string)parameters["FROM"] == "AGE_GATE" && parameters.ContainsKey("RESULT") && parameters["RESULT"].ToString() == "FAILED";
		bool flag2 = m_PurchaseSucceeded && parameters.ContainsKey("FROM") && (string)parameters["FROM"] == "DIALOG_PROMPT";
		// A SUCCESS action runs the Action stored under PARAMETER in the view's own parameters
		// instead of closing.
		if (parameters.ContainsKey("ACTION") && (string)parameters["ACTION"] == "SUCCESS" && m_Parameters.ContainsKey("PARAMETER"))
		{
			Action action = (Action)m_Parameters["PARAMETER"];
			if (action != null)
			{
				action();
			}
		}
		else if (flag || flag2)
		{
			ClosePopup();
		}
	}

	protected override void OnViewClosed()
	{
		SaveManager.Instance.Save("UserHasSeenStore", true);
        // Stop any Voiceover that is still playing
        VoiceoverManager.Instance.Stop();
        base.OnViewClosed();
	}

	protected override void OnFocusLost()
	{
        // Stop any Voiceover that is still playing
        VoiceoverManager.Instance.Stop();
        // Scroller timers stay paused while another view holds focus and resume in OnFocusGain.
        m_ScrollItemController.PauseTimers(true);
		base.OnFocusLost();
	}

	protected override void OnFocusGain()
	{
		base.OnFocusGain();
		m_ScrollItemController.PauseTimers(false);
	}

	protected override void OnViewOpened()
	{
		base.OnViewOpened();
		m_ScrollItemController.SetStartCharacter(m_CharacterId);
	}

	private void ClosePopup()
	{
		if (m_TouchBlocker != null)
		{
			// The touch blocker is switched on to stop input while the view closes.
			m_TouchBlocker.SetActive(true);
		}
		if (m_OnClose != null)
		{
			m_OnClose();
			// Clearing the callback after calling it keeps a second close from running it again.
			m_OnClose = null;
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		if (m_PurchaseSucceeded)
		{
			// This entry is added only after a successful purchase and may hold an empty list if
			// the purchased pack was not unlocked.
			dictionary.Add("UNLOCKED_PACK_NAMES", m_NewlyUnlockedPacks);

			// If new packs were unlocked, add the items from those packs for the sequence in the CR.
			List<string> items = new List<string>();
			for (int i = 0; i < m_NewlyUnlockedPacks.Count; i++)
			{
				items.AddRange(PackDefinition.Instance.GetPackItems(m_NewlyUnlockedPacks[i]));
			}
			AchievementManager.Instance.AddPacksToRevealInCreativityLab(items);
		}
		FlowManager.Instance.TriggerAction("CLOSE", dictionary, null, LoadSceneMode.Additive);
	}
}
