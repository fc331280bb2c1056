// The kitchen's extras: truck decorations (locked until their chest is opened, revealed with the star burst,
// tapped to animate), the upgraded truck, background customers wandering behind the truck and the special customer's fruit puppet.
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using Xunit;

public class KitchenExtrasTests : KitchenScene
{
    // ---- jobs ----

    [Fact]
    public void Decorations_OpenedChestRevealedOneByOneWithStarBurst_UnwonStayLocked_RevealedAnimateOnTap()
    {
        Boot("STRAWBERRY", 0);
        AchievementManager.Instance.UnlockNextChest(eCharacterId.STRAWBERRY); // chest 1: the figurine and the speaker
        PayoffStarBurstSequence burst = null, burst2 = null;
        Dictionary<string, Decoration> decorations = new Dictionary<string, Decoration>();
        m_AddToTruck = truck =>
        {
            Child(truck.transform.parent.gameObject, "VO").AddComponent<InGameVoiceOverEventHandler>();
            // the truck's pool of star bursts (one item after another takes the next)
            burst = StarBurst(truck);
            burst2 = StarBurst(truck);
            decorations["FIGURINE"] = Deco<DecorationBounce>(truck, "STRAWBERRY_DECORATIVE_FIGURINE", new Vector3(-400, 0, 0));
            decorations["SPEAKER"] = AnimatedDeco<DecorationAnimated>(truck, "STRAWBERRY_DECORATIVE_SPEAKER", new Vector3(-300, 0, 0));
            decorations["LANTERN"] = Deco<DecorationLightSequence>(truck, "STRAWBERRY_DECORATIVE_LANTERN", new Vector3(300, 0, 0));
            decorations["KEYBOARD"] = Deco<DecorationRotating>(truck, "STRAWBERRY_DECORATIVE_KEYBOARD", new Vector3(400, 0, 0));
        };
        EnterLevel("STRAWBERRY", 0, null);
        // The chest not yet won keeps its decorations locked and hidden
        Assert.True(decorations["LANTERN"].GetComponent<DecorationProgression>().IsLocked && !Visual(decorations["LANTERN"]).activeSelf);
        Assert.True(decorations["KEYBOARD"].GetComponent<DecorationProgression>().IsLocked && !Visual(decorations["KEYBOARD"]).activeSelf);
        // The opened chest's are revealed one by one: the star burst comes over the figurine, which shows; the speaker waits hidden
        Assert.True(burst.gameObject.activeSelf);
        Assert.Equal(new Vector2(-400, 0), (Vector2)burst.transform.position);
        Assert.True(Visual(decorations["FIGURINE"]).activeSelf);
        Assert.True(decorations["SPEAKER"].GetComponent<DecorationProgression>().IsLocked);
        PelviMex speaker = decorations["SPEAKER"].GetComponentInChildren<PelviMex>(true);
        Assert.Equal(new Vector3(0, 3000, 0), speaker.transform.localPosition);
        Frames(5);
        Assert.True(burst.transform.localScale.x > 0f);

        Seconds(5);
        Assert.False(burst.gameObject.activeSelf || burst2.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, speaker.transform.localPosition);
        Assert.False(decorations["SPEAKER"].GetComponent<DecorationProgression>().IsLocked);
        Assert.True(decorations["LANTERN"].GetComponent<DecorationProgression>().IsLocked && !Visual(decorations["LANTERN"]).activeSelf);
        Assert.True(AchievementManager.Instance.GetChestRewardsForCharacter(eCharacterId.STRAWBERRY)[0].HasBeenRevealed);
        Assert.False(Get<TouchBlocker>(m_View, "m_Touchblocker").gameObject.activeSelf); // the reveal over, the level goes on

        // Revealed decorations animate when tapped; a locked one does not
        Tap(new Vector3(-400, 0, 0));
        Assert.Equal(1, iTween.Count(Visual(decorations["FIGURINE"])));
        Tap(new Vector3(-300, 0, 0));
        Assert.Equal("Tap", speaker.CurrentAnimation);
        Tap(new Vector3(400, 0, 0));
        Assert.Equal(0, iTween.Count(Visual(decorations["KEYBOARD"])));
    }

    [Fact]
    public void Decorations_EachKindAnimatesWhenTapped_AndPausesWithTheGame()
    {
        CameraManager.Instance.MainCamera.orthographicSize = 384f;
        GameObject truck = new GameObject("Truck");
        truck.SetActive(false);
        DecorationLightSequence lantern = Deco<DecorationLightSequence>(truck, "LEMON_DECORATIVE_HANGING_LEI", new Vector3(-375, 0, 0));
        List<GameObject> bulbs = Lights(Visual(lantern), 3);
        Set(lantern, "m_Lights", bulbs);
        DecorationAlternatingLights casino = Deco<DecorationAlternatingLights>(truck, "CHERRY_DECORATIVE_CASINO_LIGHTS", new Vector3(-225, 0, 0));
        List<GameObject> groups = Lights(Visual(casino), 2);
        Set(casino, "m_LightGroups", groups);
        Set(casino, "m_Iterations", 4);
        DecorationRotating radio = Deco<DecorationRotating>(truck, "ORANGE_DECORATIVE_RADIO", new Vector3(-75, 0, 0));
        DecorationParticleSystem aquarium = Deco<DecorationParticleSystem>(truck, "LEMON_DECORATIVE_AQUARIUM", new Vector3(75, 0, 0));
        ParticleSystem bubbles = Particles(Visual(aquarium));
        Set(aquarium, "m_ParticleSystem", new List<ParticleSystem> { bubbles });
        DecorationBalloons balloons = Deco<DecorationBalloons>(truck, "CHERRY_DECORATIVE_BALLOONS", new Vector3(225, 0, 0));
        List<DecorationBalloons.TweeningObject> strings = new List<DecorationBalloons.TweeningObject>();
        foreach (GameObject balloon in new[] { Child(Visual(balloons), "Red"), Child(Visual(balloons), "Blue") })
            strings.Add(new DecorationBalloons.TweeningObject { m_Item = balloon, m_PunchAmount = new Vector3(0, 20, 0), m_Time = 0.5f });
        Set(balloons, "m_Objects", strings);
        DecorationAnimatedWithParticles flower = AnimatedDeco<DecorationAnimatedWithParticles>(truck, "RASPBERRY_DECORATIVE_DANCING_FLOWER", new Vector3(375, 0, 0));
        ParticleSystem petals = Particles(flower.gameObject);
        Set(flower, "m_ParticleSystem", new List<ParticleSystem> { petals });
        truck.SetActive(true);
        Frames(2);

        foreach (float x in new[] { -375f, -225f, -75f, 75f, 225f, 375f }) Tap(new Vector3(x, 0, 0));
        Assert.True(bulbs[0].activeSelf);
        Assert.Single(groups.FindAll(g => g.activeSelf));
        Assert.NotEqual(0f, Visual(radio).transform.localEulerAngles.z);
        Assert.True(bubbles.isPlaying && petals.isPlaying);
        Assert.Equal(2, iTween.Count(strings[0].m_Item) + iTween.Count(strings[1].m_Item));
        PelviMex dancer = flower.GetComponentInChildren<PelviMex>();
        Assert.Equal("Tap", dancer.CurrentAnimation);

        // The animated ones stand still while the game is paused
        PauseManager.Instance.Pause();
        Assert.Equal(0f, dancer.Speed);
        PauseManager.Instance.Resume();
        Assert.Equal(1f, dancer.Speed);

        // Each animation ends: lights off, visuals back in place
        Seconds(4);
        Assert.True(bulbs.TrueForAll(b => !b.activeSelf) && groups.TrueForAll(g => !g.activeSelf));
        Assert.Equal(0, iTween.Count(Visual(radio)) + iTween.Count(strings[0].m_Item) + iTween.Count(strings[1].m_Item));
        Assert.Equal(Vector3.zero, strings[0].m_Item.transform.localPosition);
        Assert.False(Get<bool>(balloons, "m_IsTweenig") || Get<bool>(radio, "m_IsAnimating") || Get<bool>(lantern, "m_IsAnimating"));
    }

    [Fact]
    public void DecorationBounce_PunchLastsTheSerializedDuration()
    {
        // The slip mended in DecorationBounce: the punch ran for a fixed 1 s whatever m_Duration said
        CameraManager.Instance.MainCamera.orthographicSize = 384f;
        GameObject truck = new GameObject("Truck");
        truck.SetActive(false);
        DecorationBounce figurine = Deco<DecorationBounce>(truck, "STRAWBERRY_DECORATIVE_FIGURINE", Vector3.zero);
        Set(figurine, "m_Duration", 2f);
        truck.SetActive(true);
        Frames(1);
        Tap(Vector3.zero);
        Seconds(1.5f);
        Assert.Equal(1, iTween.Count(Visual(figurine)));
        Assert.NotEqual(Vector3.one, Visual(figurine).transform.localScale);
        Seconds(0.7f);
        Assert.Equal(0, iTween.Count(Visual(figurine)));
        Assert.Equal(Vector3.one, Visual(figurine).transform.localScale);
        Assert.False(Get<bool>(figurine, "m_IsAnimating"));
    }

    [Fact]
    public void UpgradedTruck_LevelStartShowsTheTruckChosenOnTheSubMap()
    {
        m_AddToTruck = truck =>
        {
            TruckUpgradeBehaviour upgrade = Child(truck, "Awning").AddComponent<TruckUpgradeBehaviour>();
            Set(upgrade, "m_Standard", new List<GameObject> { Child(upgrade.gameObject, "Standard") });
            Set(upgrade, "m_Upgraded", new List<GameObject> { Child(upgrade.gameObject, "Upgraded") });
        };
        StartLevel("STRAWBERRY", 0);
        Assert.True(m_View.transform.Find("Truck/Awning/Standard").gameObject.activeSelf);
        Assert.False(m_View.transform.Find("Truck/Awning/Upgraded").gameObject.activeSelf);

        // The same level with the upgraded truck, as the sub map sends it once the upgrade is bought
        InGameView standard = m_View;
        LevelDefinition upgraded = LevelDefinition.CreateLevel(eCharacterId.STRAWBERRY, 0, true);
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_IN_GAME", new Dictionary<string, object> { { BaseInGameView.PARAM_KEY_LEVEL_DEFINITION, upgraded } }));
        Frames(30);
        Assert.NotSame(standard, m_View);
        Assert.False(m_View.transform.Find("Truck/Awning/Standard").gameObject.activeSelf);
        Assert.True(m_View.transform.Find("Truck/Awning/Upgraded").gameObject.activeSelf);
    }

    [Theory]
    [InlineData("LEMON")]
    [InlineData("ORANGE")]
    public void BackgroundCustomers_WanderBehindTheTruck_FlipAsTheyTurn_LeaveByTheExitBackToThePool(string character)
    {
        Boot(character, 0);
        AchievementManager.Instance.CompleteLevel((eCharacterId)character, 0, 3); // enough stars for one background customer
        EnterLevel(character, 0, OneCustomerLevel(false, 0, 30f));
        BackgroundCustomerController background = Get<BackgroundCustomerController>(m_Customers, "m_BackgroundController");
        BackgroundWander wanderer = Get<List<BackgroundWander>>(background, "m_Wanders")[0];
        Transform anchor = Get<Transform>(wanderer, "m_CustomerAnchor");
        Bounds bounds = wanderer.BoundsCollider.bounds;

        Seconds(2);
        Customer customer = wanderer.Customer;
        Assert.NotNull(customer);
        Assert.Same(anchor, customer.transform.parent);
        Assert.StartsWith("WALKING_", customer.GetComponentInChildren<PelviMex>().CurrentAnimation);

        bool flipped = false;
        float farthest = wanderer.transform.position.x;
        for (int i = 0; i < 1800 && wanderer.Customer != null; i++)
        {
            Frames(1);
            flipped |= Mathf.Abs(Mathf.DeltaAngle(anchor.eulerAngles.y, 180f)) < 1f;
            farthest = Mathf.Max(farthest, wanderer.transform.position.x);
            // steered back from the edges of the square (overshooting by at most the look-ahead)
            Vector3 p = wanderer.transform.position;
            Assert.True(p.x > bounds.min.x - 10f && p.x < bounds.max.x + 10f && p.y > bounds.min.y - 10f && p.y < bounds.max.y + 10f);
        }
        Assert.Null(wanderer.Customer);
        Assert.True(flipped && farthest > bounds.min.x + 15f);
        Assert.True(wanderer.transform.position.x < bounds.min.x + 15f);
        Assert.Equal(0f, anchor.eulerAngles.y);
        Assert.Same(Get<Transform>(m_Customers, "m_BackgroundCustomerPoolAnchor"), customer.transform.parent);
        Assert.Contains(customer, Get<MonoBehaviourPool<Customer>>(m_Customers, "m_BackgroundCustomerPool").ItemsInPool);

        // The wander is free again: the next spawn puts a customer on it
        Seconds(1.5f);
        Assert.NotNull(wanderer.Customer);
    }

    static readonly Dictionary<string, string> PUPPETS = new Dictionary<string, string>
    {
        { "SPECIAL_CUSTOMER_BLUEBERRY", "BlueberryCostumerPuppet@2x" }, { "SPECIAL_CUSTOMER_CHERRY", "CherryCostumerPuppet@2x" },
        { "SPECIAL_CUSTOMER_LEMON", "LemonCostumerPuppet@2x" }, { "SPECIAL_CUSTOMER_ORANGE", "OrangeCostumerPuppet@2x" },
        { "SPECIAL_CUSTOMER_RASPBERRY", "RasberryCostumerPuppet@2x" }, { "SPECIAL_CUSTOMER_STRAWBERRY", "StrawberryCostumerPuppet@2x" },
    };

    [Fact]
    public void SpecialCustomer_ArrivesAsItsFruitPuppet()
    {
        Boot("STRAWBERRY", 5);
        SaveManager.Instance.Save(TelraTia.Extensions.EnumExtensions.EnumToAssetName("STRAWBERRY") + "BonusRound_CurrentProbability", 1f);
        CustomerCharacter character = null;
        m_AddToTruck = truck =>
        {
            // The special customer's template holds no puppet: its loader brings the fruit's from the game's Resources
            GameObject templates = truck.transform.parent.Find("Templates").gameObject;
            character = Child(templates, "CustomerCharacter").AddComponent<CustomerCharacter>();
            Set(character, "m_CharacterOffset", new Vector3(0, -20, 0));
            ResourceAssetLoader.Loader loader = character.gameObject.AddComponent<ResourceAssetLoader.Loader>();
            Set(character, "m_Loader", loader);
            foreach (string puppet in PUPPETS.Values)
                loader.m_AssetPathList.Add(new ResourceAssetLoader.sAssetKeyValuePair { key = puppet, AssetPath = "Gameplay/Customer/Puppets/" + puppet });
        };
        EnterLevel("STRAWBERRY", 5, OneCustomerLevel(true, 0, 0.5f));
        Set(m_Customers, "m_BaseCustomerCharacter", character);
        Seconds(12);

        Customer special = OccupiedSlot().Customer;
        Assert.IsType<CustomerCharacter>(special);
        PelviMex puppetAnimator = special.GetComponentInChildren<PelviMex>();
        Assert.Equal(PUPPETS[special.CustomerData.CustomerId.Value], puppetAnimator.name);
        Assert.NotEqual("StrawberryCostumerPuppet@2x", puppetAnimator.name);
        Assert.Same(special.transform, puppetAnimator.transform.parent);
        Assert.Equal(new Vector3(0, -20, 0), puppetAnimator.transform.localPosition);
        Assert.NotNull(puppetAnimator.CurrentAnimation);
    }

    // ---- the truck's decorations, as the truck prefab holds them ----

    /// <summary>A decoration with its visual and a collider to tap, locked and revealed through its DecorationProgression.</summary>
    static T Deco<T>(GameObject truck, string id, Vector3 position) where T : DecorationNonAnimated
    {
        GameObject go = At(Child(truck, id), position);
        go.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        GameObject visual = Child(go, "Visual");
        visual.AddComponent<SpriteRenderer>();
        T deco = go.AddComponent<T>();
        Set(deco, "m_DecorationId", id);
        Set(deco, "m_RootVisualGameobject", visual);
        go.AddComponent<DecorationProgression>();
        return deco;
    }

    static T AnimatedDeco<T>(GameObject truck, string id, Vector3 position) where T : DecorationAnimated
    {
        GameObject go = At(Child(truck, id), position);
        go.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        Animated(Child(go, "Animation"), "Idle", "Tap");
        T deco = go.AddComponent<T>();
        Set(deco, "m_DecorationId", id);
        go.AddComponent<DecorationProgression>();
        return deco;
    }

    static PayoffStarBurstSequence StarBurst(GameObject truck)
    {
        PayoffStarBurstSequence burst = Child(truck, "StarBurst").AddComponent<PayoffStarBurstSequence>();
        foreach (string time in new[] { "m_IntroTime", "m_IdleTime", "m_OutroTime" }) Set(burst, time, 0.3f);
        Set(burst, "m_StarRenderer", burst.gameObject.AddComponent<MeshRenderer>());
        return burst;
    }

    static GameObject Visual(Decoration deco)
    {
        return Get<GameObject>(deco, "m_RootVisualGameobject");
    }

    static List<GameObject> Lights(GameObject parent, int count)
    {
        List<GameObject> lights = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            GameObject light = Child(parent, "Light" + i);
            light.SetActive(false);
            lights.Add(light);
        }
        return lights;
    }

    static ParticleSystem Particles(GameObject parent)
    {
        ParticleSystem particles = Child(parent, "Particles").AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = particles.main;
        main.playOnAwake = false;
        main.loop = false;
        main.duration = 1f;
        return particles;
    }
}
