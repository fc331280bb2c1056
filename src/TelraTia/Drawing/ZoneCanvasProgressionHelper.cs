/*
 * Simulates drawing on a zone canvas by filling it once per zone green value from the evaluation,
 * setting the canvas's current value before each fill. Without a ZoneCanvas, or when there are no
 * values, it falls back to the base simulation.
 */
using UnityEngine;
using System.Collections;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Unity adds a ZoneCanvasEvaluation alongside this helper whenever the helper is added.
	/// </summary>
	[RequireComponent(typeof(ZoneCanvasEvaluation))]
	public class ZoneCanvasProgressionHelper:CanvasProgressionHelper
	{
		protected ZoneCanvasEvaluation ZoneEvaluation
		{
			get { return Evaluation as ZoneCanvasEvaluation; }
		}

		protected override void SimulateDrawing()
		{
			if (m_AutofillCanvas is ZoneCanvas)
			{
				ZoneCanvas zoneCanvas = m_AutofillCanvas as ZoneCanvas;

				System.Collections.Generic.IList<float> zonesGreenValue = ZoneEvaluation.AllZoneGreenValues;

				if (zonesGreenValue.Count > 0)
				{
					// Example: values [0.2, 0.6] give two fills, and the canvas keeps 0.6 as its
					// current value afterwards.
					for (int i = 0; i < zonesGreenValue.Count; i++)
					{
						zoneCanvas.CurrentZoneGreenValue = zonesGreenValue[i];
						FillCanvas();
					}
				}
				else
				{
					// Fallback to old simulate drawing.
					base.SimulateDrawing();
				}
			}
			else
			{
				base.SimulateDrawing();
			}
		}
	}
}
