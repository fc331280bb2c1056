/*
 * Builds a truck item under its own transform from a TruckItemInfo. Setup renames the hierarchy
 * and collects the treat types that appear in the info's placed visuals and pass the optional
 * filter. It then reuses or clones a default placed-visual sprite for each accepted visual. Next
 * it prunes anchor trees of rejected treat types while gathering food-item slots, and lets
 * subclasses set sprites and color ramps. The results go to the FoodItem in its children, and any
 * 2D collider is resized to the renderers. m_ChildSlots and m_PlacedAssets are only appended to,
 * so a second Setup would add to the first call's entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================================
 * CLASS:       TruckItemBuilder
 * DESC:        Builds Items from Truck reference data;
 * ========================================================================================*/

namespace TruckLayoutBuilder
{
    public abstract class TruckItemBuilder : MonoBehaviour
    {
		/// <summary>
		/// Token replaced by the id in every object name under this transform.
		/// </summary>
		public const string BASE_IDENTIFIER = "Base";
        /// <summary>
        /// With a treat type T and food type F, anchors are looked up as T_Anchors and, inside it,
        /// T_F_Anchor.
        /// </summary>
        const string ROOT_ANCHOR_FORMAT = "{0}_Anchors";
        const string TYPE_ANCHOR_FORMAT = "{0}_{1}_Anchor";
        const string PLACED_VISUAL_ANCHOR_NAME = "PlacedVisuals";
        protected List<FoodItem.sTreatSpecificSlot> m_ChildSlots = new List<FoodItem.sTreatSpecificSlot>();
		protected List<GameObject> m_PlacedAssets = new List<GameObject>();
		protected string m_Id = string.Empty;
        private FoodItem m_FoodItem = null;

        #region Properties
        /// <summary>
        /// Cached on first read from GetComponentInChildren, which also checks this object; a null
        /// or destroyed cache triggers a new search.
        /// </summary>
        protected FoodItem FoodItem
		{
			get
			{
				if (m_FoodItem == null)
				{
					m_FoodItem = GetComponentInChildren<FoodItem>();
				}
				return m_FoodItem;
			}
		}
        /// <summary>
        /// Minimum size handed to the collider resize; subclasses may override it.
        /// </summary>
        protected virtual Vector3 ColliderMinSize { get { return Vector3.one; } }
        #endregion // Properties

        #region FoodItem Building
        public void Setup(string id, TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas, List<Material> sharedMaterials = null, List<eTreatType> treatTypes = null)
		{
			m_Id = id;
            RecursiveNameChange(transform);

			List<eTreatType> acceptedTypes = new List<eTreatType>();
			// Each treat type is added once; a null filter accepts every type found in the placed
			// visuals.
			for (int i = 0; i < itemInfo.PlacedVisuals.Count; ++i)
			{
				if (!acceptedTypes.Contains(itemInfo.PlacedVisuals[i].TreatType) && (treatTypes == null || treatTypes.Contains(itemInfo.PlacedVisuals[i].TreatType)))
				{
					acceptedTypes.Add(itemInfo.PlacedVisuals[i].TreatType);
				}
			}

			// Placed visuals are built before slots, and both lists are complete before FoodItem
			// receives them.
			CreatePlacedVisuals(itemInfo, atlasDatas, acceptedTypes, sharedMaterials);
			PopulateChildSlots(acceptedTypes);

			SetupSprites(itemInfo, atlasDatas);
			ApplyColorRamps(itemInfo, sharedMaterials);

			FoodItem.EditorSetupOfFoodItem(itemInfo.FoodItemId, itemInfo.MainColorRamp, itemInfo.MainColorRampIndex, itemInfo.MainColorRampAmount,
									   itemInfo.DefaultSlotType, m_ChildSlots, m_PlacedAssets);

			Collider2D collider = GetComponent<Collider2D>();
			if (collider != null)
			{
				// Receives every renderer in the children, including the placed visuals created
				// above.
				TouchableItem.ResizeCollider(collider, GetComponentsInChildren<Renderer>(), ColliderMinSize);
			}
        }

		protected void RecursiveNameChange(Transform self)
		{
			// Replace is case-sensitive and replaces every occurrence, e.g. Base_Top becomes 7_Top
			// for id 7.
			self.name = self.name.Replace(BASE_IDENTIFIER, m_Id);

			// Enumerating a Transform yields its direct children; the recursion covers the whole
			// subtree.
			foreach (Transform child in self.transform)
			{
				RecursiveNameChange(child);
			}
		}

		protected bool SetupSprite(AlriLix sprite, string spriteName, List<AlriLixAtlasData> atlasDatas)
		{
			if (sprite != null)
			{
				if (!string.IsNullOrEmpty(spriteName) && spriteName.CompareTo("<none>") != 0)
				{
					AlriLixAtlasData atlasData = null;
					for (int j = 0; j < atlasDatas.Count; ++j)
					{
						if (atlasDatas[j].Sprites.Contains(spriteName))
						{
							atlasData = atlasDatas[j];
							break;
						}
					}

					if (atlasData != null)
					{
						sprite.SwitchCollectionAndSprite(atlasData, spriteName);
						return true;
					}
					else
					{
						Debug.LogError("No provided atlas contains a(n) " + spriteName);
					}
				}
				sprite.GetComponent<Renderer>().enabled = false;
			}
			return false;
		}

		/// <summary>
		/// After a successful setup, aligns the sprite from its renderer's world-space bounds and
		/// then adds the pixel offset. LEFT with width 2 and offset x 0.5 gives x = -1 + 0.5 =
		/// -0.5. CENTERED keeps the current local coordinate before the offset is added.
		/// </summary>
		protected bool SetupSprite(AlriLix sprite, TruckItemVisual itemVisual, List<AlriLixAtlasData> atlasDatas)
		{
			if (SetupSprite(sprite, itemVisual.SpriteName, atlasDatas))
			{
				Renderer r = sprite.GetComponent<Renderer>();
				Vector3 position = sprite.transform.localPosition;

				switch (itemVisual.HorizontalAlignment)
				{
					case TruckItemVisual.eHAlignment.LEFT:
						position.x = (-r.bounds.size.x * 0.5f);
						break;

					case TruckItemVisual.eHAlignment.RIGHT:
						position.x = (r.bounds.size.x * 0.5f);
						break;
				}
				position.x += itemVisual.PixelOffset.x;

				switch (itemVisual.VerticalAlignment)
				{
					case TruckItemVisual.eVAlignment.TOP:
						position.y = (-r.bounds.size.y * 0.5f);
						break;

					case TruckItemVisual.eVAlignment.BOTTOM:
						position.y = (r.bounds.size.y * 0.5f);
						break;
				}
				position.y += itemVisual.PixelOffset.y;

				sprite.transform.localPosition = position;

				return true;
			}
			return false;
		}

		/// <summary>
		/// A null visual leaves the sprite untouched.
		/// </summary>
		protected void ApplyColorRamp(AlriLix sprite, TruckItemVisual itemVisual, List<Material> sharedMaterials = null)
		{
			if (itemVisual != null)
			{
				ApplyColorRamp(sprite, itemVisual.RampTexture, itemVisual.RampIndex, itemVisual.RampAmount, sharedMaterials);
			}
		}

		protected void ApplyColorRamp(AlriLix sprite, Texture rampTexture, int rampIndex, int rampAmount, List<Material> sharedMaterials = null)
		{
			if (sprite != null)
			{
				ItemBuilderHelper.ApplySimpleColorRamp(sprite.GetComponent<Renderer>(), rampTexture, rampIndex, rampAmount, sharedMaterials);
			}
		}

		/// <summary>
		/// Subclass hooks; Setup calls them after placed visuals and child slots exist.
		/// </summary>
		protected abstract void SetupSprites(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas);
		protected abstract void ApplyColorRamps(TruckItemInfo itemInfo, List<Material> sharedMaterials = null);

		protected virtual void SetupPlacedAsset(AlriLix placedAsset, TruckItemInfo itemInfo, PlacedVisual visual, List<AlriLixAtlasData> atlasDatas, List<Material> sharedMaterials = null)
		{
			SetupSprite(placedAsset, visual.Asset, atlasDatas);
			// The base info returns true here; subclasses of TruckItemInfo can turn the main ramp
			// off for placed assets.
			if (itemInfo.ApplyMainColorRampToPlacedAssets)
			{
				ApplyColorRamp(placedAsset, itemInfo.MainColorRamp, itemInfo.MainColorRampIndex, itemInfo.MainColorRampAmount, sharedMaterials);
			}
		}
		#endregion // FoodItem Building

		#region Utility
		private void PopulateChildSlots(List<eTreatType> acceptedTypes)
		{
			Transform treatTypeTransform = null;
			Transform foodTypeTransform = null;
			FoodItem.sTreatSpecificSlot slot;
			// Walks every treat type value; roots of rejected types are destroyed at once so
			// FoodItem never sees them.
			foreach (eTreatType treatType in eTreatType.REGULAR.Values)
			{
				treatTypeTransform = ItemBuilderHelper.FindTransformOfName(string.Format(ROOT_ANCHOR_FORMAT, treatType), transform);
				if (treatTypeTransform != null)
				{
					if (!acceptedTypes.Contains(treatType))
					{
						DestroyImmediate(treatTypeTransform.gameObject);
						continue;
					}

					slot = new FoodItem.sTreatSpecificSlot(treatType);
					foreach (eFoodItemType foodType in eFoodItemType.NONE.Values)
					{
						foodTypeTransform = ItemBuilderHelper.FindTransformOfName(string.Format(TYPE_ANCHOR_FORMAT, treatType, foodType), treatTypeTransform);
						if (foodTypeTransform != null)
						{
							slot.m_FoodItemSlots.Add(new FoodItemSlot(foodTypeTransform, foodType));
						}
					}
					// A treat type is kept only if at least one food-type anchor was found under
					// its root.
					if (slot.m_FoodItemSlots.Count > 0)
					{
						m_ChildSlots.Add(slot);
					}
				}
			}
		}

		private void CreatePlacedVisuals(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas, List<eTreatType> acceptedTypes, List<Material> sharedMaterials = null)
		{
			List<PlacedVisual> visuals = itemInfo.PlacedVisuals;

			// Without a PlacedVisuals anchor holding an Asset_Default child, no placed visuals are
			// built.
			Transform placedVisualAttachAnchor = ItemBuilderHelper.FindTransformOfName(PLACED_VISUAL_ANCHOR_NAME, transform);
			if (placedVisualAttachAnchor != null)
			{
				Transform defaultAssetTransform = ItemBuilderHelper.FindTransformOfName("Asset_Default", placedVisualAttachAnchor);
				bool hasDefaultChild = false;
				if (defaultAssetTransform != null)
				{
					AlriLix defaultAsset = defaultAssetTransform.GetComponent<AlriLix>();
					AlriLix newPlacedVisual = null;
					for (int i = 0; i < visuals.Count; ++i)
					{
						if (acceptedTypes.Contains(visuals[i].TreatType))
						{
							// The visual for the default slot type with no food type reuses the
							// default object; every other accepted visual gets a clone of it.
							if (visuals[i].TreatType == itemInfo.DefaultSlotType 
								&& visuals[i].FoodItemType == eFoodItemType.NONE)
							{
								m_PlacedAssets.Add(defaultAssetTransform.gameObject);
								SetupPlacedAsset(defaultAsset, itemInfo, visuals[i], atlasDatas, sharedMaterials);
								hasDefaultChild = true;
							}
							else
							{
								newPlacedVisual = CreatePlacedVisual(defaultAsset, visuals[i]);
								SetupPlacedAsset(newPlacedVisual, itemInfo, visuals[i], atlasDatas, sharedMaterials);
							}
						}
					}
					// Runs after the loop, so every clone has already been copied from the default
					// object before it is destroyed.
					if (!hasDefaultChild)
					{
						DestroyImmediate(defaultAssetTransform.gameObject);
					}
				}
			}
		}

		private AlriLix CreatePlacedVisual(AlriLix original, PlacedVisual visualInfo)
		{
			AlriLix newVisual = Instantiate(original);
			// Parented beside the original with worldPositionStays false, so local values are
			// kept, then named Asset_T or Asset_T_F.
			newVisual.transform.SetParent(original.transform.parent, false);
			if (visualInfo.FoodItemType == eFoodItemType.NONE)
			{
				newVisual.name = string.Format("Asset_{0}", visualInfo.TreatType);
			}
			else
			{
				newVisual.name = string.Format("Asset_{0}_{1}", visualInfo.TreatType, visualInfo.FoodItemType);
			}
			newVisual.transform.localPosition = Vector3.zero;
			m_PlacedAssets.Add(newVisual.gameObject);

			return newVisual;
		}
		#endregion // Utility
	}
}
