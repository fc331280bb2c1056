// Sub map: the garage upgrade and the supply drops (crates and chests), through SubMapManager,
// GarageLevelIcon, TruckManager, the fly-over states and the reward contexts with their states, touched through TouchManager.
using UnityEngine;
using Xunit;

public class SubMapRewardTests : SubMapScene
{
    /// <summary>Ends the app and starts it again on the same save, as a relaunch would.</summary>
    static void Relaunch()
    {
        Restart();
        new GameObject("AppLauncher").AddComponent<AppLauncher>();
        Frames(5);
    }

    static string View { get { return FlowManager.Instance.CurrentViewNode.Key; } }

    /// <summary>Waits until the reward context reaches the state (or is gone when null).</summary>
    static void RunUntil(SupplyDropRewardContext reward, string state, float maxSeconds = 10f)
    {
        for (float t = 0; t < maxSeconds && reward != null && (reward.CurrentState == null ? null : reward.CurrentState.StateId) != state; t += 0.1f) Seconds(0.1f);
        Assert.True(state == null ? reward == null : reward != null && reward.CurrentState != null && reward.CurrentState.StateId == state,
            "expected " + (state ?? "the reward gone") + ", in " + (reward == null ? "none" : "" + reward.CurrentState));
    }

    [Fact]
    public void Garage_UnpaidTapLaunchesTheStore_BoughtUpgradeDrivesTheTruckThroughUpgraded_AndIsSaved()
    {
        Launch();
        try
        {
            // Levels 1-3 done, the road to the garage revealed
            SaveProgress(3);
            AchievementManager.Instance.SetPreviousLevelState(STRAWBERRY, MapNode.eLevelType.GARAGE, 0, LevelIcon.eLevelState.TO_DO);
            SaveManager.Instance.SetPreGarageContentComplete(STRAWBERRY, true);
            SaveManager.Instance.SetLastPlayedLevel(STRAWBERRY, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 2));
            SaveManager.Instance.Save();
            OpenSubMap();
            RunStates();
            float level3 = m_Scene.Levels[2].transform.position.x, garage = m_Scene.Garage.transform.position.x;

            // Unpaid: the truck drives up to the garage and the store opens on the character's pack
            Tap(m_Scene.Garage.LevelIcon.transform.position);
            Seconds(3);
            Assert.Equal("STORE_POPUP", View);
            Assert.InRange(m_Scene.Manager.Truck.transform.position.x, garage - 1, garage + 30);

            // Left without buying: the truck reverses out, still the base truck
            Assert.True(FlowManager.Instance.TriggerAction("CLOSE"));
            Seconds(3);
            AssertNear(level3, m_Scene.Manager.Truck.transform.position.x, "the truck reversed out of the garage");
            Assert.Equal(SubMapTruck.eTruckType.BASE, m_Scene.Trucks.SelectedType);

            // Bought (the test's own payment, then the store's purchase); its confirmation closed
            LandanoInternetReachability.Instance.InternetIsReachableCallback("true");
            Billing.BillingClient.TestPayFor("StrawberryTruck");
            InAppStoreController.Instance.BuyPack("StrawberryTruck");
            Frames(3);
            Assert.True(GenericFunctions.HasPurchasedUpgrade(STRAWBERRY));
            if (View != "SUB_MAP") FlowManager.Instance.TriggerAction("CLOSE");
            Seconds(1);

            // The truck drives in, is repaired into the upgraded truck and drives on to the next level
            Tap(m_Scene.Garage.LevelIcon.transform.position);
            Seconds(2);
            Assert.Equal(SubMapTruck.eTruckType.UPGRADED, m_Scene.Trucks.SelectedType);
            Seconds(8);
            AssertNear(m_Scene.Levels[3].transform.position.x, m_Scene.Manager.Truck.transform.position.x, "the upgraded truck drove on");
            Assert.Equal(LevelIcon.eLevelState.COMPLETE, m_Scene.Garage.LevelIcon.LevelState);
            Assert.Equal("SUB_MAP", View);

            Relaunch();
            Assert.Equal(SubMapTruck.eTruckType.UPGRADED, SaveManager.Instance.GetLastPlayedTruck(STRAWBERRY));
            Assert.Equal(LevelIcon.eLevelState.COMPLETE, AchievementManager.Instance.GetPreviousLevelState(STRAWBERRY, MapNode.eLevelType.GARAGE, 0));
        }
        finally
        {
            Billing.BillingClient.TestReset();
        }
    }

    [Fact]
    public void Crate_LandsOnTheLevelThatEarnedIt_TapsOpenItIntoTheTruck_AndTheOpeningIsSaved()
    {
        Launch();
        SaveProgress(1);
        SaveManager.Instance.Save(CreativityLabButton.LAB_FTUX_SEEN_KEY, true);
        // Level 2 just played: its crate is dropped by the plane
        AchievementManager.Instance.CompleteLevel(STRAWBERRY, 1, 3);
        SaveManager.Instance.SetLastPlayedLevel(STRAWBERRY, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 1));
        OpenSubMap();
        LevelIcon level2 = m_Scene.Levels[1].LevelIcon;
        Assert.Null(level2.Reward);
        RunStates();
        SupplyDropRewardContext crate = level2.Reward;
        Assert.NotNull(crate);
        Assert.IsType<CrateRewardInfo>(crate.SupplyDropInfo);
        Assert.Equal("STRAWBERRY_CRATE_2", crate.SupplyDropInfo.Achievement.Name);
        Assert.True(crate.SupplyDropInfo.HasBeenDelivered);
        AssertNear(level2.RewardAnchor.position.x, crate.transform.position.x, "the crate landed on its level");
        Assert.Equal("ONNODE_STATE", crate.CurrentState.StateId);

        // A tap on the node zooms in on the crate; it breaks open on the third tap
        Tap(level2.transform.position);
        Assert.Equal("ZOOMIN_STATE", crate.CurrentState.StateId);
        RunUntil(crate, "BREAKOPEN_STATE");
        Transform breakOpen = crate.transform.Find("UIAnchor/BreakOpenButton");
        TapUI(breakOpen.position);
        TapUI(breakOpen.position);
        Assert.Equal("BREAKOPEN_STATE", crate.CurrentState.StateId);
        Assert.False(crate.SupplyDropInfo.Achievement.IsCompleted);
        TapUI(breakOpen.position);
        Assert.True(crate.SupplyDropInfo.Achievement.IsCompleted);
        Assert.Equal("REVEAL_STATE", crate.CurrentState.StateId);

        // Revealed, then the items fly into the truck and are counted as new in the Creativity Lab
        RunUntil(crate, "ADDTOTRUCK_STATE");
        RunUntil(crate, "REVEAL_CREATIVITY_LAB");
        Assert.Null(level2.Reward);
        Assert.Equal(2, SaveManager.Instance.Load(CreativityLabButton.LAB_UNSEEN_REWARDS_KEY, 0));
        // The lab's Berrykin celebrates and slides away; then the crate is gone and the play button is back
        RunUntil(crate, null);
        Assert.NotEqual(ConfirmationButton.eState.HIDDEN, m_Scene.Confirm.State);

        // Saved: after a relaunch the crate is opened and no longer lands on its level
        Relaunch();
        Assert.True(AchievementManager.Instance.GetRewardInfoForCharacterLevel(STRAWBERRY, 1).Find(r => r is CrateRewardInfo).Achievement.IsCompleted);
        m_Scene = null;
        OpenSubMap();
        RunStates();
        Assert.Null(m_Scene.Levels[1].LevelIcon.Reward);
        Assert.NotNull(m_Scene.Levels[0].LevelIcon.Reward);
    }

    [Theory]
    [InlineData("STRAWBERRY")]
    [InlineData("CHERRY")]
    public void Chest_WithoutEnoughStarsIsDismissed_WithThemItOpens_AndStaysOpened(string character)
    {
        m_Character = (eCharacterId)character;
        Launch();
        // Levels 1-3 done with one star each: the chest of level 3 waits on its node, costing 4 stars
        SaveProgress(3, 1);
        AchievementManager.Instance.SetPreviousLevelState(m_Character, MapNode.eLevelType.GARAGE, 0, LevelIcon.eLevelState.TO_DO);
        SaveManager.Instance.SetPreGarageContentComplete(m_Character, true);
        SaveManager.Instance.SetLastPlayedLevel(m_Character, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 2));
        SaveManager.Instance.Save();
        OpenSubMap();
        RunStates();
        LevelIcon icon = m_Scene.Chests[0].LevelIcon;
        SupplyDropRewardContext chest = icon.Reward;
        Assert.IsType<ChestRewardContext>(chest);
        Assert.Equal(m_Character + "_CHEST_1", chest.SupplyDropInfo.Achievement.Name);   // flown in by the plane
        Assert.Equal(4, ((ChestRewardInfo)chest.SupplyDropInfo).StarCost);

        Tap(icon.transform.position);
        RunUntil(chest, "REQUIREMENTCHECK_STATE");
        TapUI(chest.transform.Find("UIAnchor/BreakOpenButton").position);
        Assert.Equal("REQUIREMENTCHECK_STATE", chest.CurrentState.StateId);
        TapUI(chest.transform.Find("UIAnchor/DismissButton").position);
        RunUntil(chest, "DISMISSED_STATE");
        RunUntil(chest, "ONNODE_STATE");
        Assert.False(chest.SupplyDropInfo.Achievement.IsCompleted);
        Assert.Same(chest, icon.Reward);

        // Level 1 replayed for three stars: now the chest breaks open, reveals its items and stays opened on its node
        AchievementManager.Instance.CompleteLevel(m_Character, 0, 3);
        Tap(icon.transform.position);
        RunUntil(chest, "BREAKOPEN_STATE");
        for (int i = 0; i < 3; i++) TapUI(chest.transform.Find("UIAnchor/BreakOpenButton").position);
        Assert.True(chest.SupplyDropInfo.Achievement.IsCompleted);
        RunUntil(chest, "ADDTOTRUCK_STATE");
        RunUntil(chest, null);
        Assert.True(icon.RewardAnchor.Find("Opened").gameObject.activeSelf);

        // Saved: after a relaunch the chest is back on its node, opened
        Relaunch();
        m_Scene = null;
        OpenSubMap();
        RunStates();
        Transform opened = m_Scene.Chests[0].LevelIcon.RewardAnchor.Find("Opened");
        Assert.True(opened != null && opened.gameObject.activeSelf, "the opened chest is shown");
    }
}
