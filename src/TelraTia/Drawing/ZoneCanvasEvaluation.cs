using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Evaluation of a ZoneCanvas: each checkpoint remembers the zone (green value) it lies in.
	/// </summary>
	public class ZoneCanvasEvaluation : CanvasEvaluation
	{
		/// <summary>
		/// The green value of every zone that holds checkpoints, lowest first.
		/// </summary>
		public IList<float> AllZoneGreenValues
		{
			get
			{
				List<float> values = new List<float>();
				for (int i = 0; i < m_Checkpoints.Count; i++)
				{
					ZoneCanvasEvaluationCheckpoint checkpoint = m_Checkpoints[i] as ZoneCanvasEvaluationCheckpoint;
					if (checkpoint != null && checkpoint.ZoneGreenValue >= 0.0f && !values.Contains(checkpoint.ZoneGreenValue))
					{
						values.Add(checkpoint.ZoneGreenValue);
					}
				}

				values.Sort();
				return values;
			}
		}

		protected override CanvasEvaluationCheckpoint CreateCheckpoint(Vector2 position)
		{
			ZoneCanvas zoneCanvas = m_Canvas as ZoneCanvas;
			if (zoneCanvas == null || zoneCanvas.ZoneTexture == null)
			{
				return base.CreateCheckpoint(position);
			}

			return new ZoneCanvasEvaluationCheckpoint(position, zoneCanvas.GetZoneGreenValue(position));
		}
	}
}
