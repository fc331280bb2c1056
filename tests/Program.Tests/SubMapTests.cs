// Sub map: opening a character's sub map, playing a level and the camera, through SubMapView, SubMapManager,
// SubMapContext and its states, MapNodes and the truck (scene builder: SubMapScene.cs; garage and supply drops: SubMapRewardTests.cs).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SubMapTests : SubMapScene
{
    /// <summary>A quick swipe to the left, released while moving.</summary>
    static void Fling(Vector3 from)
    {
        Input.SetMouse(from, true); Frames(1);
        for (int i = 1; i <= 4; i++) { Input.SetMouse(from - new Vector3(150 * i, 0, 0), true); Frames(1); }
        Input.SetMouse(from - new Vector3(750, 0, 0), false); Frames(1);
    }

    static bool StarShown(MapNode level, int star)
    {
        return Get<List<LevelButtonStar>>(level.LevelIcon, "m_Stars")[star].transform.Find("m_Star").gameObject.activeSelf;
    }

    // ---------------------------------------------------------------- jobs

    [Theory]
    [InlineData("STRAWBERRY")]
    [InlineData("CHERRY")]
    public void OpeningTheSubMapRunsTheIntroThenRevealsNewStarsAndPathsOnce(string character)
    {
        m_Character = (eCharacterId)character;
        Launch();

        // First visit: the intro scroll reveals the first level and plays the character's Level1 dialogue, which closes by itself
        int cutscenes = 0;
        OnLoad("DialogueCutscene", false, scene => cutscenes++);
        OpenSubMap();
        RunStates();
        Assert.True(SaveManager.Instance.GetSubMapIntroSeen(m_Character));
        Assert.Equal(LevelIcon.eLevelState.TO_DO, m_Scene.Levels[0].LevelIcon.LevelState);
        Assert.Equal(LevelIcon.eLevelState.LOCKED, m_Scene.Levels[1].LevelIcon.LevelState);
        Seconds(3);
        Assert.Equal(1, cutscenes);
        Assert.True(AchievementManager.Instance.HasPlayedDialogue(m_Character, "Level1"));
        Assert.Equal("SUB_MAP", FlowManager.Instance.CurrentViewNode.Key);
        AssertNear(m_Scene.Levels[0].transform.position.x, m_Scene.Manager.Truck.transform.position.x, "truck drives to the first level after the dialogue");
        Assert.Same(m_Scene.Levels[0].LevelIcon.ConfirmationButtonAnchor, m_Scene.Confirm.CurrentAnchor);
        Assert.Equal(ConfirmationButton.eState.SHOWN, m_Scene.Confirm.State);

        // Back from level 1 with two stars: the stars and the road to level 2 are revealed, and that is saved
        AchievementManager.Instance.CompleteLevel(m_Character, 0, 2);
        m_Scene = null;
        OpenSubMap();
        Assert.Equal(LevelIcon.eLevelState.LOCKED, m_Scene.Levels[1].LevelIcon.LevelState);
        RunStates();
        Assert.True(StarShown(m_Scene.Levels[0], 0) && StarShown(m_Scene.Levels[0], 1) && !StarShown(m_Scene.Levels[0], 2));
        Assert.Equal(LevelIcon.eLevelState.COMPLETE, m_Scene.Levels[0].LevelIcon.LevelState);
        Assert.Equal(LevelIcon.eLevelState.TO_DO, m_Scene.Levels[1].LevelIcon.LevelState);
        Assert.NotEqual(MapNode.eRevealState.LOCKED, m_Scene.Levels[1].RevealState);
        Assert.Equal(2, AchievementManager.Instance.GetPreviousNumberOfStars(m_Character, 0));
        Assert.Equal(LevelIcon.eLevelState.TO_DO, AchievementManager.Instance.GetPreviousLevelState(m_Character, MapNode.eLevelType.NORMAL, 1));

        // Next visit: everything is in place at once, nothing is revealed again; truck and camera wait at the last level played
        m_Scene = null;
        OpenSubMap();
        Assert.Equal(LevelIcon.eLevelState.TO_DO, m_Scene.Levels[1].LevelIcon.LevelState);
        Assert.True(StarShown(m_Scene.Levels[0], 1));
        AssertNear(m_Scene.Levels[0].transform.position.x, m_Scene.Manager.Truck.transform.position.x, "truck at the last level played");
        AssertNear(m_Scene.Levels[0].transform.position.x, CameraManager.Instance.MainCamera.transform.position.x, "camera on the last level played");
        Frames(12);
        Assert.False(m_Scene.Context.IsRunning, "still in " + m_Scene.Context.CurrentState);
        Assert.Equal(1, cutscenes);
    }

    [Fact]
    public void DialogueCutscene_WaitsForEachLinesVoiceover_ThenRecordsTheDialogueAndCloses()
    {
        Launch();
        DialogueObject dialogue = Resources.Load<DialogueObject>("Gameplay/ScriptableObjects/DialogueObjects/CHERRY/Level1");
        dialogue.DialogueInfos[0].Vo = PlaceVO("CHERRY_LINE_1", AudioClip.Create("CHERRY_LINE_1", 44100, 1, 44100, false));   // a second

        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_DIALOGUE_CUTSCENE", new Dictionary<string, object> { { "DialogueCharacter", eCharacterId.CHERRY }, { "DialogueObject", dialogue } }));
        Seconds(0.5f);
        Assert.Equal("DIALOGUE_CUTSCENE", FlowManager.Instance.CurrentViewNode.Key);
        Assert.False(AchievementManager.Instance.HasPlayedDialogue(eCharacterId.CHERRY, "Level1"));
        Seconds(1.5f);
        Assert.True(AchievementManager.Instance.HasPlayedDialogue(eCharacterId.CHERRY, "Level1"));
        Assert.Equal("SPLASH", FlowManager.Instance.CurrentViewNode.Key);
    }

    [Fact]
    public void LabOpenedFromTheSubMap_IsToldWhichSubMapToGoHomeTo()
    {
        m_Character = eCharacterId.CHERRY;
        Launch();
        OpenSubMap();
        RunStates();

        // The lab button's action (an ActionUIButton in the scene); the lab's home goes to the sub map it is handed (LabTests)
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_CREATIVITY_LAB", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive));
        for (int i = 0; i < 300 && ViewProbe.Parameters == null; i++) Frames(1);
        Assert.Equal("CHERRY", ViewProbe.Parameters[SubMapView.CHARACTER_KEY]);
    }

    [Fact]
    public void CompletingTheLevelBeforeTheGarageRevealsTheGarageThenTheRoadPastIt_AndSavesIt()
    {
        Launch();
        // Levels 1-2 done and level 3 just played; every other character's starter content is done
        SaveProgress(2);
        foreach (eCharacterId character in STRAWBERRY.Values)
            if (character != STRAWBERRY) SaveManager.Instance.SetPreGarageContentComplete(character, true);
        AchievementManager.Instance.CompleteLevel(STRAWBERRY, 2, 3);
        SaveManager.Instance.SetLastPlayedLevel(STRAWBERRY, new MapNode.LevelInfo(MapNode.eLevelType.NORMAL, 2));
        OpenSubMap();
        Assert.Equal(MapNode.eRevealState.LOCKED, m_Scene.Garage.RevealState);

        // The road to the garage (and the chest beside level 3) is revealed, then the road past the garage; the states end
        RunStates();
        Assert.Equal(LevelIcon.eLevelState.TO_DO, m_Scene.Garage.LevelIcon.LevelState);
        Assert.Equal(MapNode.eRevealState.PARTIAL, m_Scene.Levels[3].RevealState);
        Assert.True(SaveManager.Instance.GetPreGarageContentComplete(STRAWBERRY));
        Assert.True(SaveManager.Instance.Load("FREE_CONTENT_COMPLETE", false));
        Assert.Equal(LevelIcon.eLevelState.TO_DO, AchievementManager.Instance.GetPreviousLevelState(STRAWBERRY, MapNode.eLevelType.GARAGE, 0));
        Assert.Equal(MapNode.eLevelType.GARAGE, SaveManager.Instance.GetLastPlayedLevel(STRAWBERRY).Type);
    }

    [Fact]
    public void TheConfiguredGaragesPropsAreHidden_AnotherGaragesPropsStayAndFollowTheirLevel()
    {
        Launch();
        SaveProgress(3);
        // The map holds a prop group at each garage spot (config STRAWBERRY_GARAGE = 1: garage 0 is the one in use)
        ProgressionProp[] props = new ProgressionProp[2];
        OnLoad("SubMap", true, scene =>
        {
            for (int g = 0; g < 2; g++)
            {
                GarageProgressionPropGroup group = Child<GarageProgressionPropGroup>(m_Scene.Manager.gameObject, "GarageProps" + g);
                Set(group, "m_GarageIndex", g);
                Set(group, "m_LevelIndex", 2);
                props[g] = Child<ProgressionProp>(group.gameObject, "Prop", 10, 20);
                Set(group, "m_Props", new List<ProgressionProp> { props[g] });
            }
        });
        OpenSubMap();
        Assert.False(props[0].transform.parent.gameObject.activeSelf, "the props at the garage in use give way to it");
        Assert.True(props[1].transform.parent.gameObject.activeSelf, "the props at the unused garage spot stay");
        Assert.Equal(new Vector3(10, 20, 0), props[1].transform.localPosition); // level 3 done: revealed in place
    }

    [Fact]
    public void TappingALevelDrivesTheTruckThereAndThePlayButtonStartsIt()
    {
        Launch();
        SaveProgress(1);
        OpenSubMap();
        RunStates();
        MapNode level2 = m_Scene.Levels[1];
        AssertNear(m_Scene.Levels[0].transform.position.x, m_Scene.Manager.Truck.transform.position.x, "truck waits at level 1");

        Tap(level2.LevelIcon.transform.position);
        Seconds(0.5f);
        float x = m_Scene.Manager.Truck.transform.position.x;
        Assert.True(x > m_Scene.Levels[0].transform.position.x && x < level2.transform.position.x, "truck on its way: " + x);
        Seconds(2);
        AssertNear(level2.transform.position.x, m_Scene.Manager.Truck.transform.position.x, "truck reached level 2");
        Assert.Equal(ConfirmationButton.eState.SHOWN, m_Scene.Confirm.State);
        Assert.Same(level2.LevelIcon.ConfirmationButtonAnchor, m_Scene.Confirm.CurrentAnchor);

        // A locked level does not move the truck
        Tap(m_Scene.Levels[3].LevelIcon.transform.position);
        Seconds(1);
        AssertNear(level2.transform.position.x, m_Scene.Manager.Truck.transform.position.x, "truck stays for a locked level");

        Tap(m_Scene.Confirm.transform.position);
        for (int i = 0; i < 300 && ViewProbe.Parameters == null; i++) Frames(1);
        LevelDefinition level = Assert.IsType<LevelDefinition>(ViewProbe.Parameters["LevelDefinition"]);
        Assert.Equal(1, level.LevelIndex);
        Assert.Equal(STRAWBERRY, level.CharacterId);
        Assert.Equal("IN_GAME", FlowManager.Instance.CurrentViewNode.Key);
        Assert.Equal(1, SaveManager.Instance.GetLastPlayedLevel(STRAWBERRY).Index);
    }

    [Fact]
    public void DraggingScrollsTheMapWithinItsLimitsWithMomentumAndZoomEases()
    {
        Launch();
        SaveProgress(1);
        OpenSubMap();
        RunStates();
        Camera camera = CameraManager.Instance.MainCamera;
        float halfWidth = camera.aspect * camera.orthographicSize;
        float start = camera.transform.position.x;

        // A slow drag to the left moves the map the finger's way and stops with the finger
        Vector3 from = new Vector3(1400, 500, 0);
        Input.SetMouse(from, true); Frames(1);
        for (int i = 1; i <= 10; i++) { Input.SetMouse(from - new Vector3(20 * i, 0, 0), true); Frames(1); }
        Frames(5);
        Input.SetMouse(from - new Vector3(200, 0, 0), false); Frames(1);
        float dragged = camera.transform.position.x;
        Assert.True(dragged > start + 50, "the camera follows the drag: " + start + " -> " + dragged);
        Frames(10);
        AssertNear(dragged, camera.transform.position.x, "no momentum after a slow drag");

        // A fling goes on after the finger leaves, and is stopped by the map's right limit
        Fling(from);
        float released = camera.transform.position.x;
        Frames(3);
        Assert.True(camera.transform.position.x > released + 10, "momentum carries the map on");
        m_Scene.Scroller.SnapCameraToPos(new Vector3(RIGHT_LIMIT - halfWidth - 150, 0, 0));
        Fling(from);
        Seconds(2);
        AssertNear(RIGHT_LIMIT - halfWidth, camera.transform.position.x, "stopped at the right limit");

        // Zoom eases to the size the states ask for
        m_Scene.Manager.StartCoroutine(SubMapZoomController.ZoomCamera(SubMapZoomController.ZOOMED_OUT_SIZE));
        Frames(3);
        Assert.InRange(camera.orthographicSize, SubMapZoomController.NO_ZOOM_SIZE + 1, SubMapZoomController.ZOOMED_OUT_SIZE - 1);
        Seconds(1);
        Assert.Equal(SubMapZoomController.ZOOMED_OUT_SIZE, camera.orthographicSize);
    }
}
