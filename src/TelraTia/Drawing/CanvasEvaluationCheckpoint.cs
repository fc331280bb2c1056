using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// A point of a canvas (texture position, in pixels) that a CanvasEvaluation checks for paint.
	/// </summary>
	public class CanvasEvaluationCheckpoint
	{
		protected Vector2	m_Position;
		protected bool		m_IsHit		= false;

		public CanvasEvaluationCheckpoint(Vector2 position)
		{
			m_Position = position;
		}

		public Vector2 Position
		{
			get { return m_Position; }
		}

		/// <summary>
		/// True once the canvas has been painted over this checkpoint.
		/// </summary>
		public bool IsHit
		{
			get { return m_IsHit; }
			set { m_IsHit = value; }
		}
	}
}
