/*
 * Builds the visuals of one ice cream flavour item on the truck. SetupSprites swaps the container,
 * flavour and overlay sprites to the names the fixed tables give for this builder's m_Id, one of
 * 01 to 04. ApplyColorRamps tints the flavour, dragged and container sprites, and shows or hides
 * the whole overlay list depending on whether the flavour has an overlay ramp. After the base
 * setup, SetupPlacedAsset turns on a named overlay child of a placed asset only when a matching
 * placed-overlay entry exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TruckLayoutBuilder
{
    public class FlavourItemBuilder : TruckItemBuilder
    {
        /// <summary>
        /// The four slot positions, listed in the same order as the positions the ids 01 to 04 map
        /// to in the tables below.
        /// </summary>
        public static readonly List<string> FLAVOUR_ORDER = new List<string>() { "Lower Left", "Lower Right", "Upper Left", "Upper Right" };

        /// <summary>
        /// Keyed by m_Id, using the same four keys in all three tables.
        /// </summary>
        private static readonly Dictionary<string, string> CONTAINER_ASSET_NAMES = new Dictionary<string, string>()
        {
            { "01", "01_IcecreamHolder_BottomLeft" },
            { "02", "02_IcecreamHolder_BottomRight" },
            { "03", "03_IcecreamHolder_UpperLeft" },
            { "04", "04_IcecreamHolder_UpperRight" }
        };

        private static readonly Dictionary<string, string> FLAVOUR_ASSET_NAMES = new Dictionary<string, string>()
        {
            { "01", "Icecream_LowerLeft_Greyscale" },
            { "02", "Icecream_LowerRight_Greyscale" },
            { "03", "Icecream_TopLeft_Greyscale" },
            { "04", "Icecream_TopRight_Greyscale" }
        };

        private static readonly Dictionary<string, string> OVERLAY_ASSET_NAMES = new Dictionary<string, string>()
        {
            { "01", "ChipitsOverlay_Icecream_BottomLeft" },
            { "02", "ChipitsOverlay_Icecream_BottomRight" },
            { "03", "ChipitsOverlay_Icecream_TopLeft" },
            { "04", "ChipitsOverlay_Icecream_TopRight" }
        };

        [SerializeField]
        [Header("Visuals")]
        protected AlriLix m_ContainerAsset;

        [SerializeField]
        protected AlriLix m_FlavourAsset;

        [SerializeField]
        protected AlriLix m_DraggedAsset;

        [SerializeField]
        protected AlriLix m_FlavourOverlay;

        /// <summary>
        /// Shown, hidden and tinted together by ApplyColorRamps.
        /// </summary>
        [SerializeField]
        protected List<AlriLix> m_AllFlavourOverlays = new List<AlriLix>();

        private const string PLACED_OVERLAY_NAME = "Asset_Placed_Overlay";

        protected override void SetupSprites(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas)
        {
            // itemInfo and atlasDatas are not consulted, so the choice rests only on m_Id, and the
            // dragged sprite keeps its current sprite.
            AssignSprite(m_ContainerAsset, CONTAINER_ASSET_NAMES);
            AssignSprite(m_FlavourAsset, FLAVOUR_ASSET_NAMES);
            AssignSprite(m_FlavourOverlay, OVERLAY_ASSET_NAMES);
        }

        protected override void ApplyColorRamps(TruckItemInfo itemInfo, List<Material> sharedMaterials = null)
        {
            ApplyColorRamp(m_FlavourAsset, itemInfo.MainColorRamp, itemInfo.MainColorRampIndex, itemInfo.MainColorRampAmount, sharedMaterials);
            ApplyColorRamp(m_DraggedAsset, itemInfo.MainColorRamp, itemInfo.MainColorRampIndex, itemInfo.MainColorRampAmount, sharedMaterials);
            // The container takes the last entry of the main ramp, ignoring MainColorRampIndex: a
            // ramp amount of 5 gives index 4.
            ApplyColorRamp(m_ContainerAsset, itemInfo.MainColorRamp, itemInfo.MainColorRampAmount - 1, itemInfo.MainColorRampAmount, sharedMaterials);

            if (itemInfo is FlavourItemInfo)
            {
                FlavourItemInfo flavourInfo = itemInfo as FlavourItemInfo;
                // Without an overlay ramp every overlay is hidden; with one, each overlay is
                // switched on and tinted. Non-flavour info leaves the overlays as they were.
                if (flavourInfo.OverlayColorRamp == null)
                {
                    for (int i = 0; i < m_AllFlavourOverlays.Count; i++)
                    {
                        m_AllFlavourOverlays[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    for (int i = 0; i < m_AllFlavourOverlays.Count; i++)
                    {
                        m_AllFlavourOverlays[i].gameObject.SetActive(true);
                        ApplyColorRamp(m_AllFlavourOverlays[i], flavourInfo.OverlayColorRamp, flavourInfo.OverlayColorRampIndex, flavourInfo.OverlayColorRampAmount, sharedMaterials);
                    }
                }
            }
        }

        protected override void SetupPlacedAsset(AlriLix placedAsset, TruckItemInfo itemInfo, PlacedVisual visual, List<AlriLixAtlasData> atlasDatas, List<Material> sharedMaterials = null)
        {
            base.SetupPlacedAsset(placedAsset, itemInfo, visual, atlasDatas, sharedMaterials);
            // Searches the placed asset's hierarchy for the overlay child; if none is found, the
            // method ends after the base setup.
            Transform placedOverlayTransform = ItemBuilderHelper.FindTransformOfName(PLACED_OVERLAY_NAME, placedAsset.transform);
            if (placedOverlayTransform != null)
            {
                FlavourItemInfo flavourInfo = itemInfo as FlavourItemInfo;
                if (flavourInfo != null && flavourInfo.OverlayColorRamp != null)
                {
                    int overlayIndex = -1;
                    // An asset named exactly Asset_Default matches an entry on the flavour's
                    // default slot type. Any other name matches the first entry whose TreatType
                    // occurs in the name. Both cases also require the entry's FoodItemType to
                    // equal the visual's.
                    if (placedAsset.name.CompareTo("Asset_Default") == 0)
                    {
                        overlayIndex = flavourInfo.PlacedOverlays.FindIndex(x => x.TreatType == flavourInfo.DefaultSlotType &&
                                                                                 x.FoodItemType == visual.FoodItemType);
                    }
                    else
                    {
                        overlayIndex = flavourInfo.PlacedOverlays.FindIndex(x => placedAsset.name.Contains(x.TreatType) &&
                                                                                 x.FoodItemType == visual.FoodItemType);
                    }

                    if (overlayIndex >= 0)
                    {
                        placedOverlayTransform.gameObject.SetActive(true);
                        AlriLix overlaySprite = placedOverlayTransform.GetComponent<AlriLix>();
                        SetupSprite(overlaySprite, flavourInfo.PlacedOverlays[overlayIndex].SpriteName, atlasDatas);
                        ApplyColorRamp(overlaySprite, flavourInfo.OverlayColorRamp, flavourInfo.OverlayColorRampIndex, flavourInfo.OverlayColorRampAmount);
                        
                        return;
                    }
                }
                // Reached when the info is not flavour info, has no overlay ramp or has no
                // matching entry, so the overlay child is kept hidden in each of those cases.
                placedOverlayTransform.gameObject.SetActive(false);
            }
        }

        private void AssignSprite(AlriLix sprite, Dictionary<string, string> reference)
        {
            // An m_Id missing from the table leaves the sprite as it is.
            if (reference.ContainsKey(m_Id))
            {
                sprite.SwitchSprite(reference[m_Id]);
            }
        }
    }
}
