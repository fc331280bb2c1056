using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Moves a drawing on without the player: Autofill paints the autofill canvas as if drawn and lets the
	/// evaluation on this object count the painted checkpoints.
	/// </summary>
	[RequireComponent(typeof(CanvasEvaluation))]
	public class CanvasProgressionHelper : MonoBehaviour
	{
		[SerializeField]
		protected	Canvas					m_AutofillCanvas	= null;

		private		CanvasEvaluation		m_Evaluation		= null;

		protected CanvasEvaluation Evaluation
		{
			get
			{
				if (m_Evaluation == null)
				{
					m_Evaluation = GetComponent<CanvasEvaluation>();
				}

				return m_Evaluation;
			}
		}

		/// <summary>
		/// Completes the drawing on the autofill canvas.
		/// </summary>
		public void Autofill()
		{
			if (m_AutofillCanvas != null)
			{
				SimulateDrawing();
			}
		}

		/// <summary>
		/// Draws what the player would have drawn: the whole canvas.
		/// </summary>
		protected virtual void SimulateDrawing()
		{
			FillCanvas();
		}

		/// <summary>
		/// Paints every paintable pixel of the autofill canvas and evaluates the result.
		/// </summary>
		protected void FillCanvas()
		{
			m_AutofillCanvas.Fill();

			if (Evaluation != null)
			{
				Evaluation.EvaluateCheckpoints();
			}
		}
	}
}
