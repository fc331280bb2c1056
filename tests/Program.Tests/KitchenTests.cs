// The in-game kitchen: start a level through the flow, serve customers, hearts, end of level, pause.
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using Xunit;

public class KitchenTests : KitchenScene
{
    // ---- jobs ----

    [Fact]
    public void StartLevel_SetsUpKitchenAndFirstWaveCustomersArriveAfterTheirDelays()
    {
        StartLevel("STRAWBERRY", 0);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);
        // Chocolate is in a crate not yet won: its dispenser stays locked, vanilla and the cones are in use
        TruckLayoutProgression truck = m_View.GetComponentInChildren<TruckLayoutProgression>();
        List<string> available = truck.AvailableFoodItemDispensers.ConvertAll(d => (string)d.ItemToDispense.FoodItemId);
        Assert.Equal(new[] { "VANILLA_ICE_CREAM" }, available);
        Assert.True(m_View.transform.Find("Truck/CHOCOLATE_ICE_CREAM").GetComponent<FoodItemProgression>().IsLocked);
        Assert.True(truck.AvailableContainerDispensers.ContainsKey(eTreatType.REGULAR));
        Seconds(2);
        Assert.Equal(1, ActiveCustomers());
        Seconds(4);
        Assert.Equal(2, ActiveCustomers());
    }

    [Fact]
    public void ServeCustomer_RightTreatSatisfiesAndSendsCustomerAway_WrongTreatIsRefused()
    {
        StartLevel("STRAWBERRY", 0);
        Seconds(3);
        CustomerSlot slot = Get<List<CustomerSlot>>(m_Slots, "m_Slots").Find(s => s.Customer != null);
        Assert.NotNull(slot.Request.RequestVisual);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, slot.Request.RequestVisual.FoodItems);

        // An empty cone on the prep station, given to the customer: refused, it goes back
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        Assert.NotNull(cone);
        Drag(PREP, slot.transform.position);
        Seconds(1.5f);
        Assert.Same(cone, m_Prep.TreatSlot.Item);
        Assert.NotNull(slot.Customer);

        // Vanilla on the cone, then the cone to the customer
        Drag(VANILLA, PREP);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, cone.FoodItems);
        Customer customer = slot.Customer;
        Drag(PREP, slot.transform.position);
        Assert.Null(m_Prep.TreatSlot.Item);
        Assert.Equal(0f, m_Meter.TargetClippingRatio);
        Seconds(2);
        Assert.NotSame(customer, slot.Customer);
        Assert.True(m_Meter.TargetClippingRatio > 0f);
    }

    void ServeVanillaCone(CustomerSlot slot)
    {
        Drag(CONES, PREP);
        Drag(VANILLA, PREP);
        Drag(PREP, slot.transform.position);
    }

    [Fact]
    public void HeartsRunOut_UnservedCustomerLeavesUnhappy()
    {
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 0, 1f));
        Seconds(2.5f);
        CustomerSlot slot = OccupiedSlot();
        Customer customer = slot.Customer;
        HeartController hearts = Get<HeartController>(slot, "m_HeartController");
        Assert.Equal(3, hearts.NumHeartsLeft);
        Seconds(1.7f);
        Assert.Equal(2, hearts.NumHeartsLeft);
        Assert.Same(customer, slot.Customer);
        Seconds(3.5f);
        Assert.Equal(0, hearts.NumHeartsLeft);
        Assert.Null(slot.Customer);
        Assert.Equal("WALKING_SAD", customer.GetComponentInChildren<PelviMex>().CurrentAnimation);
        Assert.Equal(0f, m_Meter.TargetClippingRatio);
    }

    [Fact]
    public void EndOfLevel_StarsRecordedAndPayoffTriggered()
    {
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 1, 20f));
        Seconds(2.5f);
        ServeVanillaCone(OccupiedSlot());
        Seconds(8);
        Assert.Equal("PAYOFF_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal(3, AchievementManager.Instance.GetNumberOfStars(eCharacterId.STRAWBERRY, 0));
    }

    [Fact]
    public void TrashTakesDroppedTreat_PrepStationHoldsContainerForTopping()
    {
        StartLevel("STRAWBERRY", 0);
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        Assert.True(cone.IsOnPrepStation && cone.DropZoneActive);
        Drag(VANILLA, PREP);
        Assert.Equal(new[] { eFoodItemId.VANILLA_ICE_CREAM }, cone.FoodItems);

        Drag(PREP, TRASH);
        Frames(2);
        Assert.True(cone == null);
        Assert.Null(m_Prep.TreatSlot.Item);
    }

    [Fact]
    public void Idle_ReminderBubbleShowsTheMissingFlavourOverTheConeOnThePrepStation()
    {
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 0, 60f));
        Seconds(2.5f);
        Assert.NotNull(OccupiedSlot());
        Drag(CONES, PREP);
        TreatContainer cone = m_Prep.TreatSlot.Item as TreatContainer;
        List<ReminderBubble> bubbles = Get<List<ReminderBubble>>(HintManager.Instance, "m_ActiveReminderBubbles");
        Seconds(4.5f);
        Assert.Empty(bubbles);

        // 5 s after the drop with nothing done: the bubble grows over the cone's scoop, holding the vanilla the customer asks for
        Seconds(1f);
        ReminderBubble bubble = Assert.Single(bubbles);
        Assert.Same(cone.transform.Find("ScoopAnchor"), bubble.TargetSlot.ReminderAnchor);
        FoodItem shown = bubble.GetComponentInChildren<FoodItem>();
        Assert.Equal(eFoodItemId.VANILLA_ICE_CREAM, shown.FoodItemId);
        Assert.Equal("ItemAnchor", shown.transform.parent.name);
        Seconds(0.5f);
        Assert.Equal(Vector3.one, bubble.transform.localScale);

        // It shrinks away after its idle time, its item gone
        Seconds(3f);
        Assert.Empty(bubbles);
        Assert.Null(bubble.GetComponentInChildren<FoodItem>());
    }

    static readonly string BONUS_CHANCE_KEY = TelraTia.Extensions.EnumExtensions.EnumToAssetName("STRAWBERRY") + "BonusRound_CurrentProbability";

    [Fact]
    public void EndOfLevel_NoSpecialCustomerAtStartingProbability_ChanceGrows()
    {
        // Starting probability 0: no bonus customer, the chance grows for next time and the payoff comes
        StartLevel("STRAWBERRY", 5, OneCustomerLevel(true, 0, 0.5f));
        Seconds(12);
        Assert.Equal("PAYOFF_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal(1f, SaveManager.Instance.Load(BONUS_CHANCE_KEY, 0f));
    }

    [Fact]
    public void EndOfLevel_SpecialCustomerComesBySavedProbability()
    {
        // With the saved chance at 1 the special customer comes after the waves, and the chance starts over
        Boot("STRAWBERRY", 5);
        SaveManager.Instance.Save(BONUS_CHANCE_KEY, 1f);
        EnterLevel("STRAWBERRY", 5, OneCustomerLevel(true, 0, 0.5f));
        Seconds(12);
        Assert.Equal("IN_GAME", FlowManager.Instance.CurrentViewNode.Key);
        CustomerSlot slot = OccupiedSlot();
        Assert.Contains(slot.Customer.CustomerData.CustomerId, eCustomerId.SPECIAL_CUSTOMERS);
        Assert.Equal(0f, SaveManager.Instance.Load(BONUS_CHANCE_KEY, 0f));
    }

    [Fact]
    public void Pause_OpensPopupWhoseChoicesResumeRestartOrLeave()
    {
        StartLevel("STRAWBERRY", 0);
        Seconds(1);
        Tap(PAUSE);
        Frames(5);
        Assert.True(PauseManager.Instance.IsPaused);
        Assert.Equal("PAUSE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        HeartController hearts = Get<HeartController>(OccupiedSlot(), "m_HeartController");
        float ratio = hearts.HeartsRatio;
        Seconds(2);
        Assert.Equal(ratio, hearts.HeartsRatio);

        // Play: back to the kitchen
        Tap(m_PopupPlay);
        Frames(30);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);

        // The device's back key opens it too; Restart: the level again
        InGameView first = m_View;
        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Input.SetKey(KeyCode.Escape, false);
        Frames(5);
        Assert.Equal("PAUSE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Tap(m_PopupRestart);
        Frames(30);
        Assert.Equal("IN_GAME", FlowManager.Instance.CurrentViewNode.Key);
        Assert.NotSame(first, m_View);
        Assert.Same(m_View, FlowManager.Instance.CurrentView);

        // Sub map: leave the level for the character's map
        Tap(PAUSE);
        Frames(5);
        Assert.Equal("PAUSE_POPUP", FlowManager.Instance.CurrentViewNode.Key);
        Tap(m_PopupSubMap);
        Frames(30);
        Assert.Equal("SUB_MAP", FlowManager.Instance.CurrentViewNode.Key);
    }
    int ActiveCustomers()
    {
        int count = 0;
        foreach (CustomerSlot slot in Get<List<CustomerSlot>>(m_Slots, "m_Slots"))
            if (slot.Customer != null) count++;
        return count;
    }
}
