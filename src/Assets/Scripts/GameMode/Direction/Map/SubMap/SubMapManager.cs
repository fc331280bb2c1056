/*
 * Runs the sub-map hub for one character. It reacts to taps on map nodes, the scroll camera and a
 * confirmation button, and moves the truck along paths found between nodes. From each tap it
 * decides whether to select a level, open a reward, start a garage repair or launch gameplay.
 * Awake collects the child map nodes and subscribes to them, and Initialize must then be called
 * with the character to restore the saved node, place the trucks and camera, and set up
 * progression. The selected and last-selected level fields are the state most handlers read and
 * rewrite, and they are saved through the save manager. A hint timer and a voiceover reminder
 * timer run beside the tap handling, and returns from the store or a dialogue view arrive through
 * GainFocus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

//This class handles all the gameplay events for the submap hub game mode, including rendering information
//and triggering events for animation playback and ingame event handling
public class SubMapManager : Observer
{
    /// <summary>
    /// Added to a garage node's position when scrolling to it from far away, so the camera stops
    /// 220 units to the right of the garage.
    /// </summary>
    public static readonly Vector3 GARAGE_SCROLL_OFFSET = new Vector3(220, 0, 0);
    public const string SAVE_ROUGH_PATH_FTUX_SEEN_KEY = "RoughPathFtuxSeen";
    public const string SAVE_ROUGH_PATH_FTUX_FIRST_DRIVE = "RoughPathFirstDrive";
    /// <summary>
    /// Length of the serialized progression prop sound array, which Initialize hands to the
    /// progression component.
    /// </summary>
    public const int PROGRESSION_PROP_SFX_NUMBER = 5;
    /// <summary>
    /// Static, so it is shared by every instance; while true, the voiceover reminder is not
    /// restarted after an inactivity voiceover ends.
    /// </summary>
    public static bool m_StopTimer = false;

    private const string PLAY_BUTTON_ACTION = "GO_TO_IN_GAME";
    private const string STORE_VIEW_KEY = "STORE_POPUP";
    private const string DIALOGUE_VIEW_KEY = "DIALOGUE_CUTSCENE";
    /// <summary>
    /// Read with a fallback of 3 in GainFocus to decide whether a purchase that did not unlock this
    /// character sends the player to the main menu.
    /// </summary>
    private const string CONFIG_KEY_FOR_LEVEL = "WorldMapAreasRevealLevel";
    /// <summary>
    /// Horizontal gap in world units between a target node and the main camera; above it the camera
    /// tweens to the node, otherwise it snaps.
    /// </summary>
    private const float MINIMUM_DISTANCE_FOR_CAMERA_SCROLL = 5.0f;
    /// <summary>
    /// Seconds before the inactivity event fires; the 2-second value below replaces it on node taps
    /// while no monument is unlocked.
    /// </summary>
    private const float DEFAULT_REMINDER_TIME = 12.0f;
    private const float FTUX_TAP_PLAY_REMINDER_TIME = 2.0f;
    /// <summary>
    /// Seconds Initialize waits before showing the confirm button on an unplayed level.
    /// </summary>
    private const float CONF_BUTTON_SHOW_DELAY = 1.0f;

    [SerializeField][Header("UI Manager")] protected SubMapUIManager m_UIManager;
    [SerializeField][Header("Scroller")] protected ScrollCameraController m_Scroller;
    [SerializeField][Header("Truck Manager")] protected TruckManager m_TruckManager;
    [SerializeField][Header("Creativity Lab")] protected CreativityLabButton m_CreativityLabButton;
    [SerializeField][Header("Confirmation Button")] protected ConfirmationButton m_ConfirmationButton;
    [SerializeField][Header("Store")] protected StoreLauncher m_StoreLauncher;
    [SerializeField] protected float m_ScrollToTime = 0.75f;
    /// <summary>
    /// Makes the next truck move play in reverse; set when leaving a garage without an upgrade, and
    /// cleared after every pathfinding call.
    /// </summary>
    protected bool m_NextTruckMoveInReverse;
    /// <summary>
    /// Garage icon from the last accepted garage tap; store results and truck arrival are compared
    /// against its target node.
    /// </summary>
    protected GarageLevelIcon m_SelectedGarage;
    /// <summary>
    /// Set in GainFocus after a purchase that did not include this character's pack, and read by
    /// OnPurchaseSuccess.
    /// </summary>
    protected bool m_GoToMainMenu;
    /// <summary>
    /// Set when a garage finishes with an upgrade; OnNodeReached consumes it once to run the
    /// upgrade effect on arrival.
    /// </summary>
    protected bool m_PlayUpgradeEffect;
    [SerializeField][Header("Rain")] protected SubMapRain m_SubMaprain; 

    protected eCharacterId m_Character;
    protected SubMapProgression m_ProgressionManager;
    protected MapNodeManager m_NodeManager;
    protected bool m_SkipMarketing;
    private SubMapPathFinder m_PathFinder = new SubMapPathFinder();
    /// <summary>
    /// Node the truck is driving to; for a chest selection it is the chest's first connected node.
    /// OnScrollToDone reuses it to restart the move.
    /// </summary>
    private MapNode m_CurrentTruckTarget;
    /// <summary>
    /// A freshly constructed LevelInfo serves as the empty selection and is restored on reset and
    /// on truck swap.
    /// </summary>
    private MapNode.LevelInfo m_SelectedLevel = new MapNode.LevelInfo();
    private MapNode.LevelInfo m_LastSelectedLevel = new MapNode.LevelInfo();
    /// <summary>
    /// Level icon whose hint is playing now, or null when no level hint is active.
    /// </summary>
    private LevelIcon m_HintTarget;
    [SerializeField] [Header("Hint Info")] protected float m_HintInactivityTime = 5.0f;
    /// <summary>
    /// Restarted with m_HintInactivityTime on each start; when it runs out, PlayHint picks a new
    /// target.
    /// </summary>
    private Timer m_HintTimer = new Timer(0.0f);
    /// <summary>
    /// Both lists are cleared and rebuilt by the UpdateRewardHintTargets and
    /// UpdateNextLevelHintTargets methods.
    /// </summary>
    private List<SupplyDropRewardContext> m_RewardHintTargets = new List<SupplyDropRewardContext>();
    private List<LevelIcon> m_LevelHintTargets = new List<LevelIcon>();

    [SerializeField] [Header("Locked Path Transparency")] protected float m_LockedPathTransparency = 0.25f;
    [SerializeField] [Header("Progression Props SFX List")] protected AudioClip[] m_ProgressionPropsSFXList = new AudioClip[PROGRESSION_PROP_SFX_NUMBER];

    /// <summary>
    /// While false, OnNotify ignores every notification, so taps, confirm presses and scroll
    /// cancels all have no effect.
    /// </summary>
    private bool m_HandleTouches = true;
    private Timer m_VOTimer = new Timer(DEFAULT_REMINDER_TIME);
    /// <summary>
    /// Packs from the purchase that started a repair; OnRepairSequenceDoneAndZoomedOut plays the
    /// new-reward sequence once for them and clears the list.
    /// </summary>
    private List<string> m_UnlockedPacks = new List<string>();
    /// <summary>
    /// The intro scroll and the intro dialogue can finish in either order; IntroDone runs when the
    /// second of the two flags is set.
    /// </summary>
    private bool m_IntroScrollDone = false;
    private bool m_IntroDialogueDone = false;
    /// <summary>
    /// Stored by IntroScrollDone and run then cleared by IntroDone, but only when the character has
    /// no completed level.
    /// </summary>
    private Action m_OnIntroDone;
    /// <summary>
    /// Sent with the inactivity event; it becomes false once a node selection or garage return is
    /// handled.
    /// </summary>
    public bool m_WaitForAreaSelection = true;

    private SubMapMarketing m_Marketing;
    //MEMBER ACCESSORS
    public SubMapUIManager UIManager { get { return m_UIManager; } }
    public ScrollCameraController Scroller { get { return m_Scroller; } }
    public SubMapTruck Truck { get { return m_TruckManager.Truck; } }
    public TruckManager TruckManager { get { return m_TruckManager; } }
    public CreativityLabButton CreativityLabButton { get { return m_CreativityLabButton; } }
    public bool HandleTouches {
        get {
            return m_HandleTouches;
        }
        // The setter also passes the value to the scroller, so camera dragging is turned on and
        // off together with taps.
        set {
            m_HandleTouches = value;
            if (m_Scroller != null) {
                m_Scroller.HandleTouches = m_HandleTouches;
            }
        }
    }
    public eCharacterId Character { get { return m_Character; } }
    public SubMapProgression Progression { get { return m_ProgressionManager; } }
    public List<MapNode> MapNodes { get { return m_NodeManager.MapNodes; } }
    public MapNodeManager NodeManager { get { return m_NodeManager; } }
    public bool SkipMarketing
    {
        get { return m_SkipMarketing; }
        set { m_SkipMarketing = value; }
    }

    protected virtual void Awake()
    {    
        // GetComponentsInChildren without the inactive flag returns only nodes on active objects,
        // including this object and nested children.
        m_NodeManager = new MapNodeManager(new List<MapNode>(gameObject.GetComponentsInChildren<MapNode>()));
        if(MapNodes.Count == 0) {
            Debug.LogError("No map nodes found.");
        }

        // Each node reports a tap to OnNotify with its level index as the argument.
        foreach (MapNode node in MapNodes) {
            node.RegisterObserver(this);
        }

        if (m_Scroller != null) {
            m_Scroller.RegisterObserver(this);
        }

        // These handlers are removed again in OnDestroy.
        m_HintTimer.m_OnDone += OnHintTimerDone;
        m_VOTimer.m_OnDone += OnTimerDone;
        m_VOTimer.IsHandlingPauseManager = true;
        m_SkipMarketing = false;
    }

    protected void Update()
    {
        // The voiceover timer ticks every frame, while the hint timer only advances when the game
        // is not paused.
        m_VOTimer.Update();

        // Do not update tutorial timers if game is paused
        if(!PauseManager.Instance.IsPaused) {
        m_HintTimer.Update();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_Scroller != null) {
            m_Scroller.UnregisterObserver(this);
        }

        for (int i = 0; i < MapNodes.Count; i++) {
            MapNodes[i].UnregisterObserver(this);
        }

        if (m_ConfirmationButton != null) {
            m_ConfirmationButton.UnregisterObserver(this);
        }

        m_HintTimer.m_OnDone -= OnHintTimerDone;
        m_VOTimer.m_OnDone -= OnTimerDone;

        m_Marketing.Destroy();
        m_Marketing = null;
    }

    /// <summary>
    /// Prepares the hub for one character, and the order matters. The saved node is loaded first.
    /// The trucks are then initialized and snapped to the start node, and the active truck is moved
    /// to the saved node. The camera snaps to that same node. Progression is set up last with the
    /// node manager, prop sounds and rain.
    /// </summary>
    public void Initialize(eCharacterId character)
    {
        m_Character = character;

        if (m_Marketing == null)
        {
            m_Marketing = new SubMapMarketing();
        }

        if (m_NodeManager == null || MapNodes == null) {
            m_NodeManager = new MapNodeManager(new List<MapNode>(gameObject.GetComponentsInChildren<MapNode>()));
        }

        m_NodeManager.ChangeLockedPathTransparency(m_LockedPathTransparency);

        MapNode node = LoadLastSelectedNode();

        m_TruckManager.Initialize(m_Character, OnTrucksSwapped);
        SnapTrucksToStart();
        // An index above -1 means a level was saved; with none, the truck stays on the start node.
        if (Truck != null && m_LastSelectedLevel.Index > -1) {            
            Truck.SnapToPosition(node.transform.position);
        }

        if (m_Scroller != null) {
            m_Scroller.SnapCameraToPos(node.transform.position);
        }

        m_CreativityLabButton.Initialize(); 

        if (m_ConfirmationButton != null) {
            m_ConfirmationButton.RegisterObserver(this);
            m_ConfirmationButton.Hide(true);

            // A normal level with zero stars becomes the selection and gets the confirm button
            // after the delay; any other restored node starts hints instead.
            if (node.LevelType == MapNode.eLevelType.NORMAL && AchievementManager.Instance.GetNumberOfStars(m_Character, node.LevelIndex) == 0) {
                m_SelectedLevel = new MapNode.LevelInfo(node.LevelType, node.LevelIndex);
                node.LevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
                StartCoroutine(ShowConfirmationButtonDelayed());
            } else {
                PlayHint();
            }
        }

        // The progression component is added only on the first call, so a later Initialize reuses
        // it.
        if (m_ProgressionManager == null) {
            m_ProgressionManager = this.gameObject.AddComponent<SubMapProgression>();
        }
        m_ProgressionManager.Initialize(this, m_NodeManager, m_ProgressionPropsSFXList, m_SubMaprain);
    }

    /// <summary>
    /// Each accepted notification stops the current hint and restarts the voiceover reminder before
    /// it is routed by sender type. A map node must send an int level index, and a scroller sending
    /// "CANCEL_TOUCHES" restarts the hint countdown. The three checks are separate ifs, so each is
    /// tested on every call.
    /// </summary>
    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        if (!m_HandleTouches){
            return;
        }

        StopHintTimer();
        StartVOTimer();

        if (aSubject is MapNode && aArgs is int)
        {
            MapNode node = aSubject as MapNode;
            int index = (int)aArgs;
            HandleNodeButtonFired(node, index);
        }

        if (aSubject is ConfirmationButton)
        {
            HandleConfirmationButtonFired();
        }

        if (aSubject is ScrollCameraController && aArgs is string && (string)aArgs == "CANCEL_TOUCHES")
        {
            StartHintTimer();
        }
    }

    /// <summary>
    /// Runs when the hub regains focus and branches on the view that was last active. From the
    /// store it reads the UNLOCKED_PACK_NAMES list. A missing or empty list returns the garage
    /// without an upgrade and shows the confirm button. A list with "UnlockAll" or this character's
    /// pack starts the repair if the garage node is not locked, and unlocks the garage otherwise.
    /// From the dialogue view it completes the intro dialogue step.
    /// </summary>
    public void GainFocus(Dictionary<string, object> parameters)
    {
        if (FlowManager.Instance.LastActiveViewKey == STORE_VIEW_KEY) {
            if (parameters.ContainsKey("UNLOCKED_PACK_NAMES") && parameters["UNLOCKED_PACK_NAMES"] is List<string>) {
                List<string> packs = parameters["UNLOCKED_PACK_NAMES"] as List<string>;

                if (packs.Count == 0) {
                    m_ConfirmationButton.Show();
                    m_SelectedGarage.GarageSequenceComplete(false);
                } else {
                    if (packs.Contains("UnlockAll") || packs.Contains(GenericFunctions.GetPackName(m_Character))) {
                        if (m_SelectedGarage.TargetMapNode.RevealState != MapNode.eRevealState.LOCKED) {
                            OnRepairStarted();
                            m_SelectedGarage.StartRepairSequence();
                            m_TruckManager.SelectTruck(SubMapTruck.eTruckType.UPGRADED);
                            m_UnlockedPacks = packs;
                        } else {
                            m_SelectedGarage.Unlock();
                            m_CreativityLabButton.NewRewardSequence();
                            m_ConfirmationButton.Show();
                        }
                    } else {
                        // The completed-level count here is taken without a character. Example
                        // with the fallback of 3: three completed levels set the flag, and
                        // OnPurchaseSuccess then goes to the main menu.
                        int levelReveal = ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_FOR_LEVEL, 3);
                        m_GoToMainMenu = AchievementManager.Instance.GetNumLevelsCompleted() >= levelReveal;
                    }
                    // For every other character whose pack is in the list, both purchase-refresh
                    // seen flags are set to false, and Save then persists them.
                    foreach (eCharacterId id in eCharacterId.STRAWBERRY.Values) {
                        if (id != m_Character && packs.Contains(GenericFunctions.GetPackName(id))) {
                            SaveManager.Instance.SetSubMapPurchaseRefreshSeen(id, false);
                            SaveManager.Instance.SetMainMenuPurchaseRefreshSeen(id, false);
                        }
                    }
                    SaveManager.Instance.Save();
                    OnPurchaseSuccess();
                }
            } else {
                m_ConfirmationButton.Show();
                m_SelectedGarage.GarageSequenceComplete(false);
            }
        } else if (FlowManager.Instance.LastActiveViewKey == DIALOGUE_VIEW_KEY) {
            IntroDialogDone();
        }
    } 

    /// <summary>
    /// IntroDialogDone and IntroScrollDone form a two-step handshake. Whichever call comes second
    /// triggers IntroDone. The scroll step also supplies the callback to run at the end.
    /// </summary>
    public void IntroDialogDone() 
    {
        m_IntroDialogueDone = true;
        if (m_IntroScrollDone) {
            IntroDone();
        }
    }

    public void IntroScrollDone(Action onDone)
    {
        m_OnIntroDone = onDone;
        m_IntroScrollDone = true;
        if (m_IntroDialogueDone) {
            IntroDone();
        }
    }

    public void StopVOTimer ()
    {
        m_VOTimer.Stop ();
    }

    public void StartVOTimer()
    {
        StartVOTimer(DEFAULT_REMINDER_TIME);
    }

    /// <summary>
    /// Overwrites the countdown length before starting, so a later call without a duration restores
    /// the 12-second default.
    /// </summary>
    public void StartVOTimer (float duration)
    {
        m_VOTimer.StartTime = duration;
        m_VOTimer.Start ();
    }

    /// <summary>
    /// Both the base and the upgraded truck go to the start node, whichever one is selected;
    /// nothing happens if the truck table is null.
    /// </summary>
    public void SnapTrucksToStart()
    {
        if(m_TruckManager.Trucks != null)
        {
            m_TruckManager.Trucks[SubMapTruck.eTruckType.BASE].SnapToPosition(m_NodeManager.GetStartNodePosition());
            m_TruckManager.Trucks[SubMapTruck.eTruckType.UPGRADED].SnapToPosition(m_NodeManager.GetStartNodePosition());
        }
    }

    public Vector3 GetLastPlayedNodePosition() 
    {
        return m_NodeManager.GetNodePosition(m_LastSelectedLevel.Type, m_LastSelectedLevel.Index);
    }

    /// <summary>
    /// Returns null unless the selection is a normal level with an index of 0 or more.
    /// </summary>
    public MapNode GetSelectedLevelNode()
    {
        if (m_SelectedLevel.Type == MapNode.eLevelType.NORMAL && m_SelectedLevel.Index >= 0) {
            return m_NodeManager.GetLevelNodeByIndex(m_SelectedLevel.Type, m_SelectedLevel.Index);
        }

        return null;
    }

    public void UpdateProgression(SubMapProgression.eProgressionState progressionState, Action onDone = null)
    {
        m_ProgressionManager.UpdateProgression(progressionState, onDone);
    }

    public void UpdateGroundDesaturation(SubMapProgression.eProgressionState progressionState)
    {
        m_ProgressionManager.UpdateGroundDesaturation(progressionState);
    }

    /// <summary>
    /// Clears the intro flags so the intro handshake can run again, resets trucks and progression,
    /// and empties both selections.
    /// </summary>
    public void ResetProgression()
    {
        m_IntroDialogueDone = false;
        m_IntroScrollDone = false;
        m_ProgressionManager.ResetProgression();
        m_ConfirmationButton.Hide();
        SnapTrucksToStart();
        m_TruckManager.Reset();
        m_SelectedLevel = new MapNode.LevelInfo();
        m_LastSelectedLevel = new MapNode.LevelInfo();
    }

    public void UpdateHintTargets()
    {
        m_UIManager.RefreshStarCounter();
        UpdateRewardHintTargets();
        UpdateNextLevelHintTargets();
    }

    /// <summary>
    /// A crate reward always qualifies. A chest qualifies when its achievement is open, its node is
    /// not locked, and total stars meet the cost. For example, 12 stars qualify a chest costing 10
    /// but not one costing 15.
    /// </summary>
    public void UpdateRewardHintTargets()
    {
        m_RewardHintTargets.Clear();

        foreach (MapNode node in MapNodes) 
        {
            if (node.LevelIcon != null && node.LevelIcon.Reward != null) {
                SupplyDropRewardInfo info = node.LevelIcon.Reward.SupplyDropInfo;
                if (info is CrateRewardInfo) {
                    m_RewardHintTargets.Add(node.LevelIcon.Reward);
                }
                else if (info is ChestRewardInfo && !info.Achievement.IsCompleted && node.RevealState != MapNode.eRevealState.LOCKED) {
                    if (AchievementManager.Instance.GetNumberOfStars() >= (info as ChestRewardInfo).StarCost) {
                        m_RewardHintTargets.Add(node.LevelIcon.Reward);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects normal levels in the TO_DO state that carry no reward, leaving out the level that
    /// is selected now.
    /// </summary>
    public void UpdateNextLevelHintTargets()
    {
        m_LevelHintTargets.Clear();

        foreach (MapNode node in MapNodes) {
            if (node.LevelType == MapNode.eLevelType.NORMAL && node.LevelIcon.LevelState == LevelIcon.eLevelState.TO_DO) {
                if (m_SelectedLevel.Type != node.LevelType || m_SelectedLevel.Index != node.LevelIndex) {
                    if (node.LevelIcon.Reward == null) {
                        m_LevelHintTargets.Add(node.LevelIcon);
                    }
                }
            }
        }
    }

    public void StartHintTimer()
    {
        m_HintTimer.Start(m_HintInactivityTime);
    }

    /// <summary>
    /// StopHint restarts the hint timer, so the Stop call has to come after it to leave the timer
    /// stopped.
    /// </summary>
    public void StopHintTimer()
    {
        StopHint();
        m_HintTimer.Stop();
    }

    /// <summary>
    /// After a context finishes, this refreshes hint targets, starts hints and the reminder, turns
    /// touches back on, and shows marketing unless SkipMarketing is set.
    /// </summary>
    public void OnContextComplete() 
    {
        UpdateHintTargets();
        PlayHint();
        StartVOTimer();
        HandleTouches = true;

        if (!m_SkipMarketing)
        {
            m_Marketing.ShowMarketing();
        }
    }
    
    /// <summary>
    /// Takes the same route as a player tap, using the node's own level index.
    /// </summary>
    public void MoveTruckToNode(MapNode node) 
    {
        HandleNodeButtonFired(node, node.LevelIndex);
    }

    public void ShowMoreApps()
    {
        m_Marketing.ShowMoreApps();
    }

    public void HideMoreApps()
    {
        m_Marketing.HideMoreApps();
    }

    /// <summary>
    /// Restores the character's saved level, or falls back to the start node when the index is -1
    /// or lower. A chest is swapped for its first connected level node. A garage is swapped for the
    /// connected node with the smallest index: for connected indices 7 and 5, node 5 is chosen. In
    /// both cases the saved selection is rewritten to the chosen node.
    /// </summary>
    private MapNode LoadLastSelectedNode()
    {
        m_LastSelectedLevel = SaveManager.Instance.GetLastPlayedLevel(m_Character);
        MapNode node = m_LastSelectedLevel.Index > -1 
            ? m_NodeManager.GetLevelNodeByIndex(m_LastSelectedLevel.Type, m_LastSelectedLevel.Index) : m_NodeManager.GetStartNode();

        if (node.LevelType == MapNode.eLevelType.CHEST) {
            List<MapNode> nodes = m_NodeManager.GetConnectedLevelNodes(node.LevelType, node.LevelIndex);
            if (nodes != null && nodes.Count > 0) {
                node = nodes[0];
                m_LastSelectedLevel = new MapNode.LevelInfo(node.LevelType, node.LevelIndex);
            }
        } else if (node.LevelType == MapNode.eLevelType.GARAGE) {
            List<MapNode> nodes = m_NodeManager.GetConnectedLevelNodes(node.LevelType, node.LevelIndex);
            int smallestIndex = int.MaxValue;
            foreach(MapNode curNode in nodes) {
                if (curNode.LevelIndex < smallestIndex) {
                    node = curNode;
                    smallestIndex = node.LevelIndex;
                }
            }

            m_LastSelectedLevel = new MapNode.LevelInfo(node.LevelType, node.LevelIndex);
        }

        return node;
    }

    /// <summary>
    /// The reminder shrinks to 2 seconds until a monument is unlocked. A tap on a node other than
    /// the selection goes to NodeButtonClickedAction. A repeat tap on the selected node without a
    /// reward shows a hidden confirm button, or presses a visible one. A repeat tap on an unlocked
    /// node with an open reward opens its supply drop.
    /// </summary>
    private void HandleNodeButtonFired(MapNode node, int nodeIndex)
    {
        if (AchievementManager.Instance.GetNumberOfMonumentsUnlocked() <= 0) {
            StartVOTimer(FTUX_TAP_PLAY_REMINDER_TIME);
        } else {
            StartVOTimer();
        }

        if (node.LevelType != m_SelectedLevel.Type || nodeIndex != m_SelectedLevel.Index) {
            MapNode.LevelInfo info = new MapNode.LevelInfo(node.LevelType, nodeIndex);
            MapNode targetNode = m_NodeManager.GetLevelNodeByIndex(info.Type, info.Index);

            NodeButtonClickedAction(targetNode);
        } else {
            MapNode targetNode = m_NodeManager.GetLevelNodeByIndex(m_SelectedLevel.Type, m_SelectedLevel.Index);

            if (m_ConfirmationButton.State == ConfirmationButton.eState.HIDDEN && targetNode.LevelIcon.Reward == null) {
                ShowConfirmationButtonAtNode(targetNode);
            } else if (m_ConfirmationButton.State != ConfirmationButton.eState.HIDDEN && targetNode.LevelIcon.Reward == null) {
                m_ConfirmationButton.OnButtonFired();
            } else if (targetNode.LevelIcon.Reward != null && targetNode.RevealState != MapNode.eRevealState.LOCKED && 
                !targetNode.LevelIcon.Reward.SupplyDropInfo.Achievement.IsCompleted)
            {
                targetNode.LevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
                OpenSupplyDrop();
            }
        }
    }

    /// <summary>
    /// Chest nodes without a reward are ignored. The active garage node goes to the garage logic,
    /// and so does the node after it while the base truck is selected. Any other node becomes the
    /// selection and is saved right away. Only an unlocked node moves the truck and the camera; a
    /// locked one just changes the selection.
    /// </summary>
    private void NodeButtonClickedAction(MapNode targetNode)
    {  
        AndroidModel.AdShowFailed();

        if (targetNode.LevelType == MapNode.eLevelType.CHEST && targetNode.LevelIcon.Reward == null) {
            return;
        }

        if (targetNode == m_ProgressionManager.ActiveGarageNode ||
            (m_TruckManager.SelectedType == SubMapTruck.eTruckType.BASE && targetNode == m_ProgressionManager.PostGarageNode))
        {
            GarageNodeClickedAction(m_ProgressionManager.ActiveGarageNode);
        }
        else
        {
            m_SelectedLevel = new MapNode.LevelInfo(targetNode.LevelType, targetNode.LevelIndex);
            m_LastSelectedLevel = m_SelectedLevel;
            SaveManager.Instance.SetLastPlayedLevel(m_Character, m_SelectedLevel);

            bool isUnlocked = targetNode.RevealState != MapNode.eRevealState.LOCKED;
            bool clickedNormalLevel = targetNode.LevelType == MapNode.eLevelType.NORMAL;

            if (isUnlocked) {
                TriggerTruckPathfinding(targetNode);

                if (clickedNormalLevel && targetNode.LevelIcon.Reward == null) {
                    // The callback runs after the button is hidden and shows it again anchored at
                    // the new level.
                    m_ConfirmationButton.Hide(false, () => {
                        ShowConfirmationButtonAtNode(targetNode);
                    });
                    m_WaitForAreaSelection = false;
                } else {
                    m_WaitForAreaSelection = false;
                    m_ConfirmationButton.Hide(true);
                    if(targetNode.LevelIcon.ConfirmationButtonAnchor != null) {
                        targetNode.LevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
                    } 

                    // Only the X distance counts, because the camera scrolls horizontally along
                    // the map.
                    float targetXDiff = Mathf.Abs(targetNode.transform.position.x - CameraManager.Instance.MainCamera.transform.position.x);
                    if (targetXDiff > MINIMUM_DISTANCE_FOR_CAMERA_SCROLL) {
                        m_Scroller.ScrollTo(targetNode.transform.position, m_ScrollToTime, iTween.EaseType.easeInOutQuad, OnScrollToDone, gameObject);
                    } else {
                        m_Scroller.SnapCameraToPos(targetNode.transform.position);
                    }

                    // Touches stay off while an unopened reward is shown. If the camera is already
                    // under 5 units away, the drop opens here; after a scroll, OnScrollToDone
                    // opens it.
                    if (targetNode.LevelIcon.Reward != null && !targetNode.LevelIcon.Reward.SupplyDropInfo.Achievement.IsCompleted) {
                        HandleTouches = false;

                        if (targetXDiff < MINIMUM_DISTANCE_FOR_CAMERA_SCROLL) {
                            OpenSupplyDrop();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only an active garage tapped with the base truck selected does anything. A locked garage
    /// that is purchased fires the far-away voiceover event, and the confirm button returns when it
    /// ends. A locked one that is not purchased opens the store. An unlocked garage drives the
    /// truck there and selects it, opening the store first when the truck is off screen.
    /// </summary>
    private void GarageNodeClickedAction(MapNode targetNode)
    {
        GarageLevelIcon icon = targetNode.LevelIcon as GarageLevelIcon;
        if (!icon.IsActive || m_TruckManager.SelectedType != SubMapTruck.eTruckType.BASE) {
            return;
        }

        m_SelectedGarage = icon;
        m_SelectedGarage.TargetMapNode = targetNode;
        bool isUnlocked = targetNode.RevealState != MapNode.eRevealState.LOCKED;
        if (!isUnlocked) {
            if(icon.IsPurchased) {
                Action<VoiceoverResource> onDone = OnGarageFarAwayVoDone;
                GameEvents.Fire(GameEvent.OnSubMapGarageTappedFarAway, this, onDone);
            } else {
                m_ConfirmationButton.Hide();
                ShowStore();
            }
        } else {
            m_ConfirmationButton.Hide();

            if (!m_TruckManager.Truck.IsOnScreen()) {
                ShowStore();
            }

            TriggerTruckPathfinding(targetNode);
            m_SelectedLevel = new MapNode.LevelInfo(targetNode.LevelType, targetNode.LevelIndex);
            m_LastSelectedLevel = m_SelectedLevel;
            SaveManager.Instance.SetLastPlayedLevel(m_Character, m_SelectedLevel);

            if (targetNode.LevelIcon.ConfirmationButtonAnchor != null) {
                targetNode.LevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
            }

            float targetXDiff = Mathf.Abs(targetNode.transform.position.x - CameraManager.Instance.MainCamera.transform.position.x);
            if (targetXDiff > MINIMUM_DISTANCE_FOR_CAMERA_SCROLL) {
                m_Scroller.ScrollTo(targetNode.transform.position + GARAGE_SCROLL_OFFSET, m_ScrollToTime, iTween.EaseType.easeInOutQuad, OnScrollToDone, gameObject);
            } else {
                m_Scroller.SnapCameraToPos(targetNode.transform.position);
            }
        }
    }

    private void OnGarageFarAwayVoDone(VoiceoverResource vo)
    {
        m_ConfirmationButton.Show();
    }

    /// <summary>
    /// Starts from the node the truck reports for itself. When the current selection is a chest,
    /// the truck stops at the chest's first connected node, but OnNodeReached still receives the
    /// original target. No move is made if the truck is already at the target. The reverse flag is
    /// cleared either way.
    /// </summary>
    private void TriggerTruckPathfinding(MapNode targetNode) 
    {
        MapNode startNode = Truck.FindStartNode(MapNodes);
        m_CurrentTruckTarget = targetNode;

        if(m_SelectedLevel.Type == MapNode.eLevelType.CHEST) {
            List<MapNode> nodes = m_NodeManager.GetConnectedLevelNodes(m_SelectedLevel.Type, m_SelectedLevel.Index);
            if (nodes != null && nodes.Count > 0) {
                m_CurrentTruckTarget = nodes[0];
            }
        }

        if (startNode != m_CurrentTruckTarget) {
            Truck.MoveToTarget(m_PathFinder.Search(startNode, m_CurrentTruckTarget), m_NextTruckMoveInReverse, () => {
                OnNodeReached(targetNode);
            });
        }
        m_NextTruckMoveInReverse = false;
    }

    /// <summary>
    /// Reaching the selected garage hooks the post-garage callback and runs the entry logic, and a
    /// queued upgrade effect runs once.
    /// </summary>
    private void OnNodeReached(MapNode targetNode)
    {
        if (m_SelectedGarage != null && targetNode == m_SelectedGarage.TargetMapNode) {
            m_SelectedGarage.OnGarageSequenceComplete = PostGarageSequence;
            TruckEnteredGarage();
        }

        if (m_PlayUpgradeEffect) {
            m_PlayUpgradeEffect = false;
            StartCoroutine(UpgradeEffect(targetNode));
        }
    }

    /// <summary>
    /// With an upgrade already bought, the repair starts and the trucks swap; otherwise the store
    /// opens unless it is already the current view.
    /// </summary>
    private void TruckEnteredGarage()
    {
        if (m_TruckManager.SelectedType == SubMapTruck.eTruckType.BASE) {

            StopVOTimer();

            if (GenericFunctions.HasPurchasedUpgrade(m_Character)) {
                OnRepairStarted();
                m_SelectedGarage.StartRepairSequence();
                m_TruckManager.SwapTrucks();
            }
            else if (FlowManager.Instance.CurrentView.Key != STORE_VIEW_KEY){
                ShowStore();
            }
        }
    }

    /// <summary>
    /// Locks the screen for the repair: letterbox on, UI hidden, touches off and voiceover stopped.
    /// The achievement data is then set with the garage COMPLETE and the node after it on the
    /// upgraded path TO_DO.
    /// </summary>
    private void OnRepairStarted()
    {
        m_UIManager.LetterBox.Show();
        m_UIManager.DisplayUI(false, false);
        HandleTouches = false;
        VoiceoverManager.Instance.Stop();
        MapNode nextNode = m_NodeManager.GetPostGarageNode(m_SelectedGarage.TargetMapNode, true);
        AchievementManager.Instance.SetPreviousLevelState(m_Character, m_SelectedGarage.TargetMapNode.LevelType, 
            m_SelectedGarage.TargetMapNode.LevelIndex, LevelIcon.eLevelState.COMPLETE);
        AchievementManager.Instance.SetPreviousLevelState(
            m_Character, nextNode.LevelType, nextNode.LevelIndex, LevelIcon.eLevelState.TO_DO);
        AchievementManager.Instance.OnSubMapUpdated();
    }

    /// <summary>
    /// Runs when a garage sequence ends. With an upgrade, the garage is marked complete and the
    /// camera and truck head to the next node, with the upgrade effect queued for arrival. Without
    /// one, the UI returns and the truck reverses to the next node through the normal tap handling.
    /// </summary>
    private void PostGarageSequence(MapNode garageNode, bool truckUpgraded)
    {
        MapNode nextNode = m_NodeManager.GetPostGarageNode(garageNode, truckUpgraded);

        if (truckUpgraded) {
            garageNode.LevelIcon.SetState(LevelIcon.eLevelState.COMPLETE);
            m_PlayUpgradeEffect = true;
            m_Scroller.ScrollTo(nextNode.transform.position, m_ScrollToTime, iTween.EaseType.easeInOutQuad);
            TriggerTruckPathfinding(nextNode);
        }
        else {
            m_UIManager.LetterBox.Hide();
            m_UIManager.DisplayUI(true, false);
            HandleTouches = true;
            m_NextTruckMoveInReverse = true;
            NodeButtonClickedAction(nextNode);
        }

        StartVOTimer();
    }

    /// <summary>
    /// Zooms in, fires the upgrade event, and waits for the truck's effect to finish. It then zooms
    /// out; the zoom-out callback may play the new-reward sequence. Finally the arrival node is
    /// selected through the tap handling and the UI is restored.
    /// </summary>
    private IEnumerator UpgradeEffect(MapNode targetNode)
    {
        StartCoroutine(SubMapZoomController.ZoomCamera(353.0f));
        GameEvents.Fire(GameEvent.OnSubMapTruckUpgraded, this);
        yield return Truck.PlayUpgradeEffect();
        StartCoroutine(SubMapZoomController.ZoomCamera(384.0f, OnRepairSequenceDoneAndZoomedOut));
        NodeButtonClickedAction(targetNode);
        m_UIManager.LetterBox.Hide();
        m_UIManager.DisplayUI(true, false);
        HandleTouches = true;
    }

    /// <summary>
    /// Nodes of type NONE and CHEST never get the confirm button.
    /// </summary>
    private void ShowConfirmationButtonAtNode(MapNode node)
    {
        if (node.LevelType != MapNode.eLevelType.NONE && node.LevelType != MapNode.eLevelType.CHEST) {
            node.LevelIcon.ConfirmationButtonAnchor.AnchorButton(m_ConfirmationButton);
            m_ConfirmationButton.Show();
            m_Scroller.ScrollTo(node.transform.position, m_ScrollToTime, iTween.EaseType.easeInOutQuad, OnScrollToDone, gameObject);
        }
    }

    /// <summary>
    /// Only a normal level reacts to the confirm press: it opens its reward if it has one, and
    /// launches the level otherwise.
    /// </summary>
    private void HandleConfirmationButtonFired()
    {
        if (m_SelectedLevel.Index >= 0) {
            MapNode node = m_NodeManager.GetLevelNodeByIndex(m_SelectedLevel.Type, m_SelectedLevel.Index);
            if (node.LevelType == MapNode.eLevelType.NORMAL) {
                if (node.LevelIcon.Reward != null) {
                    OpenSupplyDrop();
                } else {
                    LaunchLevel();
                }
            }
        }
    }

    /// <summary>
    /// The level definition records whether the upgraded truck is selected, and the scene loads
    /// additively on top of the hub.
    /// </summary>
    private void LaunchLevel()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("LevelDefinition", LevelDefinition.CreateLevel(m_Character, m_SelectedLevel.Index, m_TruckManager.SelectedType == SubMapTruck.eTruckType.UPGRADED));
        SaveManager.Instance.SetLastPlayedLevel(m_Character, m_SelectedLevel);
        FlowManager.Instance.TriggerAction(PLAY_BUTTON_ACTION, param, null, LoadSceneMode.Additive);
    }

    /// <summary>
    /// If the truck is off screen after the scroll, it is sent to its target again; OpenSupplyDrop
    /// does nothing unless the selection has an open reward.
    /// </summary>
    private void OnScrollToDone()
    {
        if (Truck != null && !Truck.IsOnScreen()) {
            TriggerTruckPathfinding(m_CurrentTruckTarget);
        }
        OpenSupplyDrop();
    }

    /// <summary>
    /// Acts only when the selected node has a reward whose achievement is not complete. A chest
    /// reward stays on the node, and its flag is hidden once total stars cover the cost. Any other
    /// reward is removed from the icon after it opens. Both kinds rebuild the hint targets and
    /// restart hints when the reward is opened.
    /// </summary>
    private void OpenSupplyDrop()
    {
        MapNode node = m_NodeManager.GetLevelNodeByIndex(m_SelectedLevel.Type, m_SelectedLevel.Index);
        bool validSupplyDrop = node != null && node.LevelIcon != null && node.LevelIcon.Reward != null && !node.LevelIcon.Reward.SupplyDropInfo.Achievement.IsCompleted;

        if (validSupplyDrop) {
            if (node.LevelType == MapNode.eLevelType.CHEST)
            {
                if (node.LevelIcon.Reward.SupplyDropInfo is ChestRewardInfo)
                {
                    node.LevelIcon.Reward.OnRewardOpened = delegate () {
                        UpdateHintTargets();
                        StartHintTimer();
                    };
                    node.LevelIcon.Reward.OnNodeButtonFired();

                    ChestRewardInfo info = node.LevelIcon.Reward.SupplyDropInfo as ChestRewardInfo;
                    if (AchievementManager.Instance.GetNumberOfStars() >= info.StarCost && node.LevelIcon is ChestLevelIcon) {
                        (node.LevelIcon as ChestLevelIcon).HideFlag(false);
                    }

                    m_ConfirmationButton.Hide();
                }
            } 
            else if (node.LevelIcon.Reward != null) 
            {
                node.LevelIcon.Reward.OnRewardOpened = delegate () {
                    UpdateHintTargets();
                    StartHintTimer();
                };

                node.LevelIcon.Reward.OnNodeButtonFired();
                node.LevelIcon.RemoveReward();
                m_ConfirmationButton.Hide();
            }
        }
    }

    /// <summary>
    /// Swapping trucks clears both selections and hides the confirm button.
    /// </summary>
    private void OnTrucksSwapped()
    {
        m_SelectedLevel = new MapNode.LevelInfo();
        m_LastSelectedLevel = new MapNode.LevelInfo();
        m_ConfirmationButton.Hide();
    }

    private void OnHintTimerDone()
    {
        PlayHint();
    }

    /// <summary>
    /// Since &amp;&amp; binds tighter than ||, the level branch runs when there are no reward
    /// targets, or when the timer is done, no level hint is active and level targets exist. The
    /// level branch starts a random level hint only when none is active. The other branch stops any
    /// level hint and plays a random reward hint. The timer restarts in every case.
    /// </summary>
    private void PlayHint()
    {
        if (m_HintTimer.IsDone && m_HintTarget == null && m_LevelHintTargets.Count != 0 || m_RewardHintTargets.Count <= 0) {
            if (m_HintTarget == null && m_LevelHintTargets.Count > 0) {
                int index = UnityEngine.Random.Range(0, m_LevelHintTargets.Count);
                m_LevelHintTargets[index].PlayHint();
                m_HintTarget = m_LevelHintTargets[index];
            }
        } else {
            if (m_HintTarget != null) {
                m_HintTarget.StopHint();
                m_HintTarget = null;
            }

            int rewardIndex = UnityEngine.Random.Range(0, m_RewardHintTargets.Count);
            m_RewardHintTargets[rewardIndex].PlayHint();
        }

        StartHintTimer();
    }

    /// <summary>
    /// Also restarts the hint countdown, so a new hint follows after the inactivity time.
    /// </summary>
    private void StopHint()
    {
        if (m_HintTarget != null) {
            m_HintTarget.StopHint();
            m_HintTarget = null;
        }

        StartHintTimer();
    }

    /// <summary>
    /// Sends the area-selection flag, completed level count, truck and character with the event;
    /// RestartTimer runs when the voiceover finishes.
    /// </summary>
    private void OnTimerDone ()
    {
        Action<VoiceoverResource> onDone = RestartTimer;
        int levelsComplete = AchievementManager.Instance.GetNumLevelsCompleted (m_Character);
        GameEvents.Fire (GameEvent.OnSubMapInactivity, this, m_WaitForAreaSelection, levelsComplete, onDone, this.TruckManager.Truck, m_Character);
    }

    private void RestartTimer(VoiceoverResource vo)
    {
        if (!m_StopTimer) {
            StartVOTimer();
        }
    }

    /// <summary>
    /// Opens the store only if the upgrade is not bought, a launcher is set, and the store is not
    /// already the current view.
    /// </summary>
    private void ShowStore()
    {
        if (!GenericFunctions.HasPurchasedUpgrade(m_Character) && m_StoreLauncher != null && FlowManager.Instance.CurrentView.Key != STORE_VIEW_KEY) {
            m_StoreLauncher.LaunchStore(m_Character, false);
        }
    }

    private void OnPurchaseSuccess()
    {
        if (m_GoToMainMenu) {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // The transition origin is the offset from the camera to the selected garage's node.
            Vector3 camPositionFromTargetNode = m_SelectedGarage.TargetMapNode.transform.position - CameraManager.Instance.MainCamera.transform.position;
            args.Add("TransitionOrigin", camPositionFromTargetNode);
            FlowManager.Instance.TriggerAction("GO_TO_MAIN_MENU", args, null, LoadSceneMode.Additive);
        }
    }

    private IEnumerator ShowConfirmationButtonDelayed()
    {
        yield return new WaitForSeconds(CONF_BUTTON_SHOW_DELAY);
        m_ConfirmationButton.Show();
    }

    /// <summary>
    /// Only a character with no completed level gets the reveal: the truck drives to normal level
    /// 0, the camera zooms, and the stored callback runs once.
    /// </summary>
    private void IntroDone()
    {
        if (AchievementManager.Instance.GetNumLevelsCompleted(m_Character) == 0) {
            GameEvents.Fire(GameEvent.OnSubMapFirstLevelRevealDone, this, 1.0f);
            MoveTruckToNode(m_NodeManager.GetLevelNodeByIndex(MapNode.eLevelType.NORMAL, 0));
            StartCoroutine(SubMapZoomController.ZoomCamera(384.0f));
            if(m_OnIntroDone != null) {
                m_OnIntroDone.Invoke();
                m_OnIntroDone = null;
            }
        }
    }

    /// <summary>
    /// Runs after the repair zoom-out and plays the new-reward sequence only when the purchase
    /// unlocked packs.
    /// </summary>
    private void OnRepairSequenceDoneAndZoomedOut()
    {
        if (m_UnlockedPacks.Count > 0) {
            m_CreativityLabButton.NewRewardSequence();
            m_UnlockedPacks.Clear();
        }
    }
}
