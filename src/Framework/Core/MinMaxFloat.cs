using System;
using UnityEngine;

/// <summary>
/// A range of floats set in the inspector.
/// </summary>
[Serializable]
public struct MinMaxFloat
{
	#region Serialized Fields

	[SerializeField]
	private float m_Min;
	[SerializeField]
	private float m_Max;

	#endregion

	#region Public Properties

	public float Min
	{
		get { return m_Min; }
	}

	public float Max
	{
		get { return m_Max; }
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// A random value between Min and Max (both included).
	/// </summary>
	public float GetRandomValue()
	{
		return UnityEngine.Random.Range(m_Min, m_Max);
	}

	#endregion
}
