using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Canvas split into zones by a zone texture whose green channel names each zone:
	/// the brush paints only the zone of CurrentZoneGreenValue.
	/// A negative CurrentZoneGreenValue (or no zone texture) lets the brush paint everywhere.
	/// </summary>
	public class ZoneCanvas : Canvas
	{
		#region Fields

		[Header("Zones")]
		[SerializeField]
		protected	Texture2D		m_ZoneTexture				= null;
		[Tooltip("Largest green difference still counted as the same zone.")]
		[SerializeField]
		protected	float			m_ZoneTolerance				= 0.02f;

		protected	float			m_CurrentZoneGreenValue		= -1.0f;

		#endregion

		#region Properties

		public float CurrentZoneGreenValue
		{
			get { return m_CurrentZoneGreenValue; }
			set { m_CurrentZoneGreenValue = value; }
		}

		public Texture2D ZoneTexture
		{
			get { return m_ZoneTexture; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Green value of the zone under a texture position (-1 without a zone texture).
		/// </summary>
		public float GetZoneGreenValue(Vector2 texturePosition)
		{
			if (m_ZoneTexture == null || Width <= 0 || Height <= 0)
			{
				return -1.0f;
			}

			return m_ZoneTexture.GetPixelBilinear(texturePosition.x / Width, texturePosition.y / Height).g;
		}

		#endregion

		#region Protected Methods

		protected override float GetPaintMask(int x, int y)
		{
			if (m_ZoneTexture == null || m_CurrentZoneGreenValue < 0.0f)
			{
				return 1.0f;
			}

			float green = GetZoneGreenValue(new Vector2(x + 0.5f, y + 0.5f));
			return Mathf.Abs(green - m_CurrentZoneGreenValue) <= m_ZoneTolerance ? 1.0f : 0.0f;
		}

		#endregion
	}
}
