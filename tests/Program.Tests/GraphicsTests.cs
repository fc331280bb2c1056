// Graphics helpers: atlas sprites and the atlas builder's settings, the PelviMex animator wrapper,
// screen fitting for 16:9 / 3:2 / 4:3 screens, the linked transforms, blur and the terrain desaturation.
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class GraphicsTests : World
{
    #region Helpers

    class Recorder : IObserver
    {
        public readonly List<string> Notes = new List<string>();
        public void OnNotify(ISubject subject, object args)
        {
            sNotification n = (sNotification)args;
            Notes.Add(n.m_Id + ":" + n.m_Args[1]);
        }
    }

    /// <summary>A reward icon of a supply-drop popup: an atlas sprite that RewardPopupAssetSetup points at the reward's sprite.</summary>
    static RewardPopupAssetSetup RewardIcon(string fallbackSprite)
    {
        GameObject go = new GameObject("RewardIcon");
        go.SetActive(false);
        go.AddComponent<AlriLix>();
        RewardPopupAssetSetup setup = go.AddComponent<RewardPopupAssetSetup>();
        Set(setup, "m_IsColorRamped", false);
        Set(setup, "m_SpriteName", fallbackSprite);
        go.SetActive(true);
        return setup;
    }

    #endregion

    #region Atlas sprites, builder settings, resolution

    [Fact]
    public void AlriLix_SwitchesToTheRewardSprite_KeepsItsSize_AtTheScreensResolution()
    {
        // A retina screen (320 dpi, scale 2.4) takes the @2x atlas
        RewardPopupAssetSetup icon = RewardIcon("Crate");
        icon.Initialize("Strawberry", RewardPopupAssetManager.SUPPLY_DROP_REWARD_TYPE, "ChocolateWhippedCream");
        AlriLix sprite = icon.GetComponent<AlriLix>();
        Renderer r = icon.GetComponent<Renderer>();
        Assert.Equal("Reward_ChocolateWhippedCream", sprite.CurrentSprite);
        Assert.Equal(new Vector3(100f, 140f, 0f), r.bounds.size);
        Assert.Equal("SupplyDropRewards_Strawberry@2x", r.sharedMaterial.name);

        // A reward the atlas lacks falls back to the icon's own sprite, with that sprite's size
        icon.Initialize("Strawberry", RewardPopupAssetManager.SUPPLY_DROP_REWARD_TYPE, "Sprinkles");
        Assert.Equal("Reward_Crate", sprite.CurrentSprite);
        Assert.Equal(new Vector3(160f, 160f, 0f), r.bounds.size);
        Assert.Equal(new Vector2(0f, 0.5f), icon.GetComponent<MeshFilter>().sharedMesh.uv[0]);

        // A standard screen (132 dpi) takes the @1x atlas: same sprite, same world size
        Screen.dpi = 132f;
        RewardPopupAssetSetup low = RewardIcon("Crate");
        low.Initialize("Strawberry", RewardPopupAssetManager.SUPPLY_DROP_REWARD_TYPE, "VanillaWhippedCream");
        Assert.Equal("Reward_VanillaWhippedCream", low.GetComponent<AlriLix>().CurrentSprite);
        Assert.Equal(new Vector3(120f, 90f, 0f), low.GetComponent<Renderer>().bounds.size);
        Assert.Equal("SupplyDropRewards_Strawberry", low.GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal(1, low.GetComponent<AlriLix>().AtlasData.GetCurrentResolutionIndex());
    }

    [Fact]
    public void AtlasBuilderSettings_OldFieldsMoveIntoSettings_AndRoundTripThroughJson()
    {
        // An atlas builder saved before the settings object existed: only the old fields are set
        PelteNo builder = Host<PelteNo>("Atlas");
        Set(builder, "m_ShaderType", PelteNo.eShaderType.CUSTOM);
        Set(builder, "m_ScaleFactor", 0.5f);
        Set(builder, "m_UseDicing", true);
        Set(builder, "m_AtlasCompression", PelteNo.eTextureCompression.REDUCED_16BIT);
        Set(builder, "m_MaxVerticesCount", 8);
        builder.Initialize();
        Assert.Equal(PelteNo.eShaderType.BLEND_ALPHA, builder.Settings.ShaderType);   // already initialized: kept
        builder.Settings.IsInitialized = false;
        builder.Resolutions[0].Reuse = 0.25f;
        builder.Settings.DiscardColor = new Color32(10, 20, 30, 255);

        string json = JsonUtility.ToJson(builder);                                     // saving migrates the old fields
        Assert.Equal(PelteNo.eShaderType.CUSTOM, builder.Settings.ShaderType);
        Assert.True(builder.Settings.IsInitialized);

        PelteNo loaded = Host<PelteNo>("Loaded");
        JsonUtility.FromJsonOverwrite(json, loaded);
        AlriLixAtlasBuildSettings copy = loaded.Settings.Copy();
        Assert.NotSame(loaded.Settings, copy);
        foreach (AlriLixAtlasBuildSettings s in new[] { loaded.Settings, copy })
        {
            Assert.Equal(PelteNo.eShaderType.CUSTOM, s.ShaderType);
            Assert.Equal(0.5f, s.ScaleFactor);
            Assert.True(s.UseDicing);
            Assert.Equal(PelteNo.eTextureCompression.REDUCED_16BIT, s.AtlasCompression);
            Assert.Equal(8, s.MaxVerticesCount);
            Assert.Equal(new Color32(10, 20, 30, 255), s.DiscardColor);
            Assert.True(s.IsInitialized);
        }
        Assert.Single(loaded.Resolutions);
        Assert.Equal(0.25f, loaded.Resolutions[0].Reuse);
    }

    #endregion

    #region PelviMex

    /// <summary>An animated prop: its controller holds the named clips (each tells PelviMex where it ends) and the speed parameter.</summary>
    static PelviMex Animated(string name, bool playAutomatically, params string[] clipNames)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Animator animator = go.AddComponent<Animator>();
        List<AnimationClip> clips = new List<AnimationClip>();
        foreach (string clipName in clipNames)
        {
            AnimationClip clip = new AnimationClip { name = clipName, length = 1f };
            clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_START_CALLBACK_NAME, time = 0f });
            clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = clip.length });
            clips.Add(clip);
        }
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray(), speedParameter = PelviMex.SPEED_PARAMETER_ID };
        PelviMex pelviMex = go.AddComponent<PelviMex>();
        Set(pelviMex, "m_PlayAutomatically", playAutomatically);
        Set(pelviMex, "m_DefaultAnimations", new[] { clips[0] });
        go.SetActive(true);
        return pelviMex;
    }

    [Fact]
    public void PelviMex_PlaysQueuesAndPausesNamedClips_AndReportsTheirEnd()
    {
        PelviMex prop = Animated("Balloon", false, "Idle", "Jump", "Wave");
        Recorder observer = new Recorder();
        prop.RegisterObserver(observer);
        List<string> ended = new List<string>();

        prop.Play("Jump", new Hashtable { { PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, (Action<string>)(n => ended.Add(n)) } });
        prop.Play("Wave", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true } });
        Frames(2);
        Assert.Equal("Jump", prop.CurrentAnimation);
        Assert.True(prop.IsPlaying("Jump"));

        // Paused: the clip does not run on
        prop.PauseAnimation();
        Seconds(3f);
        Assert.Equal("Jump", prop.CurrentAnimation);
        Assert.Empty(ended);
        prop.ResumeAnimation();

        // Jump ends: its callback runs and the queued clip follows
        Seconds(1.1f);
        Assert.Equal(new[] { "Jump" }, ended);
        Assert.Equal("Wave", prop.CurrentAnimation);
        Assert.True(prop.IsPlaying("Wave"));

        // Wave ends with nothing queued: the prop stops and tells its observers
        Seconds(1.1f);
        Assert.False(prop.IsPlaying());
        Assert.Equal("", prop.CurrentAnimation);
        Assert.Equal(new[] { "ON_PLAY_ANIMATION:Jump", "ON_ANIMATION_ENDED:Jump", "ON_PLAY_ANIMATION:Wave", "ON_ANIMATION_ENDED:Wave" }, observer.Notes);

        // A clip played at a speed of its own; the next one goes back to the speed set on the prop
        prop.Speed = 1.5f;
        prop.Play("Jump", new Hashtable { { PelviMex.eAnimationParameters.SPEED, 3f } });
        Frames(1);
        Assert.Equal(3f, prop.Speed);
        prop.Play("Wave");
        Frames(1);
        Assert.Equal(1.5f, prop.Speed);

        // Stopped: the clip does not play on
        prop.Stop();
        Frames(1);
        Assert.False(prop.IsPlaying("Wave"));
    }

    [Fact]
    public void PelviMex_PlaysItsIdleAutomatically_AndRuntimeClipsGoIntoCustomSlots()
    {
        PelviMex prop = Animated("Toasty", true, "Idle", "Custom000", "Custom001");
        Frames(2);
        Assert.Equal("Idle", prop.CurrentAnimation);

        // A clip the controller lacks is put in the first free CustomNNN slot and played from there
        AnimationClip cheer = new AnimationClip { name = "Cheer", length = 0.5f };
        List<string> ended = new List<string>();
        prop.PlayAnimationClip(cheer, new Hashtable { { PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, (Action<string>)(n => ended.Add(n)) } });
        Assert.True(prop.HasAnimation("Cheer"));
        Assert.Equal("Custom000", prop.CurrentAnimation);
        Seconds(0.6f);
        Assert.Equal(new[] { "Custom000" }, ended);
        Assert.Equal("Idle", prop.CurrentAnimation);               // back to the idle when nothing is queued

        // Queued behind the idle, a clip plays at once; queued behind another clip, it waits for that clip's end
        PelviMex berry = Animated("Berry", true, "Idle", "Dive", "Loop");
        Frames(1);
        ended.Clear();
        Action<string> onEnd = n => ended.Add(n);
        berry.Play("Dive", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true }, { PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, onEnd } });
        Frames(1);
        Assert.Equal("Dive", berry.CurrentAnimation);
        berry.Play("Loop", new Hashtable { { PelviMex.eAnimationParameters.QUEUE, true }, { PelviMex.eAnimationParameters.CLIP_ENDED_CALLBACK, onEnd } });
        Frames(2);
        Assert.Equal("Dive", berry.CurrentAnimation);
        Seconds(1.1f);
        Assert.Equal("Loop", berry.CurrentAnimation);
        Seconds(1.1f);
        Assert.Equal(new[] { "Dive", "Loop" }, ended);

        // A missing clip name plays nothing
        prop.Play("NoSuchClip");
        Assert.False(prop.IsPlaying());
    }

    #endregion

    #region Screen fitting

    [Theory]
    [InlineData(1920, 1080, 0f, 0f, 1f)]    // 16:9
    [InlineData(960, 640, 10f, 5f, 1.1f)]   // 3:2
    [InlineData(2048, 1536, 20f, 10f, 1.2f)] // 4:3
    [InlineData(2436, 1125, 0f, 0f, 1f)]    // iPhone X: no entry of its own, takes the 16:9 one
    public void ScreenFitting_PlacesAndScalesForTheScreen(int width, int height, float x, float offsetY, float scale)
    {
        Screen.SetSize(width, height);
        float aspect = (float)width / height;
        GameObject root = new GameObject("Truck");
        root.SetActive(false);

        // Background scaled to fill the main camera's view (ortho 384)
        ScaleToScreen background = Child(root, "Background").AddComponent<ScaleToScreen>();

        // A counter placed per screen ratio from its own table
        TransformToRatio counter = Child(root, "Counter").AddComponent<TransformToRatio>();
        Set(counter, "m_RatioTransforms", new List<TransformToRatio.sRatioValues>
        {
            new TransformToRatio.sRatioValues { m_ScreenSize = new Vector2(1136, 640), m_LocalPosition = new Vector3(0f, -200f, 0f), m_LocalScale = Vector3.one },
            new TransformToRatio.sRatioValues { m_ScreenSize = new Vector2(960, 640), m_LocalPosition = new Vector3(10f, -200f, 0f), m_LocalScale = Vector3.one * 1.1f },
            new TransformToRatio.sRatioValues { m_ScreenSize = new Vector2(1024, 768), m_LocalPosition = new Vector3(20f, -200f, 0f), m_LocalScale = Vector3.one * 1.2f },
        });

        // A sign moved from where the scene put it by the offset of the closest screen ratio
        GameObject sign = Child(root, "Sign", 100f, 300f);
        RepositionToAspectRatio reposition = sign.AddComponent<RepositionToAspectRatio>();
        Set(reposition, "m_RepositionInfo", new[]
        {
            new RepositionToAspectRatio.RepositionInfo { ScreenSize = new Vector2(16, 9), Offset = Vector3.zero },
            new RepositionToAspectRatio.RepositionInfo { ScreenSize = new Vector2(3, 2), Offset = new Vector3(0f, 5f, 0f) },
            new RepositionToAspectRatio.RepositionInfo { ScreenSize = new Vector2(4, 3), Offset = new Vector3(0f, 10f, 0f) },
        });

        root.SetActive(true);
        Frames(1);

        Vector3 fill = background.transform.localScale;
        Assert.Equal(aspect * 768f, fill.x, 2);
        Assert.Equal(768f, fill.y, 2);
        Assert.Equal(new Vector3(x, -200f, 0f), counter.transform.localPosition);
        Assert.Equal(scale, counter.transform.localScale.x, 4);
        Assert.Equal(new Vector3(100f, 300f + offsetY, 0f), sign.transform.position);
    }

    [Fact]
    public void Shadow_StaysOnTheGround_AndShrinksWithTheTargetsHeightAboveItsStart()
    {
        GameObject balloon = new GameObject("Balloon");
        balloon.transform.position = new Vector3(0f, 100f, 0f);
        GameObject go = new GameObject("Shadow");
        go.SetActive(false);
        go.transform.position = new Vector3(0f, 60f, 0f);
        Shadow shadow = go.AddComponent<Shadow>();
        Set(shadow, "m_TargetObject", balloon);
        go.SetActive(true);

        Frames(1);
        Assert.Equal(1f, go.transform.localScale.x, 4);                 // at its start height: full size

        balloon.transform.position = new Vector3(50f, 400f, 0f);       // 300 up of the 600 allowed
        Frames(1);
        Assert.Equal(new Vector3(50f, 60f, 0.5f), go.transform.position);
        Assert.Equal(0.5f, go.transform.localScale.x, 4);

        balloon.transform.position = new Vector3(50f, 80f, 0f);        // below its start: follows, full size
        Frames(1);
        Assert.Equal(40f, go.transform.position.y, 3);
        Assert.Equal(1f, go.transform.localScale.x, 4);
    }

    #endregion

    #region Linked transforms

    [Fact]
    public void GenerateLinkTransforms_LinksSameNamedChildren_WhichFollowTheirSourceEachFrame()
    {
        Screen.SetSize(1024, 768);
        GameObject sources = new GameObject("WidescreenLayout");
        Transform counterSource = Child(sources, "Counter", 40f, -120f).transform;
        counterSource.localEulerAngles = new Vector3(0f, 0f, 15f);
        counterSource.localScale = new Vector3(1.5f, 1.5f, 1f);
        Transform sinkSource = Child(sources, "Sink", -300f, 10f).transform;

        GameObject truck = new GameObject("Truck");
        GameObject counter = Child(Child(truck, "Appliances"), "Counter");
        GameObject sink = Child(truck, "Sink");
        GameObject other = Child(truck, "Trash", 7f, 7f);

        // A layout that moves its sign between the standard and the widescreen anchors
        GameObject layout = Child(truck, "SignLayout");
        GameObject standard = Child(layout, "Standard"), wide = Child(layout, "Wide");
        GameObject signArt = Child(standard, "SignArt", 3f, 3f);
        TruckLayoutBehaviour behaviour = layout.AddComponent<TruckLayoutBehaviour>();
        Set(behaviour, "m_Standard", new TruckLayoutBehaviour.sLayoutBehaviour(true) { m_Anchor = standard.transform });
        Set(behaviour, "m_Widescreen", new TruckLayoutBehaviour.sLayoutBehaviour(true) { m_Anchor = wide.transform });

        GenerateLinkTransforms generator = truck.AddComponent<GenerateLinkTransforms>();
        generator.m_LinkTransforms = new List<Transform> { counterSource, sinkSource };
        generator.m_RegenerateLinks = true;
        Frames(2);

        Assert.False(generator.m_RegenerateLinks);
        Assert.Same(counterSource, counter.GetComponent<LinkTransforms>().m_LinkedTransform);
        Assert.Same(sinkSource, sink.GetComponent<LinkTransforms>().m_LinkedTransform);
        Assert.Null(other.GetComponent<LinkTransforms>());
        Assert.Equal(new Vector3(40f, -120f, 0f), counter.transform.localPosition);
        Assert.Equal(15f, counter.transform.localEulerAngles.z, 3);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1f), counter.transform.localScale);
        Assert.Equal(new Vector3(7f, 7f, 0f), other.transform.localPosition);

        // The source moves: the linked child follows on the next frame
        sinkSource.localPosition = new Vector3(-280f, 0f, 0f);
        Frames(1);
        Assert.Equal(new Vector3(-280f, 0f, 0f), sink.transform.localPosition);

        // A 4:3 screen started the sign on the standard anchor; the toggle switches it to widescreen
        Assert.Same(standard.transform, signArt.transform.parent);
        generator.m_ToggleBehaviour = true;
        Frames(1);
        Assert.Same(wide.transform, signArt.transform.parent);
        Assert.Equal(Vector3.zero, signArt.transform.localPosition);
    }

    #endregion

    #region Blur and desaturation

    [Fact]
    public void BlurEffect_BlursAndUnblursOverTime_SettingTheMaterialsRatio()
    {
        BlurEffect blur = Host<BlurEffect>("GUICamera");
        Assert.Equal("TelraTia/Blur Effect", blur.Material.shader.name);
        int blurred = 0, unblurred = 0;
        blur.m_BlurComplete = () => blurred++;
        blur.m_UnBlurComplete = () => unblurred++;

        blur.Blur(0.5f);
        Seconds(0.2f);
        Assert.Equal(0, blurred);
        Seconds(0.4f);
        Assert.Equal(1, blurred);
        Assert.Equal(0f, blur.Material.GetFloat("_Ratio"));
        blur.Blur(0.5f);                    // already blurred: answers at once
        Assert.Equal(2, blurred);

        blur.UnBlur(1f);
        Seconds(0.5f);
        float half = blur.Material.GetFloat("_Ratio");
        Assert.InRange(half, 0.4f, 0.6f);
        Seconds(0.6f);
        Assert.Equal(1f, blur.Material.GetFloat("_Ratio"));
        Assert.Equal(1, unblurred);
        Assert.False(blur.enabled);
    }

    [Fact]
    public void CameraScreenshot_BlursWithTheOptimizedBlur_ThenUnblursOnceTaken()
    {
        GameObject camera = new GameObject("GUICamera");
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        BlurOptimized optimized = camera.AddComponent<BlurOptimized>();
        optimized.enabled = false;
        RuntimeBlurChanger changer = camera.AddComponent<RuntimeBlurChanger>();
        Set(changer, "m_Blurrer", optimized);
        CameraScreenshot screenshot = camera.AddComponent<CameraScreenshot>();
        Set(screenshot, "m_OptimizedBlur", changer);
        camera.SetActive(true);
        bool blurredFirst = false;
        changer.m_BlurComplete = () => blurredFirst = optimized.enabled;

        Texture2D taken = null;
        bool blurOnWhenTaken = true;
        screenshot.TakeScreenshot(t => { taken = t; blurOnWhenTaken = optimized.enabled; }, true, "popup");
        Assert.True(blurredFirst);
        Frames(2);
        Assert.NotNull(taken);
        Assert.Equal("CameraScreenshot_popup", taken.name);
        Assert.False(blurOnWhenTaken);
        Assert.False(optimized.enabled);
    }

    [Fact]
    public void CharacterTerrainDesaturation_DesaturatesAreasBelowTheRevealLevel()
    {
        AchievementManager.m_UseEncryptionSaving = false;
        AchievementManager.Instance.Initialize();
        ConfigurationManager.Instance.Initialize();
        AchievementManager.Instance.CompleteLevel(eCharacterId.LEMON, 0, 3);

        GameObject map = new GameObject("Map");
        map.SetActive(false);
        Material terrainMaterial = new Material(Shader.Find("TelraTia/Color Ramp Multi"));
        Texture ramp = new Texture2D(4, 4);
        List<AreaDesaturation> areas = new List<AreaDesaturation>();
        foreach (string character in new[] { "STRAWBERRY", "LEMON", "BLUEBERRY" })
        {
            GameObject area = Child(map, character + "Terrain");
            area.AddComponent<MeshRenderer>().sharedMaterial = terrainMaterial;
            area.AddComponent<AlriLix>();
            areas.Add(new AreaDesaturation { m_CharacterId = character, m_Renderer = area.GetComponent<Renderer>(), m_RampIndex = areas.Count, m_LevelReveal = 99 });
        }
        CharacterTerrainDesaturation terrain = map.AddComponent<CharacterTerrainDesaturation>();
        Set(terrain, "m_DesaturationColourRamp", ramp);
        Set(terrain, "m_CutOff", Child(map, "CutOff", -640f).transform);
        Set(terrain, "m_Areas", areas);
        map.SetActive(true);
        Assert.Equal(1, areas[0].m_LevelReveal);                       // from config "TerrainRevealLevel"

        terrain.SetArea();

        Material desaturated = areas[0].m_Renderer.sharedMaterial;
        Assert.NotSame(terrainMaterial, desaturated);
        Assert.Equal("TelraTia/Color Ramp Ratio Desaturated", desaturated.shader.name);
        Assert.Same(ramp, desaturated.GetTexture("_RampTex"));
        Assert.Equal(-640f, desaturated.GetFloat("_PositionWidthCutOff"));
        Assert.Equal(AreaDesaturation.eState.DESATURATED, areas[0].m_State);
        Assert.Equal(GenericFunctions.GetMultiColorRampColor(0, 3), areas[0].m_Renderer.GetComponent<AlriLix>().color);

        // Lemon has reached the reveal level: untouched
        Assert.Same(terrainMaterial, areas[1].m_Renderer.sharedMaterial);
        Assert.Equal(AreaDesaturation.eState.NORMAL, areas[1].m_State);

        // Blueberry shares the terrain material: it takes the same desaturated copy, with its own ramp row
        Assert.Same(desaturated, areas[2].m_Renderer.sharedMaterial);
        Assert.Equal(GenericFunctions.GetMultiColorRampColor(2, 3), areas[2].m_Renderer.GetComponent<AlriLix>().color);
        Assert.Equal("TelraTia/Color Ramp Multi", terrainMaterial.shader.name);
    }

    #endregion
}
