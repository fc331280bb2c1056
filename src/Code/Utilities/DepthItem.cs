/*
 * Stores one object's layer index and computes z = y × ratio + layer offset, using the values
 * given by Initialize. UpdateDepth applies this on every call in edit mode. In play it applies it
 * only when m_ChangeDepthOnUpdate is set.
 */
using UnityEngine;

public class DepthItem : MonoBehaviour
{
	[SerializeField] protected int m_DepthLayerIndex;
	[SerializeField] protected bool m_ChangeDepthOnUpdate;

	/// <summary>
	/// Field to store the layer offset passed by the depth controller
	/// </summary>
	protected float m_LayerOffset;
	protected float m_HeightToDepthRatio;

	/// INTERFACE

	//-------------------------------------------------------------------------
	public int DepthLayerIndex
	{
		get
		{
			return m_DepthLayerIndex;
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Initialize the depth item values
	/// </summary>
	public void Initialize(float layerOffset, float heightToDepthRatio)
	{
		m_LayerOffset = layerOffset;
		m_HeightToDepthRatio = heightToDepthRatio;
	}

	//-------------------------------------------------------------------------
	public virtual void UpdateDepth()
	{
		// In play without the flag, UpdateDepth never moves the object.
		if(m_ChangeDepthOnUpdate || !Application.isPlaying)
		{
			SetDepth();
		}
	}

	/// DEPTH METHODS

	//-------------------------------------------------------------------------
	protected void SetDepth()
	{
		Vector3 tempPosition = transform.position;
		// Example: y 200, ratio 0.01, offset 5 gives z 7, so higher objects get a larger z.
		tempPosition.z = tempPosition.y * m_HeightToDepthRatio + m_LayerOffset;
		transform.position = tempPosition;
	}
}
