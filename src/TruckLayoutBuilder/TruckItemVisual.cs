/*
 * Settings for one layered sprite piece of an item: sprite name and index, color ramp texture,
 * index and amount, horizontal and vertical alignment, and a pixel offset. The builder's
 * SetupSprite reads the name, alignments and offset; the ramp values feed ApplyColorRamp.
 * CopyVisualInfo copies these values between instances, optionally skipping the ramp.
 */
using System;
using UnityEngine;

/*==========================================================================================
 * CLASS:       TruckItemVisual
 * DESC:        Defines information for a layered visual piece of an item;
 * ========================================================================================*/

namespace TruckLayoutBuilder
{
	[Serializable]
	public class TruckItemVisual
	{
		/// <summary>
		/// CENTERED keeps the sprite's current local x; LEFT and RIGHT move it by half the rendered
		/// width.
		/// </summary>
		public enum eHAlignment
		{
			CENTERED = 0,
			LEFT = 1,
			RIGHT = 2
		}

		/// <summary>
		/// CENTERED keeps the current local y; TOP sets minus half the rendered height and BOTTOM
		/// plus half.
		/// </summary>
		public enum eVAlignment
		{
			CENTERED = 0,
			BOTTOM = 1,
			TOP = 2
		}

        /// <summary>
        /// Private without SerializeField, so it is not saved with the asset and starts at -1 after
        /// loading.
        /// </summary>
        private int m_SpriteIndex = -1;
        [HideInInspector][SerializeField] private string m_SpriteName = string.Empty;
        [HideInInspector][SerializeField] private Texture m_RampTexture = null;
        [HideInInspector][SerializeField] private int m_RampIndex = 0;
        [HideInInspector][SerializeField] private int m_RampAmount = 1;
        [HideInInspector][SerializeField] private eHAlignment m_HAlignment = eHAlignment.CENTERED;
        [HideInInspector][SerializeField] private eVAlignment m_VAlignment = eVAlignment.CENTERED;
        [HideInInspector][SerializeField] private Vector2 m_PixelOffset = Vector2.zero;

        #region Properties   
        public int SpriteIndex { get { return m_SpriteIndex; } set { m_SpriteIndex = value; } }
		public string SpriteName { get { return m_SpriteName; } set { m_SpriteName = value; } }
		public Texture RampTexture { get { return m_RampTexture; } set { m_RampTexture = value; } }
		public int RampIndex { get { return m_RampIndex; } set { m_RampIndex = value; } }
		public int RampAmount { get { return m_RampAmount; } set { m_RampAmount = value; } }
		public eHAlignment HorizontalAlignment { get { return m_HAlignment; } set { m_HAlignment = value; } }
		public eVAlignment VerticalAlignment { get { return m_VAlignment; } set { m_VAlignment = value; } }
		public Vector2 PixelOffset { get { return m_PixelOffset; } set { m_PixelOffset = value; } }
        #endregion // Properties

		/// <summary>
		/// Copies every value, including the unsaved sprite index; with ignoreColorRamps true this
		/// instance keeps its own ramp texture, index and amount.
		/// </summary>
		public void CopyVisualInfo(TruckItemVisual original, bool ignoreColorRamps)
		{
			m_SpriteIndex = original.SpriteIndex;
			m_SpriteName = original.SpriteName;
			if (!ignoreColorRamps)
			{
				m_RampTexture = original.RampTexture;
				m_RampIndex = original.RampIndex;
				m_RampAmount = original.RampAmount;
			}
			m_HAlignment = original.HorizontalAlignment;
			m_VAlignment = original.VerticalAlignment;
			m_PixelOffset = original.PixelOffset;
		}
	}
}
