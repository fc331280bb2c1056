// Each appliance runs its cycle (container, ingredients, button, timed dispensing, treat ready), and the rules it rests on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ApplianceTests : KitchenScene
{
    const float STARTER_TIME = 3f, UPGRADED_TIME = 1.5f;
    static readonly Vector3 SAUCE = new Vector3(-600, 60, 0);

    /// <summary>The data server's copy of the configuration, as the game keeps it, with the treat's dispensing times.</summary>
    static void ConfigureDispensingTimes(string treat)
    {
        string json = Resources.Load<TextAsset>("DataServer/Configurations").text;
        json = json.Insert(json.IndexOf('{') + 1, "\"StarterApplianceDispensingTime_" + treat + "\": 3, \"UpgradedApplianceDispensingTime_" + treat + "\": 1.5,");
        ServerDocument("Configurations", json);
    }

    void StartWithAppliance(string treat, bool upgraded = false, System.Action<GameObject> more = null)
    {
        ConfigureDispensingTimes(treat);
        m_AddToTruck = truck => { BuildAppliance(truck, treat, upgraded); if (more != null) more(truck); };
        StartLevel("STRAWBERRY", 0, OneCustomerLevel(false, 0, 60f));
    }

    string ApplianceState { get { return m_Appliance.CurrentState == null ? null : m_Appliance.CurrentState.StateId; } }
    bool HatchOpening { get { return Get<bool>(m_Hatch, "m_IsOpening"); } }

    /// <summary>A drag that holds over its target while <paramref name="whileHovering"/> looks, then drops.</summary>
    static void Drag(Vector3 from, Vector3 to, System.Action whileHovering)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        for (int i = 0; i <= 5; i++)
        {
            Input.SetMouse(camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / 5f)), true);
            Frames(1);
        }
        whileHovering();
        Input.SetMouse(camera.WorldToScreenPoint(to), false);
        Frames(1);
    }

    /// <summary>Container, ingredients, button, dispensing, then the treat to the prep station.</summary>
    TreatContainer MakeTreat()
    {
        Drag(CONTAINERS, MACHINE);
        foreach (Vector3 ingredient in m_IngredientDrags) Drag(ingredient, MACHINE);
        Seconds(2.5f);
        Tap(MACHINE_BUTTON);
        Seconds(STARTER_TIME + 0.2f);
        Drag(MACHINE, PREP);
        return m_Prep.TreatSlot.Item as TreatContainer;
    }

    [Theory]
    [InlineData("SOFT", false, new[] { "VANILLA_ICE_CREAM", "STRAWBERRY_ICE_CREAM" })]
    [InlineData("MILKSHAKE", true, new[] { "MILK", "ORANGE_DREAMSICLE_ICE_CREAM" })]
    [InlineData("SMOOTHIE", false, new[] { "MANGO_SLICES", "KIWI_SLICES" })]
    [InlineData("SNOW_CONE", false, new[] { "CRUSHED_ICE" })]
    [InlineData("FRO_YO", true, new[] { "YOGURT_MANGO_SLICES" })]
    [InlineData("BANANA_SPLIT", false, new[] { "SPLIT_BANANA" })]
    public void Appliance_RunsItsCycle_ContainerIngredientsButtonTimedDispensingTreatReady(string treat, bool upgraded, string[] treatItems)
    {
        StartWithAppliance(treat, upgraded);
        Assert.Equal("ADDCONTAINER_STATE", ApplianceState);

        // The empty container onto the machine, locked there
        Drag(CONTAINERS, MACHINE);
        TreatContainer container = m_Appliance.TreatSlot.Item as TreatContainer;
        Assert.NotNull(container);
        Assert.False(container.IsDraggable);
        Frames(1);

        // The ingredients, a drag each: the button waits for the last (and for a milk pour to end)
        foreach (Vector3 ingredient in m_IngredientDrags)
        {
            Assert.Equal("ADDINGREDIENTS_STATE", ApplianceState);
            Assert.False(m_ApplianceButton.IsEnabled);
            Drag(ingredient, MACHINE);
        }
        Seconds(2.5f);
        Assert.Equal("WAITFORINPUT_STATE", ApplianceState);
        Assert.True(m_ApplianceButton.IsEnabled);
        Assert.True(m_ReadyLight.activeSelf);

        // The button starts dispensing for the configured time, the slot handlers animating it
        float time = upgraded ? UPGRADED_TIME : STARTER_TIME;
        Tap(MACHINE_BUTTON);
        Assert.Equal("DISPENSING_STATE", ApplianceState);
        Assert.False(m_ApplianceButton.IsEnabled);
        Seconds(time / 2);
        Assert.InRange(m_DispensingVisual(), 0.1f, 0.9f);
        Assert.Empty(container.FoodItems);
        Seconds(time / 2 + 0.1f);

        // Treat ready: its ingredients are in the container, which can go to the prep station; the machine waits for the next one
        Assert.Equal(treatItems, container.FoodItems.ConvertAll(id => (string)id));
        Assert.Equal("ADDCONTAINER_STATE", ApplianceState);
        Drag(MACHINE, PREP);
        Assert.Same(container, m_Prep.TreatSlot.Item);
    }

    [Fact]
    public void Appliance_RefusesWrongContainerAndIngredient_IgnoresButtonUntilFilled()
    {
        StartWithAppliance("SMOOTHIE");
        // No container yet: a fruit slice is refused; a cone is not the machine's container
        Drag(INGREDIENT_1, MACHINE);
        Drag(CONES, MACHINE);
        Assert.Null(m_Appliance.TreatSlot.Item);
        Assert.True(m_Appliance.IngredientSlots.TrueForAll(s => s.Item == null));
        Assert.Equal("ADDCONTAINER_STATE", ApplianceState);

        // With its glass: a flavour is not a fruit slice, the hatch stays shut and the flavour is refused
        Drag(CONTAINERS, MACHINE);
        Frames(1);
        Drag(VANILLA, MACHINE, () => Assert.False(HatchOpening));
        Assert.True(m_Appliance.IngredientSlots.TrueForAll(s => s.Item == null));

        // The button does nothing until both slices are in
        Tap(MACHINE_BUTTON);
        Assert.Equal("ADDINGREDIENTS_STATE", ApplianceState);
        Drag(INGREDIENT_1, MACHINE, () => Assert.True(HatchOpening));
        Assert.False(HatchOpening);
        Tap(MACHINE_BUTTON);
        Seconds(1);
        Assert.Equal("ADDINGREDIENTS_STATE", ApplianceState);
        Assert.Equal("MANGO_SLICES", (string)m_Appliance.IngredientSlots[0].Item.FoodItemId);
        Drag(INGREDIENT_2, MACHINE);
        Frames(2);
        Assert.Equal("WAITFORINPUT_STATE", ApplianceState);
    }

    [Fact]
    public void BananaSplit_TakesSauceOnlyAfterBothFlavours()
    {
        StartWithAppliance("BANANA_SPLIT", false, truck => Ingredient(truck, "CHOCOLATE_SAUCE", SAUCE));
        TreatContainer split = MakeTreat();
        Assert.Equal(new[] { eFoodItemId.SPLIT_BANANA }, split.FoodItems);
        Drag(SAUCE, PREP);
        Drag(VANILLA, PREP);
        Drag(SAUCE, PREP);
        Assert.Equal(new[] { eFoodItemId.SPLIT_BANANA, eFoodItemId.VANILLA_ICE_CREAM }, split.FoodItems);
        Drag(VANILLA, PREP);
        Drag(SAUCE, PREP);
        Assert.Equal(new[] { eFoodItemId.SPLIT_BANANA, eFoodItemId.VANILLA_ICE_CREAM, eFoodItemId.VANILLA_ICE_CREAM, eFoodItemId.CHOCOLATE_SAUCE }, split.FoodItems);
    }

    [Fact]
    public void Smoothie_TakesNoThirdSlice_ThoughItHasRoom()
    {
        StartWithAppliance("SMOOTHIE");
        TreatContainer smoothie = MakeTreat();
        Assert.Equal(new[] { eFoodItemId.MANGO_SLICES, eFoodItemId.KIWI_SLICES }, smoothie.FoodItems);
        Assert.Single(smoothie.GetAllAvailableSlots(eTreatType.SMOOTHIE));
        Drag(INGREDIENT_1, PREP);
        Assert.Equal(2, smoothie.FoodItems.Count);
    }
}
