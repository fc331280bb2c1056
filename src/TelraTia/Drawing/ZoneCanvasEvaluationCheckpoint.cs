/*
 * Extends a canvas evaluation checkpoint with a zone green value, set once in the constructor and
 * read-only afterwards.
 */
using UnityEngine;

namespace TelraTia.Drawing
{
	public class ZoneCanvasEvaluationCheckpoint:CanvasEvaluationCheckpoint
	{
		protected float m_ZoneGreenValue = 1.0f;

		public ZoneCanvasEvaluationCheckpoint(Vector2 position, float zoneGreenValue):base(position)
		{
			m_ZoneGreenValue = zoneGreenValue;
		}

		public float ZoneGreenValue
		{
			get { return m_ZoneGreenValue; }
		}
	}
}
