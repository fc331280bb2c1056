/*
 * Stores one character's truck layout setup as a ScriptableObject asset that can be created from
 * the asset menu. The asset holds the character id, sprite atlases, fixed-length arrays of
 * flavour, sauce, topping and fruit slice info, and counter colour ramps. It also holds starter
 * and upgraded prep area visuals, appliance asset pairs and shadow settings. Properties hand out
 * the stored lists and arrays themselves, so changes made through them alter the asset.
 * CounterLayerColours keeps a texture, ramp index and ramp amount per counter layer and maps layer
 * ids onto them, deriving the upgrade and trim layers from base layers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TruckLayoutBuilder
{
    [CreateAssetMenu(fileName = "CharacterItemBuilder", menuName = "ScriptableObjects/IceCreamIsland/CharacterItemBuilder", order = 0)]
    public class CharacterItemBuilder : ScriptableObject
    {
        /// <summary>
        /// Held as the enum member's name string, starting as STRAWBERRY.
        /// </summary>
        [SerializeField]
        [TypeSafeEnum(typeof(eCharacterId))]
        [Header("Character Identifier")]
        private string m_CharacterId = eCharacterId.STRAWBERRY.ToString();

        [SerializeField]
        [Header("Atlases")]
        private List<AlriLixAtlasData> m_AtlasesToUse = new List<AlriLixAtlasData>();

        /// <summary>
        /// These counts set only the initial array lengths; a saved asset's arrays come back at
        /// whatever length was serialized.
        /// </summary>
        private const int NB_FLAVOURS = 4;
        /// <summary>
        /// Serialized but hidden from the default inspector, as are the other hidden fields below.
        /// </summary>
        [HideInInspector] [SerializeField] private FlavourItemInfo[] m_Flavours = new FlavourItemInfo[NB_FLAVOURS];

        private const int NB_SAUCES = 3;
        [SerializeField] [HideInInspector] private SauceItemInfo[] m_Sauces = new SauceItemInfo[NB_SAUCES];

        private const int NB_TOPPINGS = 4;
        [SerializeField] [HideInInspector] private ToppingItemInfo[] m_Toppings = new ToppingItemInfo[NB_TOPPINGS];

        private const int NB_FRUIT_SLICES = 3;
        [HideInInspector] [SerializeField] private FruitSliceItemInfo[] m_FruitSlices = new FruitSliceItemInfo[NB_FRUIT_SLICES];

        /// <summary>
        /// Holds the counter texture and ramp settings for each layer, created with default values
        /// for a new asset.
        /// </summary>
        [SerializeField] [HideInInspector] private CounterLayerColours m_CounterColors = new CounterLayerColours();
        
        private const int NB_STARTER_PREP_AREAS = 1;
        private const int NB_UPGRADED_PREP_AREAS = 2;
        /// <summary>
        /// One prep area slot for the starter truck and two for the upgraded truck.
        /// </summary>
        [SerializeField] [HideInInspector] private TruckItemVisual[] m_StarterPrepAreas = new TruckItemVisual[NB_STARTER_PREP_AREAS];
        [SerializeField] [HideInInspector] private TruckItemVisual[] m_UpgradedPrepAreas = new TruckItemVisual[NB_UPGRADED_PREP_AREAS];
        [ReadOnly] [SerializeField] private List<ResourceAssetLoader.sAssetKeyValuePair> m_ApplianceAssets = new List<ResourceAssetLoader.sAssetKeyValuePair>();

        /// <summary>
        /// Shadow tint, white by default.
        /// </summary>
        [SerializeField] [HideInInspector] private Color m_ShadowColor = Color.white;
        /// <summary>
        /// By default the sauce shadow is scaled to 80% width and 50% height.
        /// </summary>
        [SerializeField] [HideInInspector] private Vector3 m_SauceShadowScale = new Vector3(0.8f, 0.5f, 1f);

        public string CharacterId { get { return m_CharacterId; }  set { m_CharacterId = value; } }

        public List<AlriLixAtlasData> AtlasesToUse { get { return m_AtlasesToUse; } }

        /// <summary>
        /// These return the stored arrays rather than copies, so writing an element changes the
        /// asset.
        /// </summary>
        public FlavourItemInfo[] Flavours { get { return m_Flavours; } }
        public SauceItemInfo[] Sauces { get { return m_Sauces; } }
        public ToppingItemInfo[] Toppings { get { return m_Toppings;  } }
        public FruitSliceItemInfo[] FruitSlices { get { return m_FruitSlices; } }

        public CounterLayerColours CounterColors { get { return m_CounterColors; } }

        public TruckItemVisual[] StarterPrepAreas { get { return m_StarterPrepAreas; } }
        public TruckItemVisual[] UpgradedPrepAreas { get { return m_UpgradedPrepAreas; } }

        public List<ResourceAssetLoader.sAssetKeyValuePair> ApplianceAssets { get { return m_ApplianceAssets; } }

        public Color ShadowColor { get { return m_ShadowColor; } set { m_ShadowColor = value; } }
        public Vector3 SauceShadowScale{ get { return m_SauceShadowScale; } set { m_SauceShadowScale = value; } }
    }

    /// <summary>
    /// Serializable so that it is saved inline inside the owning asset.
    /// </summary>
    [System.Serializable]
    public class CounterLayerColours
    {
        [SerializeField] private Texture m_Top;
        [SerializeField] private int m_TopRampIndex;
        /// <summary>
        /// Every ramp amount starts at 1 and every index at 0, which describes a one-entry ramp.
        /// </summary>
        [SerializeField] private int m_TopRampAmount = 1;

        [SerializeField] private Texture m_TopStripes;
        [SerializeField] private int m_TopStripesRampIndex;
        [SerializeField] private int m_TopStripesRampAmount = 1;

        [SerializeField] private Texture m_Shelves;
        [SerializeField] private int m_ShelvesRampIndex;
        [SerializeField] private int m_ShelvesRampAmount = 1;

        [SerializeField] private Texture m_Overlay;
        [SerializeField] private int m_OverlayRampIndex;
        [SerializeField] private int m_OverlayRampAmount = 1;

        [SerializeField] private Texture m_Window;
        [SerializeField] private int m_WindowRampIndex;
        [SerializeField] private int m_WindowRampAmount = 1;

        [SerializeField] private Texture m_Walls;
        [SerializeField] private int m_WallsRampIndex;
        [SerializeField] private int m_WallsRampAmount = 1;


        /// <summary>
        /// Garbage and garbage sign have no eCounterLayer value.
        /// </summary>
        [SerializeField] private Texture m_Garbage;
        [SerializeField] private int m_GarbageRampIndex;
        [SerializeField] private int m_GarbageRampAmount = 1;
        [SerializeField] private Texture m_GarbageSign;
        [SerializeField] private int m_GarbageSignRampIndex;
        [SerializeField] private int m_GarbageSignRampAmount = 1;

        /// <summary>
        /// Direct accessors for the garbage layers, which GetColorRamp and SetColorRamp do not
        /// handle.
        /// </summary>
        public Texture Garbage { get { return m_Garbage; } set{ m_Garbage = value; } }
        public int GarbageRampIndex { get { return m_GarbageRampIndex; } set{ m_GarbageRampIndex = value; } }
        public int GarbageRampAmount { get { return m_GarbageRampAmount; } set { m_GarbageRampAmount = value; } }
        public Texture GarbageSign { get { return m_GarbageSign; } set { m_GarbageSign = value; } }
        public int GarbageSignRampIndex { get { return m_GarbageSignRampIndex; } set { m_GarbageSignRampIndex = value; } }
        public int GarbageSignRampAmount { get { return m_GarbageSignRampAmount; } set { m_GarbageSignRampAmount = value; } }

        /// <summary>
        /// The first six values have their own stored ramp; OverlayUpgrade, WindowUpgrade and Trim
        /// reuse the Overlay, Window and Top data.
        /// </summary>
        public enum eCounterLayer
        {
            Top,
            TopStripes,
            Shelves,
            Overlay,
            Walls,
            Window,
            OverlayUpgrade,
            WindowUpgrade,
            Trim
        }

        /// <summary>
        /// Returns the layer's texture and writes its display name, ramp index and ramp amount into
        /// the ref arguments. Derived layers return the base texture with the index set to that
        /// ramp's last entry. For example, with an Overlay ramp amount of 4, OverlayUpgrade gives
        /// m_Overlay, index 3 and amount 4. A ramp amount of 0 gives index -1. A value outside the
        /// enum returns null and leaves the ref arguments unchanged.
        /// </summary>
        public Texture GetColorRamp(eCounterLayer layerId, ref string layerName, ref int rampIndex, ref int rampAmount)
        {
            switch (layerId)
            {
                case eCounterLayer.Top:
                    layerName = "Main Top";
                    rampIndex = m_TopRampIndex;
                    rampAmount = m_TopRampAmount;
                    return m_Top;
                case eCounterLayer.TopStripes:
                    layerName = "Top Stripes";
                    rampIndex = m_TopStripesRampIndex;
                    rampAmount = m_TopStripesRampAmount;
                    return m_TopStripes;
                case eCounterLayer.Shelves:
                    layerName = "Shelving";
                    rampIndex = m_ShelvesRampIndex;
                    rampAmount = m_ShelvesRampAmount;
                    return m_Shelves;
                case eCounterLayer.Overlay:
                    layerName = "Top Overlay";
                    rampIndex = m_OverlayRampIndex;
                    rampAmount = m_OverlayRampAmount;
                    return m_Overlay;
                case eCounterLayer.Walls:
                    layerName = "Wall";
                    rampIndex = m_WallsRampIndex;
                    rampAmount = m_WallsRampAmount;
                    return m_Walls;
                case eCounterLayer.Window:
                    layerName = "Window";
                    rampIndex = m_WindowRampIndex;
                    rampAmount = m_WindowRampAmount;
                    return m_Window;
                case eCounterLayer.OverlayUpgrade:
                    layerName = "OverlayUpgrade";
                    // Uses the last entry of the overlay ramp, whatever the stored overlay index
                    // is.
                    rampIndex = m_OverlayRampAmount-1;
                    rampAmount = m_OverlayRampAmount;
                    return m_Overlay;
                case eCounterLayer.WindowUpgrade:
                    layerName = "WindowUpgrade";
                    rampIndex = m_WindowRampAmount-1;
                    rampAmount = m_WindowRampAmount;
                    return m_Window;
                case eCounterLayer.Trim:
                    layerName = "Trim";
                    // Trim shares the top texture but always uses its last ramp entry.
                    rampIndex = m_TopRampAmount - 1;
                    rampAmount = m_TopRampAmount;
                    return m_Top;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the six base layers can be set. OverlayUpgrade, WindowUpgrade, Trim and any other
        /// value change nothing, since their data follow from Overlay, Window and Top.
        /// </summary>
        public void SetColorRamp(eCounterLayer layerId, Texture colorRamp, int rampIndex, int rampAmount)
        {
            switch (layerId)
            {
                case eCounterLayer.Top:
                    // Each base case overwrites texture, index and amount together, so a later
                    // GetColorRamp returns exactly these three values.
                    m_Top = colorRamp;
                    m_TopRampIndex = rampIndex;
                    m_TopRampAmount = rampAmount;
                    break;
                case eCounterLayer.TopStripes:
                    m_TopStripes = colorRamp;
                    m_TopStripesRampIndex = rampIndex;
                    m_TopStripesRampAmount = rampAmount;
                    break;
                case eCounterLayer.Shelves:
                    m_Shelves = colorRamp;
                    m_ShelvesRampIndex = rampIndex;
                    m_ShelvesRampAmount = rampAmount;
                    break;
                case eCounterLayer.Overlay:
                    m_Overlay = colorRamp;
                    m_OverlayRampIndex = rampIndex;
                    m_OverlayRampAmount = rampAmount;
                    break;
                case eCounterLayer.Walls:
                    m_Walls = colorRamp;
                    m_WallsRampIndex = rampIndex;
                    m_WallsRampAmount = rampAmount;
                    break;
                case eCounterLayer.Window:
                    m_Window = colorRamp;
                    m_WindowRampIndex = rampIndex;
                    m_WindowRampAmount = rampAmount;
                    break;
            }
        }
    }
}
