// Touch stack: buttons, tap, drag and drop, scrolling and hints, driven through Input + PlayerLoop frames.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TouchTests : World
{
    #region Helpers

    /// <summary>The game's main camera (CameraManager's, tagged MainCamera, orthographic), through which touches are hit-tested.</summary>
    static Camera Cam { get { return CameraManager.Instance.MainCamera; } }

    static Vector2 ScreenOf(Vector3 world) { return Cam.WorldToScreenPoint(world); }

    /// <summary>One finger for one frame.</summary>
    static void Finger(TouchPhase phase, Vector3 world, int finger = 0)
    {
        Input.SetTouches(new Touch(finger, ScreenOf(world), phase));
        Frames(1);
    }

    static BoxCollider2D Box(GameObject go, float size)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        return box;
    }

    class Recorder : IObserver
    {
        public readonly List<object> Notes = new List<object>();
        public void OnNotify(ISubject subject, object args) { Notes.Add(args); }
    }

    /// <summary>An atlas with the given sprite names, as the AlriLix packer would write it.</summary>
    static AlriLix Sprite(GameObject parent, params string[] names)
    {
        GameObject go = new GameObject("Sprite");
        go.SetActive(false);
        go.transform.SetParent(parent.transform, false);
        AlriLixAtlasData atlas = new GameObject("Atlas").AddComponent<AlriLixAtlasData>();
        AtlasDataResolution resolution = new AtlasDataResolution(1f);
        foreach (string n in names)
        {
            atlas.Sprites.Add(n);
            resolution.SpriteDataList[n] = new SpriteData { name = n, material = "Materials/" + n,
                vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one }, uvs = new Vector2[4] };
        }
        atlas.Resolutions.Add(resolution);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        AlriLix sprite = go.AddComponent<AlriLix>();
        Set(sprite, "m_AtlasData", atlas);
        go.SetActive(true);
        return sprite;
    }

    #endregion

    #region UIButton

    [Fact]
    public void UIButton_TapInsideFiresDownUpFired_SwapsSprite_AndNotifies()
    {
        GameObject go = new GameObject("PlayButton");
        go.SetActive(false);
        Box(go, 100f);
        UIButton button = go.AddComponent<UIButton>();
        button.m_ButtonUpSpriteName = "btn_up";
        button.m_ButtonDownSpriteName = "btn_down";
        AlriLix sprite = Sprite(go, "btn_up", "btn_down");
        go.SetActive(true);
        Frames(1);
        Assert.Equal("btn_up", sprite.CurrentSprite);

        List<string> events = new List<string>();
        button.ButtonDownResponse += () => events.Add("down:" + sprite.CurrentSprite);
        button.ButtonUpResponse += () => events.Add("up");
        button.ButtonFiredResponse += () => events.Add("fired");
        Recorder observer = new Recorder();
        button.RegisterObserver(observer);

        Finger(TouchPhase.Began, new Vector3(10f, 10f, 0f));
        Assert.Equal("btn_down", sprite.CurrentSprite);
        Finger(TouchPhase.Ended, new Vector3(20f, 10f, 0f));

        Assert.Equal(new[] { "down:btn_down", "up", "fired" }, events);
        Assert.Equal("btn_up", sprite.CurrentSprite);
        Assert.Equal(new object[] { ButtonComponent.ButtonState.ButtonDown, ButtonComponent.ButtonState.ButtonUp, ButtonComponent.ButtonState.ButtonFire }, observer.Notes);
        Assert.Equal(ButtonComponent.ButtonState.ButtonIdle, button.State);
    }

    [Fact]
    public void UIButton_CancelBranches_MoveOverThreshold_LiftOutside_Disabled_Priority()
    {
        UIButton button = Host<UIButton>("Button");
        Box(button.gameObject, 100f);
        button.CancelThreshold = 30f;
        List<string> events = new List<string>();
        button.ButtonFiredResponse += () => events.Add("fired");
        button.ButtonCancelResponse += () => events.Add("cancel");
        Recorder observer = new Recorder();
        button.RegisterObserver(observer);
        Frames(1);

        // A finger sliding more than the threshold (in screen pixels) cancels; its lift fires nothing.
        Vector2 start = ScreenOf(Vector3.zero);
        Input.SetTouches(new Touch(0, start, TouchPhase.Began)); Frames(1);
        Input.SetTouches(new Touch(0, start + new Vector2(20f, 0f), TouchPhase.Moved)); Frames(1);
        Assert.Empty(events);
        Input.SetTouches(new Touch(0, start + new Vector2(40f, 0f), TouchPhase.Moved)); Frames(1);
        Input.SetTouches(new Touch(0, start, TouchPhase.Ended)); Frames(1);
        Assert.Equal(new[] { "cancel" }, events);
        Assert.Equal(ButtonComponent.ButtonState.ButtonCancel, observer.Notes[observer.Notes.Count - 1]);

        // Lifted off the collider (the mouse stands for the finger): cancelled, not fired.
        events.Clear();
        button.CancelThreshold = 0f;
        Input.SetMouse(start, true); Frames(1);
        Input.SetMouse(ScreenOf(new Vector3(200f, 0f, 0f)), true); Frames(1);
        Input.SetMouse(ScreenOf(new Vector3(200f, 0f, 0f)), false); Frames(1);
        Assert.Equal(new[] { "cancel" }, events);

        // A disabled button does not take the touch.
        events.Clear();
        button.SetEnabled(false);
        Finger(TouchPhase.Began, Vector3.zero);
        Finger(TouchPhase.Ended, Vector3.zero);
        Assert.Empty(events);
        button.SetEnabled(true);

        // Two overlapping buttons: the higher priority one swallows the touch.
        UIButton front = Host<UIButton>("Front");
        Box(front.gameObject, 100f);
        front.TouchPriority = TouchHandler.Priority.Interface1;
        bool frontFired = false;
        front.ButtonFiredResponse += () => frontFired = true;
        Frames(1);
        Finger(TouchPhase.Began, Vector3.zero);
        Finger(TouchPhase.Ended, Vector3.zero);
        Assert.True(frontFired);
        Assert.Empty(events);

        // Lowered below the other one, the first button gets it again.
        front.TouchPriority = TouchHandler.Priority.Lowest;
        button.TouchPriority = TouchHandler.Priority.Low;
        Finger(TouchPhase.Began, Vector3.zero);
        Finger(TouchPhase.Ended, Vector3.zero);
        Assert.Equal(new[] { "fired" }, events);
    }

    #endregion

    #region Tap, drag and drop

    /// <summary>A kitchen station with a drop zone collider, as the scene holds it.</summary>
    static DropZone Zone(Vector3 position, float size)
    {
        GameObject station = new GameObject("Station");
        station.SetActive(false);
        station.transform.position = position;
        GameObject zoneGo = new GameObject("DropZone");
        zoneGo.transform.SetParent(station.transform, false);
        Box(zoneGo, size);
        zoneGo.AddComponent<DropZone>();
        station.AddComponent<Station>();
        station.SetActive(true);
        return zoneGo.GetComponent<DropZone>();
    }

    static DraggableItem Draggable(Vector3 position, DraggableItem.eDragEndAction dragEnd)
    {
        GameObject go = new GameObject("Item");
        go.SetActive(false);
        go.transform.position = position;
        Box(go, 40f);
        DraggableItem item = go.AddComponent<DraggableItem>();
        Set(item, "m_DefaultDragEndAction", dragEnd);
        Set(item, "m_ScaleUpTime", 0.5f);
        go.SetActive(true);
        return item;
    }

    [Fact]
    public void TappableItem_TapOnItNotifiesObservers_TapElsewhereDoesNot()
    {
        GameObject go = new GameObject("Oven");
        go.SetActive(false);
        Box(go, 60f);
        ApplianceButton appliance = go.AddComponent<ApplianceButton>();
        go.SetActive(true);
        Recorder observer = new Recorder();
        appliance.RegisterObserver(observer);
        Frames(1);

        Finger(TouchPhase.Began, new Vector3(300f, 0f, 0f));
        Finger(TouchPhase.Ended, new Vector3(300f, 0f, 0f));
        Assert.Empty(observer.Notes);

        Finger(TouchPhase.Began, new Vector3(10f, 10f, 0f));
        Finger(TouchPhase.Ended, new Vector3(10f, 10f, 0f));
        Assert.Equal(new object[] { ApplianceButton.APPLIANCE_TAPPED_EVENT, TouchableItem.eTouchState.TOUCH_BEGIN, TouchableItem.eTouchState.TOUCH_END }, observer.Notes);

        // Tapped on finger up: only a lift on the item taps it.
        Set(appliance, "m_Type", TappableItem.eTapType.ON_FINGER_UP);
        observer.Notes.Clear();
        Finger(TouchPhase.Began, Vector3.zero);
        Finger(TouchPhase.Moved, new Vector3(300f, 0f, 0f));
        Finger(TouchPhase.Ended, new Vector3(300f, 0f, 0f));
        Assert.DoesNotContain(ApplianceButton.APPLIANCE_TAPPED_EVENT, observer.Notes);
        observer.Notes.Clear();
        Finger(TouchPhase.Began, Vector3.zero);
        Finger(TouchPhase.Ended, new Vector3(20f, 0f, 0f));
        Assert.Equal(new object[] { TouchableItem.eTouchState.TOUCH_BEGIN, ApplianceButton.APPLIANCE_TAPPED_EVENT, TouchableItem.eTouchState.TOUCH_END }, observer.Notes);
    }

    [Fact]
    public void DraggableItem_DroppedOnZone_IsVerifiedAndTaken()
    {
        DropZone zone = Zone(new Vector3(200f, 0f, 0f), 120f);
        DraggableItem item = Draggable(new Vector3(-200f, 0f, 0f), DraggableItem.eDragEndAction.MOVE_BACK);
        List<DraggableItem> verified = new List<DraggableItem>(), taken = new List<DraggableItem>();
        zone.OnDropZoneVerification += (i, accept) => { verified.Add(i); accept(true); };
        zone.OnItemDropped += i => { taken.Add(i); i.OnDragEnd(DraggableItem.eDragEndAction.DESTROY); };
        Frames(1);

        Finger(TouchPhase.Began, new Vector3(-200f, 0f, 0f));
        Assert.True(item.IsBeingDragged);
        for (int x = -150; x <= 200; x += 50) Finger(TouchPhase.Moved, new Vector3(x, 0f, 0f));
        Assert.Equal(200f, item.transform.position.x, 1);
        Finger(TouchPhase.Ended, new Vector3(200f, 0f, 0f));
        Frames(1);

        Assert.Contains(item, verified);
        Assert.Equal(new[] { item }, taken);
        Assert.True(item == null);
    }

    [Fact]
    public void DraggableItem_DroppedOutsideOrRefused_GoesBackAsItsDragEndActionSays()
    {
        DropZone zone = Zone(new Vector3(200f, 0f, 0f), 120f);
        zone.OnDropZoneVerification += (i, accept) => accept(false);
        bool taken = false;
        zone.OnItemDropped += i => taken = true;
        DraggableItem moveBack = Draggable(new Vector3(-200f, 0f, 0f), DraggableItem.eDragEndAction.MOVE_BACK);
        Frames(1);

        // Refused by the zone: moves back to where it was over about a second.
        Finger(TouchPhase.Began, new Vector3(-200f, 0f, 0f));
        for (int x = -150; x <= 200; x += 50) Finger(TouchPhase.Moved, new Vector3(x, 0f, 0f));
        Finger(TouchPhase.Ended, new Vector3(200f, 0f, 0f));
        Assert.False(taken);
        Frames(3);
        Assert.True(moveBack.transform.position.x > -190f);
        Seconds(1.5f);
        Assert.Equal(new Vector3(-200f, 0f, 0f), moveBack.transform.localPosition);
        Assert.False(moveBack.IsBeingDragged);

        // Dropped on empty floor: disappears and grows back in place over its scale-up time.
        DraggableItem reappear = Draggable(new Vector3(-200f, 200f, 0f), DraggableItem.eDragEndAction.DISAPEAR_REAPEAR);
        Frames(1);
        Finger(TouchPhase.Began, new Vector3(-200f, 200f, 0f));
        for (int y = 150; y >= -100; y -= 50) Finger(TouchPhase.Moved, new Vector3(0f, y, 0f));
        Finger(TouchPhase.Ended, new Vector3(0f, -100f, 0f));
        Assert.Equal(new Vector3(-200f, 200f, 0f), reappear.transform.localPosition);
        Assert.True(reappear.transform.localScale.x < 0.5f);
        Seconds(0.7f);
        Assert.Equal(1f, reappear.transform.localScale.x, 2);
    }

    #endregion

    #region Scrolling

    /// <summary>A finger dragged from one world point to another in steps, one frame each (no lift).</summary>
    static void Drag(Vector3 from, Vector3 to, int steps)
    {
        Finger(TouchPhase.Began, from);
        for (int i = 1; i <= steps; i++) Finger(TouchPhase.Moved, Vector3.Lerp(from, to, (float)i / steps));
    }

    [Fact]
    public void ScrollCameraController_FollowsDrag_KeepsMomentum_ClampsToLimits()
    {
        GameObject map = new GameObject("SubMapScroller");
        map.SetActive(false);
        Camera moving = new GameObject("MapCamera").AddComponent<Camera>();
        moving.orthographicSize = 384f;
        moving.transform.position = new Vector3(0f, 0f, -100f);
        Transform left = new GameObject("Left").transform, right = new GameObject("Right").transform;
        left.position = new Vector3(-1500f, 0f, 0f);
        right.position = new Vector3(1500f, 0f, 0f);
        ScrollCameraController scroller = map.AddComponent<ScrollCameraController>();
        Set(scroller, "m_MovingCamera", moving);
        Set(scroller, "m_LeftLimit", left);
        Set(scroller, "m_RightLimit", right);
        GameObject buttonGo = new GameObject("MapButton");
        buttonGo.transform.SetParent(map.transform, false);
        Box(buttonGo, 100f);
        UIButton button = buttonGo.AddComponent<UIButton>();
        bool fired = false, cancelled = false;
        button.ButtonFiredResponse += () => fired = true;
        button.ButtonCancelResponse += () => cancelled = true;
        map.SetActive(true);
        Frames(1);

        // A slow drag to the left (starting on a button) moves the map camera right and cancels the button; held still, no momentum.
        Drag(Vector3.zero, new Vector3(-400f, 0f, 0f), 8);
        float dragged = moving.transform.position.x;
        Assert.InRange(dragged, 300f, 400f);
        Assert.True(cancelled);
        Seconds(1f);
        Finger(TouchPhase.Ended, new Vector3(-400f, 0f, 0f));
        Frames(10);
        Assert.Equal(dragged, moving.transform.position.x);
        Assert.False(fired);

        // A flick keeps the camera going after the lift, slowing down, until the right limit stops it.
        Drag(new Vector3(300f, 0f, 0f), new Vector3(0f, 0f, 0f), 2);
        Finger(TouchPhase.Ended, new Vector3(-150f, 0f, 0f));
        float afterLift = moving.transform.position.x;
        Frames(2);
        Assert.True(moving.transform.position.x > afterLift);
        Seconds(3f);
        float halfWidth = moving.aspect * moving.orthographicSize;
        Assert.Equal(1500f - halfWidth, moving.transform.position.x, 2);

        // Dragged the other way past the left limit: clamped there too.
        Drag(new Vector3(-600f, 0f, 0f), new Vector3(600f, 0f, 0f), 4);
        Drag(new Vector3(-600f, 0f, 0f), new Vector3(600f, 0f, 0f), 4);
        Drag(new Vector3(-600f, 0f, 0f), new Vector3(600f, 0f, 0f), 4);
        Assert.Equal(-1500f + halfWidth, moving.transform.position.x, 2);
    }

    [Fact]
    public void ScrollItemController_FollowsDrag_SnapsToClosest_FlickGlidesAndStopsAtTheEnd()
    {
        GameObject root = new GameObject("StoreScroller");
        root.SetActive(false);
        ScrollDataItem[] items = new ScrollDataItem[5];
        for (int i = 0; i < items.Length; i++)
        {
            GameObject item = new GameObject("Item" + i);
            item.transform.SetParent(root.transform, false);
            item.transform.localPosition = new Vector3(i * 300f, 0f, 0f);
            items[i] = item.AddComponent<ScrollDataItem>();
        }
        StoreScrollItemController scroller = root.AddComponent<StoreScrollItemController>();
        Set(scroller, "m_IsLooping", false);
        root.SetActive(true);
        Frames(1);
        Assert.Same(items[0], scroller.GetSelectedComponent());

        // The content follows the finger: dragged 400 left, the items are 400 left.
        Drag(Vector3.zero, new Vector3(-400f, 0f, 0f), 4);
        Assert.Equal(-400f + 300f, items[1].transform.position.x, 1);
        Seconds(0.5f);
        Finger(TouchPhase.Ended, new Vector3(-400f, 0f, 0f));
        Seconds(1f);
        Assert.Same(items[1], scroller.GetSelectedComponent());
        Assert.Equal(0f, items[1].transform.position.x, 1);

        // A flick glides on after the lift and stops on the last item (no looping past the end).
        Drag(Vector3.zero, new Vector3(-300f, 0f, 0f), 2);
        Finger(TouchPhase.Ended, new Vector3(-450f, 0f, 0f));
        float afterLift = scroller.ScrollPosition;
        Frames(2);
        Assert.True(scroller.ScrollPosition > afterLift);
        Seconds(3f);
        Assert.Same(items[4], scroller.GetSelectedComponent());
        Assert.Equal(0f, items[4].transform.position.x, 1);
        Assert.Equal(1200f, scroller.ScrollPosition, 1);
    }

    #endregion

    #region Hints

    /// <summary>A scene object that hints itself when HintManager asks for a reminder.</summary>
    class Hintable : IHintable
    {
        public readonly List<string> Calls = new List<string>();
        public HintManager.eHintPriority HintPriority { get { return HintManager.eHintPriority.HIGH; } }
        public void PlayDropZoneHint(TouchableItem item) { Calls.Add("zone"); }
        public void StopDropZoneHint(TouchableItem item) { Calls.Add("stopzone"); }
        public bool PlayReminderHint() { Calls.Add("remind@" + Mathf.RoundToInt(Time.time)); return true; }
        public void StopReminderHint() { Calls.Add("stop"); }
    }

    [Fact]
    public void HintManager_RemindsAfterIdleDelay_StopsWhenThePlayerDrags()
    {
        HintManager hints = HintManager.Instance;
        hints.IsRespectingRequests = false; // as the creativity lab sets it: no customer requests needed
        Hintable hintable = new Hintable();
        hints.RegisterHintable(hintable);
        Draggable(new Vector3(-200f, 0f, 0f), DraggableItem.eDragEndAction.SNAP_BACK);

        Seconds(4.5f);
        Assert.Empty(hintable.Calls);
        Seconds(1f);
        Assert.Equal(new[] { "remind@5" }, hintable.Calls);

        // The player picks an item up: the reminder stops and the drop zones light up; the drop restarts the idle delay.
        hintable.Calls.Clear();
        Drag(new Vector3(-200f, 0f, 0f), new Vector3(0f, 0f, 0f), 4);
        Assert.Equal(new[] { "stop", "zone" }, hintable.Calls);
        Seconds(6f);
        Assert.Equal(new[] { "stop", "zone" }, hintable.Calls);
        Finger(TouchPhase.Ended, Vector3.zero);
        Assert.Equal("stopzone", hintable.Calls[2]);
        Seconds(4.5f);
        Assert.Equal(3, hintable.Calls.Count);
        Seconds(1f);
        Assert.StartsWith("remind@", hintable.Calls[3]);

        // Reminders turned off, as the trash tutorial does: none comes until they are turned on again, then after the idle delay.
        hintable.Calls.Clear();
        hints.IsReminderEnabled = false;
        Seconds(12f);
        Assert.DoesNotContain(hintable.Calls, c => c.StartsWith("remind@"));
        hints.IsReminderEnabled = true;
        Seconds(5.5f);
        Assert.Contains(hintable.Calls, c => c.StartsWith("remind@"));
    }

    [Fact]
    public void HandHints_TapPathMultiPathShake_RunToTheirEndCallbacks()
    {
        // Tap and single path hints through HintManager's own hint prefabs.
        HintManager hints = HintManager.Instance;
        bool tapDone = false, dragDone = false;
        Assert.True(hints.ShowTapHint(new Vector3(100f, 100f, 0f), () => tapDone = true, HintManager.eTapHintType.HAND_HINT));
        Seconds(0.3f);
        Assert.False(tapDone);
        Seconds(1.5f);
        Assert.True(tapDone);

        Assert.True(hints.ShowDragHint(new Vector3(-300f, 0f, 0f), new Vector3(300f, 0f, 0f), () => dragDone = true));
        Seconds(1f);
        Assert.False(dragDone);
        Seconds(5f);
        Assert.True(dragDone);

        // Multi path (two paths, one after the other) and shake hints, hosted as a minigame scene holds them.
        GameObject multiGo = new GameObject("MultiPathHint");
        multiGo.SetActive(false);
        GameObject anchor = new GameObject("Paths");
        anchor.transform.SetParent(multiGo.transform, false);
        for (int i = 0; i < 2; i++)
        {
            GameObject path = new GameObject("Path" + i);
            path.transform.SetParent(anchor.transform, false);
            path.transform.localPosition = new Vector3(0f, i * 200f, 0f);
            path.AddComponent<BezierPath>();
        }
        MultiPathHint multi = multiGo.AddComponent<MultiPathHint>();
        Set(multi, "m_PathsAnchor", anchor);
        multiGo.SetActive(true);
        ShakeHint shake = Host<ShakeHint>();
        Frames(1);

        List<string> ended = new List<string>();
        multi.OnDoneDelegate = () => ended.Add("multi");
        shake.OnDoneDelegate = () => ended.Add("shake");
        multi.StartHint();
        shake.StartHint();
        Assert.True(multi.IsPlaying && shake.IsPlaying);
        Seconds(6f);
        ended.Sort();
        Assert.Equal(new[] { "multi", "shake" }, ended);
        Assert.False(multi.IsPlaying || shake.IsPlaying);
    }

    #endregion
}
