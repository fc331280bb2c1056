using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Drawing
{
	/// <summary>
	/// Evaluates how much of a Canvas has been painted: a grid of checkpoints over the canvas texture is
	/// tested against the canvas coverage mask; once the hit fraction reaches the completion percentage the
	/// evaluation is completed and its observers are notified (once, until Reset).
	/// </summary>
	public class CanvasEvaluation : Subject
	{
		#region Fields

		[SerializeField]
		protected	Canvas								m_Canvas					= null;
		[Tooltip("Distance in texture pixels between two generated checkpoints.")]
		[SerializeField]
		protected	float								m_DynamicCheckpointSpacing	= 16.0f;
		[Tooltip("Fraction of the checkpoints to hit for the evaluation to be completed.")]
		[Range(0.0f, 1.0f)]
		[SerializeField]
		protected	float								m_CompletionPercentage		= 0.9f;
		[Tooltip("Coverage of the canvas at a checkpoint for it to count as hit.")]
		[Range(0.0f, 1.0f)]
		[SerializeField]
		protected	float								m_CoverageThreshold			= 0.5f;

		protected	List<CanvasEvaluationCheckpoint>	m_Checkpoints				= new List<CanvasEvaluationCheckpoint>();
		protected	int									m_HitCount					= 0;
		protected	bool								m_IsCompleted				= false;

		#endregion

		#region Properties

		public bool IsCompleted
		{
			get { return m_IsCompleted; }
		}

		/// <summary>
		/// Fraction of the checkpoints hit, from 0 to 1.
		/// </summary>
		public float Progress
		{
			get { return m_Checkpoints.Count > 0 ? (float)m_HitCount / m_Checkpoints.Count : 0.0f; }
		}

		public Canvas Canvas
		{
			get { return m_Canvas; }
		}

		public IList<CanvasEvaluationCheckpoint> Checkpoints
		{
			get { return m_Checkpoints; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Forgets every hit: the evaluation starts over.
		/// </summary>
		public virtual void Reset()
		{
			for (int i = 0; i < m_Checkpoints.Count; i++)
			{
				m_Checkpoints[i].IsHit = false;
			}

			m_HitCount		= 0;
			m_IsCompleted	= false;
		}

		/// <summary>
		/// Evaluates the canvas on the given object: lays a grid of checkpoints over the part of its texture
		/// that its BoxCollider2D covers (the whole texture without one).
		/// </summary>
		public void GenerateDynamicCheckpoints(GameObject canvasObject)
		{
			if (canvasObject != null)
			{
				Canvas canvas = canvasObject.GetComponent<Canvas>();
				if (canvas != null)
				{
					m_Canvas = canvas;
				}
			}

			m_Checkpoints.Clear();
			m_HitCount		= 0;
			m_IsCompleted	= false;

			if (m_Canvas == null)
			{
				return;
			}

			float minX = 0.0f;
			float minY = 0.0f;
			float maxX = m_Canvas.Width;
			float maxY = m_Canvas.Height;

			BoxCollider2D area = canvasObject != null ? canvasObject.GetComponent<BoxCollider2D>() : null;
			if (area != null)
			{
				bool isInside;
				Vector3 min = m_Canvas.WorldPositionToTexturePosition(area.bounds.min, null, out isInside);
				Vector3 max = m_Canvas.WorldPositionToTexturePosition(area.bounds.max, null, out isInside);
				if (max.x > min.x && max.y > min.y)
				{
					minX = Mathf.Clamp(min.x, 0.0f, m_Canvas.Width);
					minY = Mathf.Clamp(min.y, 0.0f, m_Canvas.Height);
					maxX = Mathf.Clamp(max.x, 0.0f, m_Canvas.Width);
					maxY = Mathf.Clamp(max.y, 0.0f, m_Canvas.Height);
				}
			}

			float spacing = Mathf.Max(1.0f, m_DynamicCheckpointSpacing);
			for (float y = minY + spacing * 0.5f; y < maxY; y += spacing)
			{
				for (float x = minX + spacing * 0.5f; x < maxX; x += spacing)
				{
					CanvasEvaluationCheckpoint checkpoint = CreateCheckpoint(new Vector2(x, y));
					if (checkpoint != null)
					{
						m_Checkpoints.Add(checkpoint);
					}
				}
			}
		}

		/// <summary>
		/// Tests the checkpoints along a stroke painted between two world positions.
		/// Returns true when the stroke hit at least one checkpoint that was not hit before.
		/// </summary>
		public bool TestHits(Vector3 worldBeginPosition, Vector3 worldEndPosition)
		{
			if (m_Canvas == null || m_Checkpoints.Count == 0)
			{
				return false;
			}

			bool isInside;
			Vector2 begin	= m_Canvas.WorldPositionToTexturePosition(worldBeginPosition, null, out isInside);
			Vector2 end		= m_Canvas.WorldPositionToTexturePosition(worldEndPosition, null, out isInside);
			float	reach	= m_Canvas.BrushSize * 0.5f + 1.0f;

			bool hasNewHits = false;
			for (int i = 0; i < m_Checkpoints.Count; i++)
			{
				CanvasEvaluationCheckpoint checkpoint = m_Checkpoints[i];
				if (!checkpoint.IsHit && DistanceToSegment(checkpoint.Position, begin, end) <= reach && TestCheckpoint(checkpoint))
				{
					hasNewHits = true;
				}
			}

			UpdateCompletion();

			return hasNewHits;
		}

		/// <summary>
		/// Tests every checkpoint against the canvas (after the canvas was painted other than by strokes).
		/// </summary>
		public void EvaluateCheckpoints()
		{
			if (m_Canvas == null)
			{
				return;
			}

			for (int i = 0; i < m_Checkpoints.Count; i++)
			{
				if (!m_Checkpoints[i].IsHit)
				{
					TestCheckpoint(m_Checkpoints[i]);
				}
			}

			UpdateCompletion();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Makes the checkpoint for a texture position (null to leave the position out).
		/// </summary>
		protected virtual CanvasEvaluationCheckpoint CreateCheckpoint(Vector2 position)
		{
			return new CanvasEvaluationCheckpoint(position);
		}

		protected bool TestCheckpoint(CanvasEvaluationCheckpoint checkpoint)
		{
			if (m_Canvas.GetCoverage(checkpoint.Position) >= m_CoverageThreshold)
			{
				checkpoint.IsHit = true;
				m_HitCount++;
				return true;
			}

			return false;
		}

		protected void UpdateCompletion()
		{
			if (!m_IsCompleted && m_Checkpoints.Count > 0 && Progress >= m_CompletionPercentage)
			{
				m_IsCompleted = true;
				NotifyObservers(this);
			}
		}

		protected static float DistanceToSegment(Vector2 point, Vector2 begin, Vector2 end)
		{
			Vector2 segment = end - begin;
			float	length	= segment.sqrMagnitude;
			if (length <= Mathf.Epsilon)
			{
				return Vector2.Distance(point, begin);
			}

			float t = Mathf.Clamp01(Vector2.Dot(point - begin, segment) / length);
			return Vector2.Distance(point, begin + segment * t);
		}

		#endregion
	}
}
