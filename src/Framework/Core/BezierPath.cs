using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Path made of cubic Bézier curves joined end to end. <see cref="Points"/> holds the control points in this
/// object's local space: points 0-3 make the first curve, 3-6 the second, and so on (a trailing 2 or 3 points
/// make a line or a quadratic curve). PreCalculatePoints samples the path so that points can be taken
/// along it by length ratio.
/// </summary>
public class BezierPath : MonoBehaviour
{
	#region Constants

	private const int SAMPLES_PER_CURVE = 24;

	#endregion

	#region Serialized Fields

	[SerializeField]
	protected List<Vector3> m_Points = new List<Vector3>()
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(1f, 0f, 0f),
		new Vector3(2f, 0f, 0f),
		new Vector3(3f, 0f, 0f),
	};

	#endregion

	#region Private Fields

	private List<Vector3> m_LocalSamples = new List<Vector3>();
	private List<float> m_SampleDistances = new List<float>();
	private float m_Length;

	#endregion

	#region Public Properties

	/// <summary>
	/// Control points, in local space.
	/// </summary>
	public List<Vector3> Points
	{
		get { return m_Points; }
	}

	/// <summary>
	/// The sampled path in world space (from the last PreCalculatePoints).
	/// </summary>
	public List<Vector3> PathWorldPoints
	{
		get
		{
			List<Vector3> worldPoints = new List<Vector3>(m_LocalSamples.Count);
			for (int i = 0; i < m_LocalSamples.Count; ++i)
			{
				worldPoints.Add(transform.TransformPoint(m_LocalSamples[i]));
			}
			return worldPoints;
		}
	}

	/// <summary>
	/// Length of the path in world units.
	/// </summary>
	public float Length
	{
		get { return m_Length; }
	}

	#endregion

	#region MonoBehaviour Methods

	protected virtual void Awake()
	{
		PreCalculatePoints();
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Samples the path from the current control points; run it after changing the points or moving the object,
	/// before taking points on the path.
	/// </summary>
	public void PreCalculatePoints()
	{
		m_LocalSamples.Clear();
		m_SampleDistances.Clear();

		if (m_Points == null || m_Points.Count == 0)
		{
			m_Length = 0f;
			return;
		}

		m_LocalSamples.Add(m_Points[0]);
		int start = 0;
		while (start < m_Points.Count - 1)
		{
			int count = Mathf.Min(4, m_Points.Count - start);
			for (int s = 1; s <= SAMPLES_PER_CURVE; ++s)
			{
				float t = (float)s / SAMPLES_PER_CURVE;
				m_LocalSamples.Add(Evaluate(start, count, t));
			}
			start += count - 1;
		}

		UpdateSampleDistances();
	}

	/// <summary>
	/// Recomputes the length of the path after its control points changed.
	/// </summary>
	public void UpdateLength()
	{
		PreCalculatePoints();
	}

	/// <summary>
	/// Removes the last curve of the path (never going below one cubic curve).
	/// </summary>
	public void Reduce()
	{
		int removable = Mathf.Min(3, m_Points.Count - 4);
		if (removable > 0)
		{
			m_Points.RemoveRange(m_Points.Count - removable, removable);
			PreCalculatePoints();
		}
	}

	/// <summary>
	/// The point at <paramref name="ratio"/> (0..1) of the path's length.
	/// </summary>
	public Vector3 GetPointOnPath(float ratio, Space space = Space.World)
	{
		if (m_LocalSamples.Count == 0)
		{
			PreCalculatePoints();
		}

		Vector3 localPoint = GetLocalPointOnPath(Mathf.Clamp01(ratio));
		return space == Space.World ? transform.TransformPoint(localPoint) : localPoint;
	}

	#endregion

	#region Private Methods

	private Vector3 Evaluate(int start, int count, float t)
	{
		float u = 1f - t;
		switch (count)
		{
			case 2:
				return Vector3.LerpUnclamped(m_Points[start], m_Points[start + 1], t);
			case 3:
				return u * u * m_Points[start] + 2f * u * t * m_Points[start + 1] + t * t * m_Points[start + 2];
			default:
				return u * u * u * m_Points[start]
					+ 3f * u * u * t * m_Points[start + 1]
					+ 3f * u * t * t * m_Points[start + 2]
					+ t * t * t * m_Points[start + 3];
		}
	}

	private void UpdateSampleDistances()
	{
		m_Length = 0f;
		m_SampleDistances.Add(0f);
		Vector3 previous = transform.TransformPoint(m_LocalSamples[0]);
		for (int i = 1; i < m_LocalSamples.Count; ++i)
		{
			Vector3 current = transform.TransformPoint(m_LocalSamples[i]);
			m_Length += Vector3.Distance(previous, current);
			m_SampleDistances.Add(m_Length);
			previous = current;
		}
	}

	private Vector3 GetLocalPointOnPath(float ratio)
	{
		if (m_LocalSamples.Count == 0)
		{
			return Vector3.zero;
		}
		if (m_LocalSamples.Count == 1 || m_Length <= 0f)
		{
			return m_LocalSamples[Mathf.RoundToInt(ratio * (m_LocalSamples.Count - 1))];
		}

		float distance = ratio * m_Length;
		for (int i = 1; i < m_SampleDistances.Count; ++i)
		{
			if (m_SampleDistances[i] >= distance)
			{
				float segment = m_SampleDistances[i] - m_SampleDistances[i - 1];
				float t = segment > 0f ? (distance - m_SampleDistances[i - 1]) / segment : 0f;
				return Vector3.Lerp(m_LocalSamples[i - 1], m_LocalSamples[i], t);
			}
		}
		return m_LocalSamples[m_LocalSamples.Count - 1];
	}

	#endregion
}
