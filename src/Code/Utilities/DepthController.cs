/*
 * Sets the z depth of every child DepthItem from its height, in both play and edit mode. In play,
 * Awake gives each item its layer's offset and the shared height ratio. In edit mode, Update calls
 * InitializeDepths each frame, but the initialized flag lets it run only once. Each Update then
 * asks every item to update its depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DepthController : MonoBehaviour
{
	[SerializeField] protected int[] m_LayerDepthOffsets;
	[SerializeField] protected float m_HeightToDepthRatio = 0.01f;

	private int m_NumDepthItems;
	private int m_CurrentIndex;
	private bool m_IsInitialized;
	private DepthItem[] m_DepthItems;

	/// INTERFACE

	//-------------------------------------------------------------------------
	private void Awake()
	{
		// Gathers inactive children too, and does so before the edit-mode return, so Update has
		// the list in both modes.
		m_DepthItems = gameObject.GetComponentsInChildren<DepthItem>(true);

		if(!Application.isPlaying)
		{
			return;
		}

		if(m_LayerDepthOffsets == null)
		{
			Debug.LogError("No layer depths defined. Depth controller not initialized.");
			return;
		}

		InitializeDepths();
	}

	//-------------------------------------------------------------------------
	private void Update()
	{
		if(!Application.isPlaying)
		{
			// Initialize the depths in edit mode
			InitializeDepths();
		}

		if(m_DepthItems != null)
		{
			m_NumDepthItems = m_DepthItems.Length;
			// The loop counter and count are fields that are reset on every frame.
			for(m_CurrentIndex = 0; m_CurrentIndex < m_NumDepthItems; m_CurrentIndex++)
			{
				m_DepthItems[m_CurrentIndex].UpdateDepth();
			}
		}
	}

	/// DEPTH METHODS

	//-------------------------------------------------------------------------
	public void InitializeDepths()
	{
		if(!m_IsInitialized)
		{
			m_DepthItems = gameObject.GetComponentsInChildren<DepthItem>(true);

			if(m_DepthItems != null && m_LayerDepthOffsets != null)
			{
				for(int i = 0; i < m_DepthItems.Length; i++)
				{
					int depthLayerIndex = m_DepthItems[i].DepthLayerIndex;
					// An index past the end of the offsets falls back to layer 0. Example: with 3
					// offsets, index 5 uses m_LayerDepthOffsets[0].
					if(depthLayerIndex > m_LayerDepthOffsets.Length - 1)
					{
						Debug.LogWarning("No layer offset defined for layer " + depthLayerIndex + ". Using depth offset for layer 0");
						depthLayerIndex = 0;
					}
					m_DepthItems[i].Initialize(m_LayerDepthOffsets[depthLayerIndex], m_HeightToDepthRatio);
				}
			}

			// Set even when either array was null, so later calls will not retry.
			m_IsInitialized = true;
		}
	}
}
