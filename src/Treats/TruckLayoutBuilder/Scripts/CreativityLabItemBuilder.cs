/*
 * A ScriptableObject asset holding the Creativity Lab item definitions by category, the atlases to
 * use and a list of appliance asset pairs. CreateAsset turns one definition into a GameObject: it
 * loads a TruckItemBuilder prefab from Resources according to the item type, clones it, runs Setup
 * with the slot number, atlases, shared materials and treat types, then removes the builder
 * component and returns its GameObject. The item info classes derive from TruckItemInfo. Each
 * reports its own food item type, and CopyInfo copies the class's extra fields after the base
 * copy.
 */
using System.Collections.Generic;
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

namespace TruckLayoutBuilder {
	[CreateAssetMenu(fileName = "CreativityLabItemBuilder", menuName = "ScriptableObjects/IceCreamIsland/CreativityLabItemBuilder", order = 0)]
	public class CreativityLabItemBuilder : ScriptableObject {
		//===================================================
		// Constants
		//===================================================
		private const STRING ICE_CREAM_ASSET_PATH = "Prefabs/GameScene/Builder/FlavourBase";
		/// <summary>
		/// Paths are relative to a Resources folder and have no file extension, as Resources.Load
		/// expects.
		/// </summary>
		private const STRING SAUCE_ASSET_PATH = "Prefabs/GameScene/Builder/SauceBase";
		private const STRING TOPPING_ASSET_PATH = "Prefabs/GameScene/Builder/ToppingBase";
		private const STRING FRUIT_SLICE_ASSET_PATH = "Prefabs/GameScene/Builder/FruitSliceBase";

		//===================================================
		// Properties
		//===================================================
		[Header("Atlases")]
		[SerializeField] private List<AlriLixAtlasData> m_AtlasesToUse = new List<AlriLixAtlasData>();
		
		/// <summary>
		/// HideInInspector keeps these lists out of the default inspector, while SerializeField
		/// still saves them in the asset. Juices and whipped cream reuse SauceItemInfo.
		/// </summary>
		[HideInInspector][SerializeField] private List<FlavourItemInfo> m_Flavours = new List<FlavourItemInfo>();
		[HideInInspector][SerializeField] private List<SauceItemInfo> m_Sauces = new List<SauceItemInfo>();
		[HideInInspector][SerializeField] private List<SauceItemInfo> m_Juices = new List<SauceItemInfo>();
		[HideInInspector][SerializeField] private List<SauceItemInfo> m_WhippedCream = new List<SauceItemInfo>();
		[HideInInspector][SerializeField] private List<ToppingItemInfo> m_Toppings = new List<ToppingItemInfo>();
		[HideInInspector][SerializeField] private List<FruitSliceItemInfo> m_FruitSlices = new List<FruitSliceItemInfo>();
		
		[ReadOnly][SerializeField] private List<ResourceAssetLoader.sAssetKeyValuePair> m_ApplianceAssets = new List<ResourceAssetLoader.sAssetKeyValuePair>();

		//===================================================
		// Accessors
		//===================================================
		public List<AlriLixAtlasData> AtlasesToUse { get { return m_AtlasesToUse; } }

		/// <summary>
		/// The setters replace the whole list reference rather than copying its contents.
		/// </summary>
		public List<FlavourItemInfo> Flavours { get { return m_Flavours; } set { m_Flavours = value; } }
		public List<SauceItemInfo> Sauces { get { return m_Sauces; } set { m_Sauces = value; } }
		public List<SauceItemInfo> Juices { get { return m_Juices; } set { m_Juices = value; } }
		public List<SauceItemInfo> WhippedCream { get { return m_WhippedCream; } set { m_WhippedCream = value; } }
		public List<ToppingItemInfo> Toppings { get { return m_Toppings; } set { m_Toppings = value; } }
		public List<FruitSliceItemInfo> FruitSlices { get { return m_FruitSlices; } set { m_FruitSlices = value; } }

		public List<ResourceAssetLoader.sAssetKeyValuePair> ApplianceAssets { get { return m_ApplianceAssets; } }

		//===================================================
		// Methods
		//===================================================
		/// <summary>
		/// Create an instance of the asset that matches the given TruckItemInfo.
		/// </summary>
		public GameObject CreateAsset(TruckItemInfo itemInfo, CreativityLabState.eItemType itemType, INT slotNumber, List<Material> sharedMaterials = null, List<eTreatType> treatTypes = null) {
			// A null item is logged and gives null, without touching Resources.
			if (itemInfo == null) {
				Debug.Log("Trying to create null asset.");
				return null;
			}

			// An item type other than the four cases below leaves the path empty.
			STRING resourcePath = STRING.Empty;
			switch(itemType) {
				case CreativityLabState.eItemType.ICE_CREAM: resourcePath = ICE_CREAM_ASSET_PATH; break;
				case CreativityLabState.eItemType.TOPPINGS: resourcePath = TOPPING_ASSET_PATH; break;
				case CreativityLabState.eItemType.SAUCES: resourcePath = SAUCE_ASSET_PATH; break;
				case CreativityLabState.eItemType.FRUIT_SLICES: resourcePath = FRUIT_SLICE_ASSET_PATH; break;
			}

			// Resources.Load returns null when nothing of this type exists at the path, and the
			// method then returns null.
			TruckItemBuilder builder = Resources.Load<TruckItemBuilder>(resourcePath);
			if (builder != null) {
				// Cloning leaves the loaded prefab unchanged; all later changes apply to the new
				// instance.
				builder = Instantiate(builder);
				// Removes the "(Clone)" suffix that Unity adds, so the instance has the prefab's
				// name.
				builder.name = builder.name.Replace("(Clone)", string.Empty);
				// The slot is formatted with at least two digits: 3 gives "03", 12 gives "12" and
				// 123 gives "123".
				builder.Setup(slotNumber.ToString("00"), itemInfo, m_AtlasesToUse, sharedMaterials, treatTypes);
				// Destroy removes only the builder component, at the end of the frame. The
				// GameObject remains, so returning builder.gameObject on the next line stays
				// valid.
				Destroy(builder);
				return builder.gameObject;
			}
			
			return null;
		}
	}

	//===================================================
	// Definitions
	//===================================================
	#region Definitions
	[System.Serializable]
	public class FlavourItemInfo : TruckItemInfo {
		//===================================================
		// Properties
		//===================================================
		[SerializeField] protected Texture m_OverlayColorRamp;
		/// <summary>
		/// The ramp index starts at 0 and the ramp amount at 1.
		/// </summary>
		[SerializeField] protected INT m_OverlayColorRampIndex = 0;
		[SerializeField] protected List<PlacedVisualOverlay> m_PlacedOverlays = new List<PlacedVisualOverlay>();
		[SerializeField] protected INT m_OverlayColorRampAmount = 1;
		
		//===================================================
		// Accessors
		//===================================================
		public override eFoodItemType FoodItemType { get { return eFoodItemType.FLAVOUR; } }
		/// <summary>
		/// Returns the live list, so callers' changes affect this item.
		/// </summary>
		public List<PlacedVisualOverlay> PlacedOverlays { get { return m_PlacedOverlays; } }
		public Texture OverlayColorRamp { get { return m_OverlayColorRamp; } set { m_OverlayColorRamp = value; } }
		public INT OverlayColorRampIndex { get { return m_OverlayColorRampIndex; } set { m_OverlayColorRampIndex = value; } }
		public INT OverlayColorRampAmount { get { return m_OverlayColorRampAmount; } set { m_OverlayColorRampAmount = value; } }

		//===================================================
		// Methods
		//===================================================
		public override void CopyInfo(TruckItemInfo original, BOOL ignoreUniqueProperties) {
			base.CopyInfo(original, ignoreUniqueProperties);

			// Only placed overlays are copied here, whatever ignoreUniqueProperties says. The ramp
			// texture, index and amount are not copied by this override.
			if (original is FlavourItemInfo) {
				// The list is cleared first so that repeated copies replace the overlays rather
				// than accumulate them. AddRange copies references, so both items share the same
				// overlay objects.
				m_PlacedOverlays.Clear();
				m_PlacedOverlays.AddRange((original as FlavourItemInfo).PlacedOverlays);
			}
		}
		
		/// <summary>
		/// Stores the treat and food item types as strings for serialization and converts them on
		/// each access through the type-safe enum casts.
		/// </summary>
		[System.Serializable] public class PlacedVisualOverlay {
			//===================================================
			// Properties
			//===================================================
			[TypeSafeEnum(typeof(eTreatType))][SerializeField] private STRING m_TreatType = eTreatType.REGULAR.ToString();
			[TypeSafeEnum(typeof(eFoodItemType))][SerializeField] private STRING m_FoodItemType = eFoodItemType.NONE.ToString();
			[SerializeField] private STRING m_SpriteName = STRING.Empty;
			
			//===================================================
			// Variables
			//===================================================
			private INT m_SpriteIndex = -1;
			
			//===================================================
			// Accessors
			//===================================================
			public eTreatType TreatType {
				get { return (eTreatType)m_TreatType; }
				set { m_TreatType = value; }
			}
			public eFoodItemType FoodItemType {
				get { return (eFoodItemType)m_FoodItemType; }
				set { m_FoodItemType = value; }
			}
			public STRING SpriteName {
				get { return m_SpriteName; }
				set { m_SpriteName = value; }
			}
			/// <summary>
			/// m_SpriteIndex has no SerializeField, so it is not saved with the asset and starts at
			/// -1 whenever the object is created or loaded.
			/// </summary>
			public INT SpriteIndex {
				get { return m_SpriteIndex; }
				set { m_SpriteIndex = value; }
			}
		}
	}
	
	[System.Serializable]
	public class SauceItemInfo : TruckItemInfo {
		//===================================================
		// Properties
		//===================================================
		[SerializeField] protected TruckItemVisual m_Container = new TruckItemVisual();
		[SerializeField] protected TruckItemVisual m_Icon = new TruckItemVisual();
		/// <summary>
		/// The splash particle is on unless it is turned off.
		/// </summary>
		[SerializeField] protected BOOL m_EnableSplashParticle = true;

		//===================================================
		// Constructors
		//===================================================
		public SauceItemInfo() {
			m_Container = new TruckItemVisual();
			m_Icon = new TruckItemVisual();
		}

		//===================================================
		// Accessors
		//===================================================
		public override eFoodItemType FoodItemType { get { return eFoodItemType.SAUCE; } }
		public TruckItemVisual Container { get { return m_Container; } }
		public TruckItemVisual Icon { get { return m_Icon; } }
		public BOOL EnableSplashParticle { get { return m_EnableSplashParticle; } set { m_EnableSplashParticle = value; } }
		
		//===================================================
		// Methods
		//===================================================
		public override void CopyInfo(TruckItemInfo original, BOOL ignoreUniqueProperties) {
			base.CopyInfo(original, ignoreUniqueProperties);

			// When copying from another SauceItemInfo, the container visual and the splash flag
			// are always copied, but the icon only when ignoreUniqueProperties is false. Any other
			// original gets only the base copy.
			if(original is SauceItemInfo) {
				SauceItemInfo info = original as SauceItemInfo;
				m_Container.CopyVisualInfo(info.Container, ignoreUniqueProperties);
				m_EnableSplashParticle = info.EnableSplashParticle;
				if (!ignoreUniqueProperties) {
					m_Icon.CopyVisualInfo(info.Icon, ignoreUniqueProperties);
				}
			}
		}
	}

	[System.Serializable]
	public class ToppingItemInfo : TruckItemInfo {
		//===================================================
		// Properties
		//===================================================
		[SerializeField] protected TruckItemVisual m_Container = new TruckItemVisual();
		[SerializeField] protected TruckItemVisual m_Dragged = new TruckItemVisual();

		//===================================================
		// Constructors
		//===================================================
		public ToppingItemInfo() {
			m_Container = new TruckItemVisual();
			m_Dragged = new TruckItemVisual();
		}

		//===================================================
		// Accessors
		//===================================================
		public override eFoodItemType FoodItemType { get { return eFoodItemType.TOPPING; } }
		/// <summary>
		/// Toppings, and fruit slices through inheritance, return false here.
		/// </summary>
		public override BOOL ApplyMainColorRampToPlacedAssets { get { return false; } }
		public TruckItemVisual Container { get { return m_Container; } }
		public TruckItemVisual Dragged { get { return m_Dragged; } }
	}

	/// <summary>
	/// Inherits the container and dragged visuals from ToppingItemInfo and differs only in the food
	/// item type it reports.
	/// </summary>
	[System.Serializable]
	public class FruitSliceItemInfo : ToppingItemInfo {
		//===================================================
		// Accessors
		//===================================================
		public override eFoodItemType FoodItemType { get { return eFoodItemType.FRUIT_SLICE; } }
	}
	#endregion
}
