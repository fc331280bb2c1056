/*
 * Models one cell of a grid map that links to up to four neighbours, carries a level slot with its
 * icon and rough-terrain visuals, and animates the path reveal. A reveal enters from one side and
 * swaps the node's renderers to a per-node clone of the shared material, then ramps that clone's
 * alpha cutoff in a coroutine. It then hands the reveal on to every other linked side and plays a
 * short ripple pass before returning to the shared material. Every node shares two static
 * materials: an available one and a locked one. The first node whose Start runs builds them, and
 * any node's OnDestroy clears them so they are rebuilt. Icon button presses are passed to
 * observers as the node's level index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class MapNode : Subject
{
    #region Enums

    public enum eNodeType
    {
        REGULAR,
        START,
        END
    }

    /// <summary>
    /// NO_LEVEL is an alias with the same value as NONE, so the two compare equal.
    /// </summary>
    public enum eLevelType
    {
        NONE,
        NORMAL,
        CHEST,
        GARAGE,
        NO_LEVEL = NONE
    }

    /// <summary>
    /// The values 0 to 3 index m_Neighbors in clockwise order, so the opposite side is (i + 2) % 4:
    /// TOP pairs with BOTTOM and RIGHT with LEFT.
    /// </summary>
    public enum eNeighborPositions
    {
        TOP,
        RIGHT,
        BOTTOM,
        LEFT
    }

    /// <summary>
    /// UNKNOWN shares LOCKED's value, so a node reported as unknown behaves as locked.
    /// </summary>
    public enum eRevealState
    {
        LOCKED,
        PARTIAL,
        REVEALING,
        REVEALED,
        UNKNOWN = LOCKED
    }

    #endregion // Enums

    #region Inner Classes

    /// <summary>
    /// Holds a level's type and index and round-trips them through a Hashtable under two fixed
    /// keys.
    /// </summary>
    [Serializable]
    public class LevelInfo
    {
        #region Consts

        private const string TYPE_KEY = "LEVEL_INFO_TYPE_KEY";
        private const string INDEX_KEY = "LEVEL_INFO_INDEX_KEY";

        #endregion // Consts

        #region Public Properties and Variables

        public eLevelType Type;
        public int Index;

        #endregion // Public Properties and Variables
        #region Public

        /// <summary>
        /// A new instance is NORMAL with index -1, while Clear gives NONE with index -1.
        /// </summary>
        public LevelInfo()
        {
            this.Type = eLevelType.NORMAL;
            this.Index = -1;
        }

        public LevelInfo(eLevelType type, int index)
        {
            this.Type = type;
            this.Index = index;
        }

        public void Clear()
        {
            this.Type = eLevelType.NONE;
            this.Index = -1;
        }

        /// <summary>
        /// The type is stored as its enum name so that Deserialize can parse it back. Hashtable.Add
        /// throws if a key already exists, so one table can hold only one LevelInfo.
        /// </summary>
        public void Serialize(Hashtable hashtable)
        {
            if (hashtable == null)
            {
                return;
            }

            hashtable.Add(TYPE_KEY, this.Type.ToString());
            hashtable.Add(INDEX_KEY, this.Index);
        }

        /// <summary>
        /// A missing key leaves the current value untouched. An unknown type name makes Enum.Parse
        /// throw. The index is read through ToString, so an int or a numeric string both parse, and
        /// anything else becomes 0 rather than -1.
        /// </summary>
        public void Deserialize(Hashtable hashtable)
        {
            if (hashtable == null)
            {
                return;
            }

            if (hashtable.ContainsKey(TYPE_KEY))
            {
                this.Type = (eLevelType) Enum.Parse(typeof(eLevelType), (string) hashtable[TYPE_KEY]);
            }

            if (hashtable.ContainsKey(INDEX_KEY))
            {
                if (!int.TryParse(hashtable[INDEX_KEY].ToString(), out this.Index))
                {
                    this.Index = 0;
                }
            }
        }

        #endregion // Public
    }

    /// <summary>
    /// Pairs the side a reveal enters from with the mask texture that SetRevealMask puts on the
    /// reveal material.
    /// </summary>
    [Serializable]
    public class RevealMask
    {
        #region Public Properties and Variables

        public eNeighborPositions StartPosition;
        public Texture Mask;

        #endregion // Public Properties and Variables
    }

    /// <summary>
    /// SetRevealParticle looks this up by entry side and plays its clip by name on
    /// m_ParticleAnimator.
    /// </summary>
    [Serializable]
    public class RevealParticleAnim
    {
        #region Public Properties and Variables

        public eNeighborPositions StartPosition;
        public AnimationClip Clip;

        #endregion // Public Properties and Variables
    }

    /// <summary>
    /// Each bleed object belongs to one side. ActivateRoughBleed switches it on when the neighbour
    /// on that side is rough.
    /// </summary>
    [Serializable]
    public class RoughBleed
    {
        #region Public Properties and Variables

        public eNeighborPositions Position;
        public GameObject Bleed;

        #endregion // Public Properties and Variables
    }

    [Serializable]
    public class RoughSignAnchor
    {
        #region Public Properties and Variables

        public eNeighborPositions Position;
        public Transform Anchor;

        #endregion // Public Properties and Variables
    }

    #endregion // Inner Classes

    #region Consts

    protected const string COLOR_RAMP_SHADER     = "TelraTia/Color Ramp Simple";
    protected const string REVEAL_SHADER         = "TelraTia/Color Ramp Alpha Cutoff";
    /// <summary>
    /// The shader property names are checked with HasProperty before each set, so a material
    /// without them is left as it is.
    /// </summary>
    protected const string MASK_PROPERTY         = "_MaskTex";
    protected const string MIN_ALPHA_PROPERTY    = "_MinAlpha";
    protected const string ALPLHA_CUTOFF_PROPERTY= "_AlphaCutoff";
    protected const string FADE_RATIO_PROPERTY   = "_FadeRatio";
    /// <summary>
    /// Fade ratio written to the reveal material every time a mask is applied.
    /// </summary>
    protected const float FADE_RATIO             = 0.15f;
    protected const string PARTICLE_ANCHOR_NAME  = "ParticleAnchor";

    protected const string PARTICLE_REVEAL_IDLE_ANIMATION = "Idle";

    /// <summary>
    /// Returned by TruckPositionOffset only for garage nodes; every other level type gets a zero
    /// offset.
    /// </summary>
    private static readonly Vector3 GARAGE_TRUCK_OFFSET = new Vector3(20.0f, 0.0f, 0.0f);

    /// <summary>
    /// Z position of a normal level icon while its node is locked. Reveal and RevealImmediate put
    /// it back to 0.
    /// </summary>
    private const float LEVEL_ICON_DEPTH_OFFSET  = -1.0f;

    #endregion // Consts

    #region Private Member Variables

    /// <summary>
    /// Static and shared by all nodes. The available material is the first node's own visual
    /// material, not a copy, while the locked one is a clone whose alpha comes from
    /// m_SetLockedTransparency.
    /// </summary>
    protected static Material m_AvailableSharedMaterial;
    protected static Material m_LockedSharedMaterial;

    [Header("Node Info")]
    [SerializeField]
    protected eNodeType m_NodeType;

    // Only the StandardMap Start and End nodes have an index of -1
    [SerializeField]
    [ReadOnly, Header("Level Info")]
    protected eLevelType m_LevelType;

    [SerializeField]
    [ReadOnly]
    protected LevelIcon m_LevelIcon;

    [SerializeField]
    [Header("Rough Terrain")]
    protected GameObject m_RoughOverlay;

    /// <summary>
    /// Not serialized. Awake sets it to false through the property so that the overlay starts
    /// hidden.
    /// </summary>
    protected bool m_IsRough;

    [ReadOnly]
    [SerializeField]
    protected int m_LevelIndex = -1;

    /// <summary>
    /// The sides this node may link on. IsCompatibleNeighbor needs the side to be listed here and
    /// its slot to be empty.
    /// </summary>
    [SerializeField]
    [Header("Neighbors")]
    protected List<eNeighborPositions> m_ValidNeighborPositions = new List<eNeighborPositions>();

    /// <summary>
    /// Indexed by (int)eNeighborPositions. AddNeighbor, both RemoveNeighbor overloads and
    /// ClearNeighbors update the matching slot on the other node too, so links stay two-way.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    protected MapNode[] m_Neighbors = new MapNode[4];

    [SerializeField]
    [Header("Path Reveal")]
    protected Animator m_ParticleAnimator;

    [SerializeField]
    [Header("Path Visual")]
    protected List<Renderer> m_Visuals             = new List<Renderer>();

    /// <summary>
    /// A per-node clone made on first use by SetRevealMask. ResetProgression and OnFullRevealDone
    /// drop it, so the next reveal builds a fresh one.
    /// </summary>
    protected Material m_RevealMaterial;
    [SerializeField]
    protected List<AlriLix> m_RoughOverlaySprites     = new List<AlriLix>();
    [SerializeField]
    protected List<RoughBleed>  m_RoughBleeds             = new List<RoughBleed>();
    [SerializeField]
    protected List<RoughSignAnchor> m_RoughSignAnchors    = new List<RoughSignAnchor>();

    [SerializeField]
    protected List<RevealParticleAnim> m_RevealParticleAnims = new List<RevealParticleAnim>();

    [SerializeField]
    protected List<RevealMask> m_RevealMasks              = new List<RevealMask>();

    /// <summary>
    /// Static alpha used both for the locked material and as the reveal material's minimum alpha,
    /// so the unrevealed part of a path matches locked paths.
    /// </summary>
    protected static float m_SetLockedTransparency          = 0.25f;
    protected static bool m_SharedMaterialsInitialized      = false;
    protected eRevealState m_RevealState                    = eRevealState.LOCKED;
    /// <summary>
    /// Side the last reveal entered from. It defaults to LEFT, and ResetProgression restores that
    /// default.
    /// </summary>
    protected eNeighborPositions m_CurrentRevealStartPosition = eNeighborPositions.LEFT;
    /// <summary>
    /// Static list of reveal particles. This class only adds to it: Reveal adds its particle
    /// argument even when that is null, and StartRevealParticle adds each instance it places.
    /// LiveParticles exposes the list to other code.
    /// </summary>
    protected static List<ParticleSystem> m_LiveParticles = new List<ParticleSystem>();

    #endregion // Private Member Variables

    #region Public Accessors

    public eNodeType NodeType
    {
        get { return this.m_NodeType; }
        set { this.m_NodeType = value; }
    }

    public eLevelType LevelType
    {
        get { return this.m_LevelType; }
    }

    public int LevelIndex
    {
        get { return this.m_LevelIndex; }
    }

    public List<MapNode.eNeighborPositions> ValidNeighborPositions
    {
        get { return this.m_ValidNeighborPositions; }
    }

    public MapNode[] Neighbors
    {
        get { return this.m_Neighbors; }
    }

    /// <summary>
    /// Counts the non-null slots, giving a value from 0 to 4.
    /// </summary>
    public int NumNeighbors
    {
        get
        {
            int numNeighbors = 0;
            for (int i = 0; i < this.m_Neighbors.Length; ++i)
            {
                if (this.m_Neighbors[i] != null)
                {
                    ++numNeighbors;
                }
            }

            return numNeighbors;
        }
    }

    public LevelIcon LevelIcon
    {
        get { return this.m_LevelIcon; }
    }

    public List<Renderer> Visuals
    {
        get { return this.m_Visuals; }
    }

    public bool IsRough
    {
        get { return this.m_IsRough; }
        // Setting the flag also shows or hides m_RoughOverlay straight away.
        set
        {
            this.m_IsRough = value;
            SetRoughOverlay();
        }
    }

    public eRevealState RevealState
    {
        get { return this.m_RevealState; }
    }

    public eNeighborPositions CurrentRevealStartPosition
    {
        get { return this.m_CurrentRevealStartPosition; }
    }

    public static List<ParticleSystem> LiveParticles
    {
        get { return m_LiveParticles; }
    }

    public Vector3 TruckPositionOffset
    {
        get { return (this.m_LevelType == eLevelType.GARAGE) ? GARAGE_TRUCK_OFFSET : Vector3.zero; }
    }

    #endregion // Public Accessors

    #region Operations

    #region MonoBehaviour

    /// <summary>
    /// The particle animator is hidden until StartRevealParticle turns it on for a reveal.
    /// </summary>
    protected void Awake()
    {
        // Listen to button fires
        if (null != this.m_LevelIcon)
        {
            this.m_LevelIcon.ButtonFired += LevelButtonFired;
        }

        if (null != this.m_ParticleAnimator)
        {
            this.m_ParticleAnimator.gameObject.SetActive(false);
        }

        IsRough = false;
    }

    /// <summary>
    /// The first node to run Start builds the shared materials from its own m_Visuals[0], so that
    /// node needs at least one visual. Every node then starts with the locked look.
    /// </summary>
    protected void Start()
    {
        InitializeSharedMaterials();
        SetSharedMaterial(m_LockedSharedMaterial);
    }

    /// <summary>
    /// Destroying any single node clears the static materials and the flag, so the next Start
    /// rebuilds them.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (null != this.m_LevelIcon)
        {
            this.m_LevelIcon.ButtonFired -= LevelButtonFired;
        }

        if (m_SharedMaterialsInitialized)
        {
            m_AvailableSharedMaterial = null;
            m_LockedSharedMaterial = null;
            m_SharedMaterialsInitialized = false;
        }
    }

    #endregion // MonoBehaviour

    #region Public

    public void UpdateProgression(eCharacterId character, LevelIcon.eLevelState state, bool immediate = false, Action onDone = null)
    {
        UpdateLevelIcon(character, state, immediate, onDone);
    }

    /// <summary>
    /// Puts the node back to its locked look and state and locks its icon at once. It destroys any
    /// reward object the icon holds and forgets the last reveal side.
    /// </summary>
    public virtual void ResetProgression(eCharacterId character, int targetIndex = -1)
    {
        SetSharedMaterial(m_LockedSharedMaterial);
        m_RevealState = eRevealState.LOCKED;
        m_RevealMaterial = null;

        UpdateLevelIcon(character, LevelIcon.eLevelState.LOCKED, true);

        if ((null != this.m_LevelIcon) && (null != this.m_LevelIcon.Reward))
        {
            UnityEngine.Object.Destroy(this.m_LevelIcon.RemoveReward().gameObject);
        }

        m_CurrentRevealStartPosition = eNeighborPositions.LEFT;
    }

    /// <summary>
    /// Acts only on a NormalLevelIcon. Stars are read from AchievementManager and revealed, and
    /// once that finishes the icon is marked COMPLETE if at least one star was earned, then onDone
    /// runs. For any other icon nothing happens, onDone included.
    /// </summary>
    public void UpdateStarCount(eCharacterId character, int levelIndex, Action onDone = null)
    {
        if ((null != this.m_LevelIcon) && (this.m_LevelIcon is NormalLevelIcon))
        {
            int numToReveal = AchievementManager.Instance.GetNumberOfStars(character, levelIndex);
            Action done = () =>
            {
                if (numToReveal > 0)
                {
                    this.m_LevelIcon.SetState(LevelIcon.eLevelState.COMPLETE, true, null);
                }
                if (onDone != null)
                {
                    onDone();
                }
            };
            (this.m_LevelIcon as NormalLevelIcon).Reveal(numToReveal, false, done);
        }
    }

    /// <summary>
    /// Starts an animated reveal entering from startPosition. The state guard means a node reached
    /// from two sides animates only once, and a repeat call just runs onDone. A PARTIAL node passes
    /// the guard and resumes from halfway.
    /// </summary>
    public virtual void Reveal(eNeighborPositions startPosition,
                               List<MapNode> revealTargets,
                               List<MapNode> revealNodes,
                               float time,
                               ParticleSystem particle = null,
                               Action onDone = null)
    {
        this.m_CurrentRevealStartPosition = startPosition;
        m_LiveParticles.Add(particle);

        if (this.m_LevelIcon != null)
        {
            Vector3 pos = this.m_LevelIcon.transform.localPosition;
            pos.z = 0f;
            this.m_LevelIcon.transform.localPosition = pos;
        }

        if (m_RevealState != eRevealState.REVEALED && m_RevealState != eRevealState.REVEALING)
        {
            // The mask goes on before the coroutine starts, so the coroutine's first cutoff write
            // lands on the reveal material.
            SetRevealMask(startPosition);

            this.StartStoppableCoroutine(RevealCoroutine(startPosition, revealTargets, revealNodes, time, onDone: onDone, particle: particle));

            // The active garage's reveal ends at once (RevealCoroutine skips its timed mask): keep the state it ended in
            if (!(this.m_LevelIcon is GarageLevelIcon && (this.m_LevelIcon as GarageLevelIcon).IsActive))
                m_RevealState = eRevealState.REVEALING;

        }
        else if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Reveals without animation and spreads recursively. A non-target node turns fully available,
    /// becomes REVEALED and recurses into every other valid side; the REVEALED check stops loops. A
    /// reveal target stops at half cutoff as PARTIAL and goes no further. For a chain A-B-C with B
    /// as the target, A is revealed, B is left half-shown and C is left untouched.
    /// </summary>
    public virtual void RevealImmediate(eNeighborPositions startPosition, List<MapNode> revealTargets, List<MapNode> revealNodes)
    {
        this.m_CurrentRevealStartPosition = startPosition;

        if (this.m_LevelIcon != null)
        {
            var pos = this.m_LevelIcon.transform.localPosition;
            pos.z = 0f;
            this.m_LevelIcon.transform.localPosition = pos;
        }

        if (!IsRevealPartial(revealTargets))
        {
            if (m_RevealState != eRevealState.REVEALED)
            {
                SetSharedMaterial(m_AvailableSharedMaterial);
                this.m_RevealState = eRevealState.REVEALED;

                foreach (eNeighborPositions position in m_ValidNeighborPositions)
                {
                    if (position != startPosition && m_Neighbors[(int) position] != null)
                    {
                        // An empty revealNodes list means no limit, so every linked neighbour is
                        // visited.
                        if (revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)position]))
                        {
                            this.m_Neighbors[(int)position].RevealImmediate(GetOppositePosition(position), revealTargets, revealNodes);
                        }
                    }
                }
            }
        }
        else if (m_RevealState != eRevealState.PARTIAL)
        {
            SetRevealMask(startPosition);
            SetRevealCutoff(0.5f);
            this.m_RevealState = eRevealState.PARTIAL;
        }
    }
    /// <summary>
    /// Jumps straight to the available material and REVEALED state, with no mask and no spreading
    /// to neighbours.
    /// </summary>
    public virtual void SetFullyRevealed()
    {
        SetSharedMaterial(m_AvailableSharedMaterial);
        this.m_RevealState = eRevealState.REVEALED;
    }

    /// <summary>
    /// Comparison for sorting: nulls go after non-nulls, and other nodes sort by ascending level
    /// index. For indices 3 and 7 the result is -4, so the node with index 3 comes first.
    /// </summary>
    public static int CompareMapNodesByLevel(MapNode node1, MapNode node2)
    {
        // Handle nulls
        if (node1 == null)
        {
            return node2 == null ? 0 : 1; // if a is null and b is not null, return 1.
        }
        if (node2 == null)
        {
            return -1;
        }

        return node1.LevelIndex - node2.LevelIndex;
    }

    /// <summary>
    /// Links only when both nodes accept. For RIGHT (1), this node's RIGHT slot must be valid and
    /// empty, and the neighbour's LEFT (3) slot must be too. Otherwise nothing changes and nothing
    /// is reported. Passing null clears only this node's slot and leaves the old neighbour's
    /// back-link in place.
    /// </summary>
    public void AddNeighbor(MapNode neighbor, eNeighborPositions position)
    {
        if (null != neighbor)
        {
            if (IsCompatibleNeighbor(neighbor, position) && 
                neighbor.IsCompatibleNeighbor(this, GetOppositePosition(position)))
            {
                this.m_Neighbors[(int) position] = neighbor;
                neighbor.Neighbors[GetOppositePositionIndex(position)] = this;
            }
        }
        else
        {
            this.m_Neighbors[(int) position] = null;
        }
    }

    /// <summary>
    /// Clears the first slot holding this neighbour, plus that neighbour's opposite slot, worked
    /// out inline as (i + 2) % 4.
    /// </summary>
    public void RemoveNeighbor(MapNode neighbor)
    {
        for (int i = 0; i < this.m_Neighbors.Length; ++i)
        {
            if (this.m_Neighbors[i] == neighbor)
            {
                this.m_Neighbors[i] = null;
                neighbor.Neighbors[(i + 2) % 4] = null;
                return;
            }
        }
    }

    /// <summary>
    /// Unlinks both ends when the slot is filled, and then clears this node's slot either way.
    /// </summary>
    public void RemoveNeighbor(eNeighborPositions position)
    {
        if (null != this.m_Neighbors[(int) position])
        {
            this.m_Neighbors[(int) position].Neighbors[GetOppositePositionIndex(position)] = null;
        }

        this.m_Neighbors[(int) position] = null;
    }

    /// <summary>
    /// Clears every slot, unlinking the other end of each filled one first.
    /// </summary>
    public void ClearNeighbors()
    {
        for (int i = 0; i < this.m_Neighbors.Length; ++i)
        {
            if (null != this.m_Neighbors[i])
            {
                this.m_Neighbors[i].Neighbors[GetOppositePositionIndex(i)] = null;
            }

            this.m_Neighbors[i] = null;
        }
    }

    /// <summary>
    /// The result depends only on this node's own list of valid sides and whether that slot is
    /// already taken.
    /// </summary>
    public bool IsCompatibleNeighbor(MapNode neighbor, eNeighborPositions position)
    {
        return (this.m_ValidNeighborPositions.Contains(position) && (null == this.m_Neighbors[(int) position]));
    }

    /// <summary>
    /// Keeps the icon only for a real level type with a non-null icon. Otherwise any existing
    /// icon's object is destroyed at once.
    /// </summary>
    public void SetLevelType(eLevelType levelType, int levelIndex, LevelIcon levelIcon = null)
    {
        this.m_LevelType = levelType;
        this.m_LevelIndex = levelIndex;

        if ((this.m_LevelType != eLevelType.NONE) && (null != levelIcon))
        {
            SetLevelIcon(levelIcon);
        }
        else if (null != this.m_LevelIcon)
        {
            UnityEngine.Object.DestroyImmediate(this.m_LevelIcon.gameObject);
        }
    }

    public void SetLevelIndex(int levelIndex)
    {
        this.m_LevelIndex = levelIndex;
    }

    /// <summary>
    /// Destroys the current icon, then parents the new one to this node and centres it. The
    /// ButtonFired subscription is made in Awake, not here.
    /// </summary>
    public void SetLevelIcon(LevelIcon levelIcon)
    {
        if (null != this.m_LevelIcon)
        {
            UnityEngine.Object.DestroyImmediate(this.m_LevelIcon.gameObject);
        }

        this.m_LevelIcon = levelIcon;
        this.m_LevelIcon.transform.parent = this.transform;
        this.m_LevelIcon.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Changes static state, so it affects every node on the locked material and the minimum alpha
    /// of every mask set after this call.
    /// </summary>
    public void ChangeLockedPathTransparency(float alpha)
    {
        m_SetLockedTransparency = alpha;

        Color color = m_LockedSharedMaterial.color;
        color.a = alpha;
        m_LockedSharedMaterial.color = color;
    }

    /// <summary>
    /// Overlay sprites always take the new atlas. Bleed sprites, including those on inactive
    /// children, take it only if the atlas contains the sprite they currently show.
    /// </summary>
    public virtual void SetRoughOverlayAtlas(AlriLixAtlasData atlasData)
    {
        foreach (AlriLix rOverlay in m_RoughOverlaySprites)
        {
            rOverlay.AtlasData = atlasData;
        }

        foreach (RoughBleed bleed in m_RoughBleeds)
        {
            AlriLix[] sprites = bleed.Bleed.GetComponentsInChildren<AlriLix>(true);
            foreach (AlriLix sprite in sprites)
            {
                if (atlasData.Sprites.Contains(sprite.CurrentSprite))
                {
                    sprite.AtlasData = atlasData;
                }
            }
        }
    }

    /// <summary>
    /// On a smooth node, turns on the bleed for each side whose neighbour is rough. For example, a
    /// rough neighbour in slot 2 turns on the bleed whose Position is BOTTOM.
    /// </summary>
    public void ActivateRoughBleed()
    {
        if (!IsRough)
        {
            for (int i = 0; i < this.m_Neighbors.Length; ++i)
            {
                if (this.m_Neighbors[i] != null && this.m_Neighbors[i].IsRough)
                {
                    eNeighborPositions position = (eNeighborPositions) i;
                    RoughBleed bleedObj = this.m_RoughBleeds.Find((RoughBleed b) => { return b.Position == position; });
                    if (null != bleedObj && null != bleedObj.Bleed)
                    {
                        bleedObj.Bleed.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flood-fills the whole connected group of nodes as rough. The flag is set before recursing,
    /// which is what stops the recursion on cycles.
    /// </summary>
    public void ActivateRoughBranch()
    {
        this.m_IsRough = true;
        SetRoughOverlay();

        for (int i = 0; i < this.m_Neighbors.Length; ++i)
        {
            if (null != this.m_Neighbors[i] && !this.m_Neighbors[i].IsRough)
            {
                this.m_Neighbors[i].ActivateRoughBranch();
            }
        }
    }

    #endregion // Public

    #region Protected 

    /// <summary>
    /// Assigns the material to every renderer in m_Visuals.
    /// </summary>
    protected void SetSharedMaterial(Material newSharedMaterial)
    {
        foreach (Renderer visual in m_Visuals)
        {
            visual.sharedMaterial = newSharedMaterial;
        }
    }

    /// <summary>
    /// Builds the reveal clone from the available material on first use and gives it the cutoff
    /// shader. That needs the shared materials to exist, so it must run after some node's Start. If
    /// no mask matches the side, only an error is logged and the clone stays on the visuals.
    /// </summary>
    protected virtual void SetRevealMask(eNeighborPositions startPosition)
    {
        if (null == this.m_RevealMaterial)
        {
            m_RevealMaterial = UnityEngine.Object.Instantiate(m_AvailableSharedMaterial);
            this.m_RevealMaterial.name = this.m_RevealMaterial.name.Replace("Available", "Reveal");
            this.m_RevealMaterial.shader = Shader.Find(REVEAL_SHADER);
        }

        SetSharedMaterial(this.m_RevealMaterial);
        RevealMask revealMask = m_RevealMasks.Find((RevealMask rm) => { return rm.StartPosition == startPosition; });
        if (null != revealMask)
        {
            if (this.m_RevealMaterial.HasProperty(MASK_PROPERTY))
            {
                this.m_RevealMaterial.SetTexture(MASK_PROPERTY, revealMask.Mask);
            }

            if (this.m_RevealMaterial.HasProperty(MIN_ALPHA_PROPERTY))
            {
                this.m_RevealMaterial.SetFloat(MIN_ALPHA_PROPERTY, m_SetLockedTransparency);
            }

            SetFadeRatio(FADE_RATIO);
        }
        else
        {
            Debug.LogError("No reveal mask found for provided start position: " + startPosition);
        }
    }

    /// <summary>
    /// Does nothing when there is no reveal material, for example after OnFullRevealDone.
    /// </summary>
    protected virtual void SetRevealCutoff(float cutoff)
    {
        if ((null != m_RevealMaterial) && (this.m_RevealMaterial.HasProperty(ALPLHA_CUTOFF_PROPERTY)))
        {
            this.m_RevealMaterial.SetFloat(ALPLHA_CUTOFF_PROPERTY, cutoff);
        }
    }

    protected virtual void SetFadeRatio(float ratio)
    {
        if ((null != this.m_RevealMaterial) && (this.m_RevealMaterial.HasProperty(FADE_RATIO_PROPERTY)))
        {
            this.m_RevealMaterial.SetFloat(FADE_RATIO_PROPERTY, ratio);
        }
    }

    /// <summary>
    /// Runs in two passes. The first pass uses targetRatio 1 and ramps the cutoff from 0 to 1 over
    /// time, or only to 0.5 for a partial target. It then spreads the reveal and starts the second
    /// pass with 1.15, where ratioOffset 1 moves the cutoff from 1 to 1.15 over 0.15 × time before
    /// OnFullRevealDone. With time = 2 that is about 2 s, then about 0.3 s.
    /// </summary>
    protected virtual IEnumerator RevealCoroutine(eNeighborPositions startPosition,
                                                  List<MapNode> revealTargets,
                                                  List<MapNode> revealNodes,
                                                  float time,
                                                  float targetRatio = 1.0f,
                                                  ParticleSystem particle = null,
                                                  Action onDone = null)
    {
        #region Local Variables

        bool isRevealPartial = IsRevealPartial(revealTargets);

        #endregion // Local Variables

        if (particle != null)
        {
            this.StartStoppableCoroutine(StartRevealParticle(startPosition, particle, m_RevealState == eRevealState.PARTIAL));
        }

        // An active garage skips the timed ramp, so the whole first pass finishes without waiting
        // a frame.
        bool isActiveGarage = this.m_LevelIcon is GarageLevelIcon && ((this.m_LevelIcon as GarageLevelIcon).IsActive);

        // Increment the mask over the provided time if we're not dealing with the active garage
        if (!isActiveGarage)
        {
            // Starts one frame in. When resuming from PARTIAL it starts half the duration in: with
            // time = 2, currentTime begins near 1, so the ratio begins near 0.5.
            float currentTime = Time.deltaTime + ((m_RevealState == eRevealState.PARTIAL && targetRatio <= 1.0f) ? time / 2.0f : 0.0f);
            float ratio = 0.0f;
            float ratioOffset = (targetRatio <= 1.0f ? 0.0f : 1.0f);
            // A partial target stops at half cutoff; RevealImmediate uses the same 0.5.
            targetRatio = (isRevealPartial ? 0.5f : targetRatio);

            while (ratio + ratioOffset < targetRatio)
            {              
                ratio = Mathf.Min(currentTime / time, targetRatio);
                SetRevealCutoff(ratio + ratioOffset);
                currentTime += Time.deltaTime;
                yield return null;
            }
        }

        // The loop can stop after a mid-frame value, so the exact target is written once more
        // here.
        SetRevealCutoff(targetRatio);
        StopRevealParticle();

        // Only the first pass spreads the reveal and calls onDone. The ripple pass ends in its own
        // onDone, OnFullRevealDone.
        if (targetRatio <= 1.0f)
        {
            OnRevealDone(startPosition, revealTargets, revealNodes, time, particle, onDone);

            if (!isRevealPartial)
            {
                // Play the ripple effect with the fully opaque material
                this.StartStoppableCoroutine(RevealCoroutine(startPosition, revealTargets, revealNodes, time, targetRatio: 1.15f, onDone: OnFullRevealDone));
            }
        }
        else if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// For a full reveal, starts Reveal on every valid neighbour except the entry side, limited by
    /// revealNodes when that list is not empty. Each neighbour gets the same onDone, so onDone runs
    /// once for each node that finishes, and again for each neighbour that was already revealed. A
    /// partial target only becomes PARTIAL and spreads no further.
    /// </summary>
    protected virtual void OnRevealDone(eNeighborPositions startPosition,
                                        List<MapNode> revealTargets,
                                        List<MapNode> revealNodes,
                                        float time,
                                        ParticleSystem particle,
                                        Action onDone = null)
    {
        if (!IsRevealPartial(revealTargets))
        {
            for (int i = 0; i < this.m_ValidNeighborPositions.Count; ++i)
            {
                eNeighborPositions position = m_ValidNeighborPositions[i];
                if (position != startPosition && m_Neighbors[(int) position] != null)
                {
                    if(revealNodes.Count == 0 || revealNodes.Contains(m_Neighbors[(int)position]))
                    {
                        this.m_Neighbors[(int)position].Reveal(GetOppositePosition(position), revealTargets, revealNodes, time, particle, onDone);
                    }
                }
            }

            m_RevealState = eRevealState.REVEALED;
        }
        else
        {
            m_RevealState = eRevealState.PARTIAL;
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Puts the shared available material back and drops the clone, so all revealed nodes share one
    /// material again.
    /// </summary>
    protected virtual void OnFullRevealDone()
    {
        SetSharedMaterial(m_AvailableSharedMaterial);
        m_RevealMaterial = null;
    }

    /// <summary>
    /// Stops each active child particle and moves it under the node. Turning off the animator
    /// object afterwards therefore does not deactivate those particles along with it.
    /// </summary>
    protected void StopRevealParticle()
    {
        if (this.m_ParticleAnimator != null)
        {
            ParticleSystem[] childParticles = this.m_ParticleAnimator.GetComponentsInChildren<ParticleSystem>(true);

            // Stop and detach all current particle effects
            for (int i = 0; i < childParticles.Length; ++i)
            {
                if (childParticles[i].gameObject.activeInHierarchy)
                {
                    childParticles[i].Stop();
                    childParticles[i].transform.parent = this.transform;
                }
            }

            this.m_ParticleAnimator.gameObject.SetActive(false);
        }
    }

    protected virtual void SetRoughOverlay()
    {
        if (this.m_RoughOverlay != null)
        {
            this.m_RoughOverlay.SetActive(m_IsRough);
        }
    }

    protected eNeighborPositions GetOppositePosition(eNeighborPositions position)
    {
        return (eNeighborPositions) GetOppositePositionIndex(position);
    }

    protected int GetOppositePositionIndex(eNeighborPositions position)
    {
        return GetOppositePositionIndex((int) position);
    }

    /// <summary>
    /// Adds two sides modulo 4: TOP (0) gives 2 (BOTTOM), and LEFT (3) gives 1 (RIGHT).
    /// </summary>
    protected int GetOppositePositionIndex(int position)
    {
        return ((position + 2) % 4);
    }

    /// <summary>
    /// True only for a node in revealTargets that hosts a normal or garage level. Other target
    /// types, such as chests, reveal fully.
    /// </summary>
    protected bool IsRevealPartial(List<MapNode> revealTargets)
    {
        return revealTargets.Contains(this) && (this.m_LevelType == eLevelType.NORMAL || this.m_LevelType == eLevelType.GARAGE);
    }

    #endregion // Protected

    #region Private 

    /// <summary>
    /// Chest icons are always set to TO_DO, whatever state is asked for. Normal icons also refresh
    /// their progression and sit at z = -1 while the node is locked, or at 0 otherwise.
    /// </summary>
    private void UpdateLevelIcon(eCharacterId character, LevelIcon.eLevelState state, bool immediate = false, Action onDone = null)
    {
        if (this.m_LevelIcon == null)
        {
            return;
        }

        // ChestIcons cannot be flagged complete
        if (this.m_LevelIcon is ChestLevelIcon)
        {
            this.m_LevelIcon.SetState(LevelIcon.eLevelState.TO_DO, immediate, onDone);
            return;
        }

        this.m_LevelIcon.SetState(state, immediate, onDone);
        if (this.m_LevelIcon is NormalLevelIcon)
        {
            (this.m_LevelIcon as NormalLevelIcon).UpdateProgression(character, this.m_LevelIndex, immediate);
            if (this.m_RevealState == eRevealState.LOCKED)
            {
                Vector3 pos = this.m_LevelIcon.transform.localPosition;
                pos.z = LEVEL_ICON_DEPTH_OFFSET;
                this.m_LevelIcon.transform.localPosition = pos;
            }
            else
            {
                Vector3 pos = this.m_LevelIcon.transform.localPosition;
                pos.z = 0.0f;
                this.m_LevelIcon.transform.localPosition = pos;
            }
        }
    }

    #endregion // Private

    #region Callbacks

    /// <summary>
    /// Tells observers which level's button was pressed by sending the node's level index.
    /// </summary>
    private void LevelButtonFired()
    {
        this.NotifyObservers(m_LevelIndex);
    }

    /// <summary>
    /// Renames the visual's own shared material from "Clone" to "Available" and builds a renamed
    /// clone with the locked alpha. The static flag makes this run once, until some node's
    /// OnDestroy clears it.
    /// </summary>
    private void InitializeSharedMaterials()
    {
        if (!m_SharedMaterialsInitialized)
        {
            m_AvailableSharedMaterial = m_Visuals[0].sharedMaterial;
            m_AvailableSharedMaterial.name = m_AvailableSharedMaterial.name.Replace("Clone", "Available");

            m_LockedSharedMaterial = UnityEngine.Object.Instantiate(m_Visuals[0].sharedMaterial);
            m_LockedSharedMaterial.name = m_LockedSharedMaterial.name.Replace("Clone", "Locked");
            Color color = m_LockedSharedMaterial.color;
            color.a = m_SetLockedTransparency;
            m_LockedSharedMaterial.color = color;

            m_SharedMaterialsInitialized = true;
        }
    }

    /// <summary>
    /// Shows the animator, finds its anchors by name and plays the clip for the entry side,
    /// starting at half the clip when resuming a partial reveal. One frame later it puts the given
    /// particle on the first anchor and a copy on each further anchor. With no anchors nothing
    /// plays, and the animator stays visible until StopRevealParticle hides it.
    /// </summary>
    private IEnumerator StartRevealParticle(eNeighborPositions startPosition, ParticleSystem particle, bool isRevealPartial = false)
    {
        if (null != this.m_ParticleAnimator && null != this.m_RevealParticleAnims)
        {
            this.m_ParticleAnimator.gameObject.SetActive(true);

            List<Transform> particleAnchors = new List<Transform>();
            GenericFunctions.FindAllTransformsContainingName(PARTICLE_ANCHOR_NAME, this.m_ParticleAnimator.transform, ref particleAnchors);

            if (particleAnchors.Count > 0)
            {
                RevealParticleAnim revealParticleAnim = m_RevealParticleAnims.Find((RevealParticleAnim rp) => 
                {
                    return rp.StartPosition == startPosition;
                });

                if (null != revealParticleAnim)
                {
                    this.m_ParticleAnimator.Play(revealParticleAnim.Clip.name, 0, isRevealPartial ? 0.5f : 0.0f);
                }

                yield return null;

                if (particle != null)
                {
                    for (int i = 0; i < particleAnchors.Count; ++i)
                    {
                        var p = (i > 0 ? UnityEngine.ParticleSystem.Instantiate(particle) : particle);
                        m_LiveParticles.Add(p);
                        p.transform.parent = particleAnchors[i];
                        p.transform.localPosition = Vector3.zero;
                        p.transform.localRotation = Quaternion.identity;
                        p.Play();
                    }
                }
            }
        }

        yield break;
    }

    #endregion // Callbacks

    #endregion // Operations
}
