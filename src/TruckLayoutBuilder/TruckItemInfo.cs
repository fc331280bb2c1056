/*
 * Describes one buildable truck item: food item id, main color ramp settings, default treat slot
 * type and its placed visuals. Enum values are kept as TypeSafeEnum strings and converted by
 * casts. Subclasses can override FoodItemType and ApplyMainColorRampToPlacedAssets. CopyInfo pulls
 * settings from another info, optionally keeping this one's id and main ramp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================================
 * CLASS:       TruckItemInfo
 * DESC:        Defines information
 * ========================================================================================*/

namespace TruckLayoutBuilder
{
	[Serializable]
	public class TruckItemInfo
	{
        [SerializeField][TypeSafeEnum(typeof(eFoodItemId))] protected string m_FoodItemId = eFoodItemId.NONE.ToString();
        [SerializeField] protected Texture m_MainColorRamp = null;
        [SerializeField] protected int m_MainColorRampIndex = 0;
        [SerializeField] protected int m_MainColorRampAmount = 1;
        [SerializeField][TypeSafeEnum(typeof(eTreatType))] private string m_DefaultSlotType = eTreatType.REGULAR.ToString();
        [SerializeField] private List<PlacedVisual> m_PlacedVisuals = new List<PlacedVisual>();

        #region Properties
        public virtual eFoodItemType FoodItemType { get { return eFoodItemType.NONE; } }
		public eFoodItemId FoodItemId
		{
			get
			{
				eFoodItemId result = eFoodItemId.NONE;
				// A stored string that fails to cast is logged and overwritten with NONE, so each
				// later read returns NONE without another error.
				try
				{
					result = (eFoodItemId)m_FoodItemId;
				}
				catch (InvalidCastException e)
				{
					Debug.LogError("Could not cast \"" + m_FoodItemId + "\" to eFoodItemId.\nError msg: " + e.ToString());
					result = eFoodItemId.NONE;
				}
				m_FoodItemId = (string)result;
				return (eFoodItemId)m_FoodItemId;
			}
			set { m_FoodItemId = (string)value; }
		}
		public Texture MainColorRamp 
        { 
            get { return m_MainColorRamp; } 
            set { m_MainColorRamp = value; }
        }
		public int MainColorRampIndex 
        { 
            get { return m_MainColorRampIndex; } 
            set { m_MainColorRampIndex = value; } 
        }
		public int MainColorRampAmount 
        { 
            get { return m_MainColorRampAmount; } 
            set { m_MainColorRampAmount = value; } 
        }
        public virtual bool ApplyMainColorRampToPlacedAssets { get { return true; } }
        public eTreatType DefaultSlotType 
        { 
            get { return (eTreatType)m_DefaultSlotType; } 
            set { m_DefaultSlotType = (string)value; } 
        }
        public List<PlacedVisual> PlacedVisuals { get { return m_PlacedVisuals; } }
		/// <summary>
		/// True for any id whose stored string differs from NONE's.
		/// </summary>
		public bool CanBuildPrefab { get { return m_FoodItemId != (string)eFoodItemId.NONE; } }
        #endregion // Properties

        public TruckItemInfo()
		{
            m_FoodItemId = eFoodItemId.NONE.ToString();            
			m_MainColorRamp = null;
			m_MainColorRampIndex = 0;
			m_MainColorRampAmount = 1;
            m_DefaultSlotType = eTreatType.REGULAR.ToString();
			m_PlacedVisuals = new List<PlacedVisual>();
        }

        /// <summary>
        /// With ignoreUniqueProperties true, only the default slot type and placed visuals are
        /// copied.
        /// </summary>
        public virtual void CopyInfo(TruckItemInfo original, bool ignoreUniqueProperties)
        {
            if (!ignoreUniqueProperties)
            {
                m_FoodItemId = (string)original.FoodItemId;
                m_MainColorRamp = original.MainColorRamp;
                m_MainColorRampIndex = original.MainColorRampIndex;
                m_MainColorRampAmount = original.MainColorRampAmount;
            }
            m_DefaultSlotType = (string)original.DefaultSlotType;
            // The list is new, but it holds the same PlacedVisual objects, so editing one visual
            // changes it in both infos.
            m_PlacedVisuals = new List<PlacedVisual>(original.PlacedVisuals);
        }
	}
}
