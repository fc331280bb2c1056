/*
 * Pairs a visual asset with the treat type and food item type it serves. Both types are stored as
 * TypeSafeEnum strings and converted by casts in the properties. The constructor resets them to
 * REGULAR and NONE and gives the pairing a fresh TruckItemVisual.
 */
using System;
using UnityEngine;

namespace TruckLayoutBuilder
{
	[Serializable]
	public class PlacedVisual
	{
		[SerializeField] private TruckItemVisual m_Asset = null;
        [SerializeField][TypeSafeEnum(typeof(eTreatType))] private string m_TreatType = eTreatType.REGULAR.ToString();
        [SerializeField][TypeSafeEnum(typeof(eFoodItemType))] private string m_FoodItemType = eFoodItemType.NONE.ToString();

        #region Properties
        public eTreatType TreatType { get { return (eTreatType)m_TreatType; } set { m_TreatType = (string)value; } }
        public eFoodItemType FoodItemType { get { return (eFoodItemType)m_FoodItemType; } set { m_FoodItemType = (string)value; } }
		public TruckItemVisual Asset { get { return m_Asset; } }
        #endregion // Properties

        public PlacedVisual()
        {
            m_TreatType = eTreatType.REGULAR.ToString();
            m_FoodItemType = eFoodItemType.NONE.ToString();
            m_Asset = new TruckItemVisual();
        }
	}
}
