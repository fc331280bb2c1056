// Store, ads, age gate, telemetry and marketing jobs, run through the game's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using TelraTia.AgeGates;
using TelraTia.AgeGates.Legacy.Views;
using UnityEngine;
using Xunit;

public class StoreTests : World, IDisposable
{
	#region Helpers

	static readonly int OldEnough = DateTime.Now.Year - 30;
	static readonly int TooYoung = DateTime.Now.Year - 5;

	public StoreTests()
	{
		BillingClient.TestReset();
		AlraRa.Clear();
	}

	// Puts back the statics these jobs change, so other tests start as a fresh session would
	void IDisposable.Dispose()
	{
		NewSession();
		AdvertisementHelper.IsFreeLoopCompleted = () => true;
		TelraTia.Settings.Configurations.UserPreferences.MobileDataEnabledKey = null;
		TelraTia.Settings.Configurations.UserPreferences.MusicEnabledKey = null;
		TelraTia.Settings.Configurations.UserPreferences.SoundEffectsEnabledKey = null;
		TelraTia.Settings.Configurations.UserPreferences.VoiceoversEnabledKey = null;
		BillingClient.TestReset();
		Dispose();
	}

	static BirthYearAgeGateView Gate
	{
		get { return FlowManager.Instance.CurrentView as BirthYearAgeGateView; }
	}

	#endregion

	#region Store

	void StoreScenes()
	{
		OnLoad("StorePopup", root =>
		{
			StoreView view = root.AddComponent<StoreView>();
			Set(view, "m_ScrollItemController", Child<StoreScrollItemController>(root, "Scroller"));
			Set(view, "m_TopAdText", Child<LocalizedText>(root, "TopAdText"));
			// The heading is outlined in the languages that ask for it (here, the current one)
			TextMesh title = Child<TextMesh>(root, "Title");
			title.text = "STORE";
			Set(view, "m_OutlineLanguages", new List<string> { LocalizationManager.Instance.Language });
			Set(view, "m_TextOutlines", new List<DiscountTextOutline> { Outline(title.gameObject.AddComponent<MeshRenderer>()) });
			CustomStoreFrontScrollData cards = Child<CustomStoreFrontScrollData>(root, "Cards");
			float x = -4f;
			foreach (PackDefinition.Pack pack in PackDefinition.Instance.Packs)
			{
				ExtendedStorePackController card = Child<ExtendedStorePackController>(cards.gameObject, pack.Name);
				card.transform.position = new Vector3(x++, 0, 0);
				Set(card, "m_PackName", pack.Name);
				Set(card, "m_PurchasedVisual", new GameObject("Owned"));
				CustomStoreButton buy = Child<CustomStoreButton>(card.gameObject, "Buy");
				buy.gameObject.AddComponent<BoxCollider2D>();
				Set(buy, "m_PriceText", Child<TextMesh>(buy.gameObject, "Price"));
				TextMesh discount = Child<TextMesh>(buy.gameObject, "Discount");
				Set(buy, "m_DiscountText", discount);
				Set(buy, "m_DiscountTextOutline", Outline(discount.gameObject.AddComponent<MeshRenderer>()));
			}
		});
		OnLoad("AgeGate", root => root.AddComponent<BirthYearAgeGateView>());
	}

	/// <summary>A text outline as the store prefabs hold it: a camera on the outline layer and the outline quad, beside the text.</summary>
	static DiscountTextOutline Outline(Renderer text)
	{
		DiscountTextOutline outline = Child<DiscountTextOutline>(text.transform.parent.gameObject, text.name + "Outline");
		Camera camera = Child<Camera>(outline.gameObject, "Camera");
		camera.cullingMask = 1 << LayerMask.NameToLayer("TextOutline");
		Set(outline, "m_Camera", camera);
		Set(outline, "m_OutlineRenderer", Child<MeshRenderer>(outline.gameObject, "Quad"));
		Set(outline, "m_RendererToOutline", text);
		return outline;
	}

	static ExtendedStorePackController Card(string pack)
	{
		return UnityEngine.Object.FindObjectsOfType<ExtendedStorePackController>().Single(c => c.PackName == pack);
	}

	static string PriceShown(string pack)
	{
		CustomStoreButton buy = Card(pack).GetComponentInChildren<CustomStoreButton>(true);
		return buy.gameObject.activeSelf ? buy.GetComponentInChildren<TextMesh>(true).text : null;
	}

	/// <summary>Taps the pack's buy button and answers the age gate the store opens.</summary>
	void BuyThroughGate(string pack, params int[] birthYears)
	{
		Tap(Card(pack).GetComponentInChildren<CustomStoreButton>());
		Assert.NotNull(Gate);
		foreach (int year in birthYears) Gate.AgeGate.SubmitBirthYear(year);
		Frames(15);
	}

	[Fact]
	public void Store_ListsPacksWithPrices_RefusesUnpaidPurchase_UnlocksAndSavesPaidOne()
	{
		StoreScenes();
		StartStore();
		LaunchAt("MAIN_MENU");

		Host<StoreLauncher>().LaunchStore(eCharacterId.STRAWBERRY);
		Frames(10);
		Assert.IsType<StoreView>(FlowManager.Instance.CurrentView);
		Assert.Contains(AlraRa.Events, e => e.Name == "StoreEntry");

		// Every paid pack is on sale with its price; the free starter pack is owned and not sold
		string[] paid = PackDefinition.Instance.Packs.Where(p => !p.IsFree).Select(p => p.Name).ToArray();
		Assert.Equal(paid.OrderBy(n => n), InAppStore.Instance.StoreProducts.Keys.OrderBy(n => n));
		foreach (string pack in paid)
			Assert.Equal(InAppStore.Instance.StoreProducts[pack].DisplayPrice, PriceShown(pack));
		Assert.Null(PriceShown("FREE_PACK"));
		Assert.Contains("1.99", PriceShown("StrawberryTruck"));     // the data server's product document
		Assert.Contains("7.99", PriceShown("UnlockAll"));

		// The heading's outline is rendered and laid under it; a pack not on sale hides its discount and the discount's outline
		DiscountTextOutline heading = Get<List<DiscountTextOutline>>(FlowManager.Instance.CurrentView, "m_TextOutlines")[0];
		Renderer quad = Get<Renderer>(heading, "m_OutlineRenderer"), title = Get<Renderer>(heading, "m_RendererToOutline");
		Assert.Same(title.transform, quad.transform.parent);
		Assert.Equal(title.bounds.size.x + 30f, quad.transform.localScale.x);
		Assert.IsType<RenderTexture>(quad.material.GetTexture("_MainTex"));
		Assert.False(Get<Camera>(heading, "m_Camera").enabled);
		Assert.Equal(0, title.gameObject.layer);
		CustomStoreButton truckBuy = Card("StrawberryTruck").GetComponentInChildren<CustomStoreButton>();
		Assert.False(Get<Renderer>(Get<DiscountTextOutline>(truckBuy, "m_DiscountTextOutline"), "m_OutlineRenderer").gameObject.activeSelf);
		Assert.False(GenericFunctions.IsItemLockedInStore("StrawberryTruck"));
		Assert.True(GenericFunctions.IsItemLockedInStore("StrawberryUpgrade"));

		// Unpaid: the gate counts a wrong year, passes a right one, and the billing service refuses
		Tap(Card("StrawberryTruck").GetComponentInChildren<CustomStoreButton>());
		Gate.AgeGate.SubmitBirthYear(TooYoung);
		Frames(3);
		Assert.Equal(2, Gate.AgeGate.RemainingAttempts);
		Gate.AgeGate.SubmitBirthYear(OldEnough);
		Frames(15);
		Assert.IsType<StoreView>(FlowManager.Instance.CurrentView);
		Assert.Contains(AlraRa.Events, e => e.Name == "Settings.Purchase" && e.Parameters["status"] == "Cancelled");
		Assert.False(InAppStore.Instance.IsProductUnlocked("StrawberryTruck"));
		Assert.True(GenericFunctions.IsItemLockedInStore("StrawberryUpgrade"));
		Assert.False(InAppStoreController.Instance.HasUserPurchasedProducts());
		Assert.NotNull(PriceShown("StrawberryTruck"));

		// Paid by the test's own call: the pack and its items unlock, and the unlock is saved
		BillingClient.TestPayFor("StrawberryTruck");
		BuyThroughGate("StrawberryTruck", OldEnough);
		Assert.True(InAppStore.Instance.IsProductUnlocked("StrawberryTruck"));
		Assert.False(GenericFunctions.IsItemLockedInStore("StrawberryUpgrade"));
		Assert.True(GenericFunctions.IsItemLockedInStore("LemonUpgrade"));
		Assert.Null(PriceShown("StrawberryTruck"));
		Assert.Contains(AlraRa.Events, e => e.Name == "Purchase" && e.Parameters["pack"] == "StrawberryTruck");
		Assert.True(new UnlockableInAppStoreProduct("StrawberryTruck").IsUnlocked);
		Assert.False(new UnlockableInAppStoreProduct("LemonTruck").IsUnlocked);
	}

	#endregion

	#region Ads

	[Fact]
	public void Ads_RequestFollowsFreeLoopAndFrequency_EndsInNoAd_AndAdRemovalKeepsThemOff()
	{
		ServerDocument("MoPub", "{\"Enabled\":true,\"IntersitialsFirstRun\":true,\"TimedLocations\":[\"WorldMap\"]," +
			"\"Ads\":[{\"Location\":\"WorldMap\",\"UnpaidFrequency\":2,\"PaidFrequency\":0,\"SecondsBetweenInterstitials\":0,\"Priority\":1}]}");
		StartStore();
		// AppLauncher.InitAdvertisement
		AdvertisementHelper.Initialize();
		AdvertisementHelper.IsFreeLoopCompleted = () => SaveManager.Instance.IsFirstLoopComplete;
		MoPubWrapper.Instance.Clear();
		MoPubWrapper wrapper = AdWrapper<MoPubWrapper>.Instance;
		wrapper.Initialize();
		GameObject removeAdsText = Host<AdRemoval>().gameObject;

		List<bool> answers = new List<bool>();
		Func<int, bool> served = attempt =>
		{
			Get<Dictionary<string, double>>(wrapper, "m_LocationTimer").Clear();
			wrapper.ShowInterstitial("WorldMap", string.Empty, attempt, answers.Add);
			return Get<Dictionary<string, double>>(wrapper, "m_LocationTimer").ContainsKey("WorldMap");
		};

		Assert.False(served(2));                     // free loop not completed
		SaveManager.Instance.IsFirstLoopComplete = true;
		Assert.False(served(1));                     // 1 is not a multiple of the unpaid frequency
		Assert.True(served(2));                      // rules pass: MoPub is asked ...
		Assert.False(served(3));
		Assert.Equal(new[] { false, false, false, false }, answers);   // ... and has no ad
		Frames(2);
		Assert.True(removeAdsText.activeSelf);

		// Ad removal bought: the paid frequency (0) keeps every request off, and the store's ad text hides
		BillingClient.TestPayFor("RemoveAds");
		InAppStoreController.Instance.BuyPack("RemoveAds");
		Frames(2);
		Assert.True(InAppStore.Instance.IsProductUnlocked("RemoveAds"));
		Assert.False(served(2));
		Assert.False(removeAdsText.activeSelf);
	}

	#endregion

	#region Age gate

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AgeGate_AdvertisementWarningGate_SavesThePassedYear_OrQuitsOnFailure(bool passes)
	{
		ServerDocument("AdvertisementHelper", "{\"AdvertisementWarningEnabled\":true,\"AdvertisementWarningFrequency\":1," +
			"\"AdvertisementMessageBoxEnabled\":false,\"ExitOnAdvertisementAgeGateFail\":true}");
		OnLoad("AdvertisementWarning", root => root.AddComponent<AdvertisementWarningView>());
		OnLoad("AgeGatePopup", root => root.AddComponent<BirthYearAgeGateView>());
		StartStore();
		AdvertisementHelper.Initialize();

		LaunchAt("ADVERTISEMENT_WARNING");
		Assert.Equal("AGE_GATE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
		Assert.Equal(1, Gate.AgeGate.MaxAttempts);

		Gate.AgeGate.SubmitBirthYear(passes ? OldEnough : TooYoung);
		Frames(15);

		Assert.Equal(passes, SaveManager.Instance.Load(AdvertisementWarningView.PASSED_AGEGATE_KEY, !passes));
		Assert.Equal(passes ? OldEnough : TooYoung, SaveManager.Instance.Load(AgeGate.BIRTH_YEAR_SAVE_KEY, 0));
		Assert.Equal(!passes, PlayerLoop.QuitRequested);
		if (passes) Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewNode.Key);
	}

	#endregion

	#region Telemetry

	[Fact]
	public void Telemetry_EventsTimedEventsAndUserProperties_ReachTheServices()
	{
		StartStore();
		// AppLauncher.InitTelemetry / InitFlurry, with the services the telemetry object carries
		SingletonComponent<BudgeTelemetryWrapper>.PrewarmInstance();
		GameObject services = BudgeTelemetryWrapper.Instance.gameObject;
		var flurry = services.AddComponent<TelraTia.Telemetry.Services.FlurryTelemetryService>();
		var mixpanel = services.AddComponent<TelraTia.Telemetry.Services.MixpanelTelemetryService>();
		var swrve = services.AddComponent<TelraTia.Telemetry.Services.SwrveTelemetryService>();
		flurry.Initialize("Flurry");
		mixpanel.Initialize("MixpanelTimers");
		swrve.Initialize("Swrve");
		FlurryTracking.Instance.Initialize("YOUR_FLURRY_API_KEY");

		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.ZONE_SELECTED, "STRAWBERRY");
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.ZONE_SELECTED);     // wrong argument count: nothing sent
		Assert.Equal(2, AlraRa.Events.Count(e => e.Parameters.ContainsValue("STRAWBERRY")));

		BudgeTelemetryWrapper.StartTimedEvent("Timer.AppLaunchToHome");
		Seconds(6f);   // past the timed events' autosave
		string saved = SaveManager.Instance.Load("MixpanelTimers", string.Empty);
		Assert.Contains("Timer.AppLaunchToHome", saved);
		Assert.False(string.IsNullOrEmpty(SaveManager.Instance.Load("MixpanelTimersValidation", string.Empty)));
		BudgeTelemetryWrapper.EndTimedEvent("Timer.AppLaunchToHome");

		TelemetryEvent ended = AlraRa.Events.Single(e => e.Name == "Timer.AppLaunchToHome");
		Assert.InRange(float.Parse(ended.Parameters["duration"], System.Globalization.CultureInfo.InvariantCulture), 5.9f, 7f);
		Assert.Contains(FlurryTracking.Instance.EndedEvents, e => e.Name == "Timer.AppLaunchToHome");

		// The settings configuration names the preference keys the dynamic properties read
		ScriptableObject.CreateInstance<TelraTia.Settings.Configurations.SettingsConfiguration>().Load();
		swrve.SetUserProperty("FavouriteTruck", "Strawberry");
		Dictionary<string, string> properties = TelraTia.Swrve.UserProperties.UserInfo;
		Assert.Equal("Strawberry", properties["FavouriteTruck"]);
		Assert.Equal(LocalizationManager.Instance.Language, properties.Single(p => p.Key.ToUpperInvariant().Contains("LANGUAGE")).Value);
		swrve.RemoveUserProperty("FavouriteTruck");
		Assert.False(TelraTia.Swrve.UserProperties.UserInfo.ContainsKey("FavouriteTruck"));
	}

	#endregion

	#region Marketing

	static void NewSession()
	{
		typeof(WorldMapMarketing).GetField("m_HasPlayedLaunchInterstitial", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
		MainMenuContext.m_HasPayOff = false;
	}

	static int Logged(string name)
	{
		return AlraRa.Events.Count(e => e.Name == name);
	}

	[Fact]
	public void Marketing_WorldMapSubMapAndPause_ChooseInterstitialMoreAppsOrRateThisApp()
	{
		NewSession();
		StartStore();
		SingletonComponent<BudgeTelemetryWrapper>.PrewarmInstance();
		MoreAppsManager.Instance.Initialize("Prefabs/MoreApps/MainMenu_MoreAppsAnchor");
		RateThisAppManager.Instance.InitializeAppId("YOUR_STORE_APP_ID");
		LaunchAt("SPLASH");
		FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU");
		Frames(10);

		// First world map of the session, from the splash: the launch interstitial, once; more apps shown while online
		WorldMapMarketing worldMap = new WorldMapMarketing();
		worldMap.ShowMarketing();
		worldMap.ShowMoreApps();
		Assert.Equal(1, Logged("SwrveMessage_GameLaunch"));
		Assert.True(MoreAppsManager.Instance.IsButtonShown);
		worldMap.ShowMarketing();
		Assert.Equal(1, Logged("SwrveMessage_GameLaunch"));
		Assert.Equal(1, Logged("SwrveMessage_ReturnToMainMenu"));

		// Back from a payoff: the rate popup while the app is not rated
		MainMenuContext.m_HasPayOff = true;
		worldMap.ShowMarketing();
		Frames(10);
		Assert.Equal("RATE_THIS_APP_POPUP", FlowManager.Instance.CurrentViewNode.Key);
		Assert.Equal(0, Logged("SwrveMessage_LoopCompleted"));
		FlowManager.Instance.TriggerAction("CLOSE");
		Frames(10);

		// Offline: no popup; the interstitial is asked instead and the loop completion is logged; more apps hides
		LandanoInternetReachability.Instance.InternetIsReachableCallback("false");
		Assert.False(MoreAppsManager.Instance.IsButtonShown);
		worldMap.ShowMarketing();
		Frames(10);
		Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewNode.Key);
		Assert.Equal(1, Logged("SwrveMessage_LoopCompleted"));

		// Rated: neither popup nor interstitial, only the loop completion
		LandanoInternetReachability.Instance.InternetIsReachableCallback("true");
		RateThisAppManager.Instance.HandleRateItPressed();
		worldMap.ShowMarketing();
		Frames(10);
		Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewNode.Key);
		Assert.Equal(2, Logged("SwrveMessage_LoopCompleted"));
		worldMap.Destroy();

		// Sub map after a payoff: the rate rule only once the store has been seen; the pause menu only shows more apps
		SubMapMarketing subMap = new SubMapMarketing();
		SaveManager.Instance.Remove(RateThisAppManager.IS_APP_RATED_SAVE_KEY);
		FlowManager.Instance.TriggerAction("GO_TO_PAYOFF");
		Frames(10);
		FlowManager.Instance.TriggerAction("CLOSE");
		Frames(10);
		subMap.ShowMarketing();
		Frames(10);
		Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentViewNode.Key);
		SaveManager.Instance.Save("UserHasSeenStore", true);
		subMap.ShowMarketing();
		Frames(10);
		Assert.Equal("RATE_THIS_APP_POPUP", FlowManager.Instance.CurrentViewNode.Key);
		subMap.Destroy();

		PauseMenuMarketing pause = new PauseMenuMarketing();
		pause.ShowMarketing();
		pause.ShowMoreApps();
		Assert.True(MoreAppsManager.Instance.IsButtonShown);
		pause.Destroy();
		Assert.False(MoreAppsManager.Instance.IsButtonShown);
	}

	#endregion
}
