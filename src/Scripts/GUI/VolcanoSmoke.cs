/*
 * Feeds world-space data to a smoke shader. On Awake it writes the y of the top and bottom clip
 * anchors into the material's position properties. On each unpaused frame it writes the elapsed
 * time into the shader's time property to drive the wave. Each property is written only if the
 * material has it. On destroy, the renderer's material instance is destroyed.
 */
using System;
using UnityEngine;

public class VolcanoSmoke : MonoBehaviour
{
	private const string POSITION_TOP_PROPERTY_NAME = "_PositionTop";
	private const string POSITION_BOTTOM_PROPERTY_NAME = "_PositionBottom";
	private const string WAVE_SPEED_PROPERTY_NAME = "_Speed";
	private const string TIME_PROPERTY_NAME = "_TimeX";
	
	[SerializeField]
	private Renderer m_Renderer;
	
	private bool m_IsInitialized;
	
	[SerializeField]
	private Transform m_TopAnchor;
	[SerializeField]
	private Transform m_BottomAnchor;
	
	[SerializeField]
	private Transform m_TopClipAnchor;
	[SerializeField]
	private Transform m_BottomClipAnchor;
	
	private float m_TimeOffset = 0f;
	
	public void Awake()
	{
		if (!m_IsInitialized)
		{
			// Reading .material gives this renderer its own material instance, so these values
			// don't reach other renderers that share the asset. That instance is what OnDestroy
			// destroys.
			if (m_Renderer.material != null)
			{
				if (m_Renderer.material.HasProperty(POSITION_TOP_PROPERTY_NAME))
				{
					// The anchor heights are read only once, so moving the anchors later doesn't
					// change the clip range.
					m_Renderer.material.SetFloat(POSITION_TOP_PROPERTY_NAME, m_TopClipAnchor.position.y);
				}
				if (m_Renderer.material.HasProperty(POSITION_BOTTOM_PROPERTY_NAME))
				{
					m_Renderer.material.SetFloat(POSITION_BOTTOM_PROPERTY_NAME, m_BottomClipAnchor.position.y);
				}
				if (m_Renderer.material.HasProperty("_PositionAlphaFadeEnd"))
				{
					m_Renderer.material.SetFloat("_PositionAlphaFadeEnd", m_TopClipAnchor.position.y);
				}
			}

			m_IsInitialized = true;
		}
	}

	private void Update()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}
		UpdateWave();
	}

	void OnDestroy()
	{
		if (m_Renderer != null)
		{
			UnityEngine.Object.Destroy(m_Renderer.material);
			m_Renderer.material = null;
		}
	}

    private void UpdateWave()
    {
        if (m_Renderer.material != null && m_Renderer.material.HasProperty(TIME_PROPERTY_NAME))
        {
            // m_TimeOffset stays 0 here, so the shader receives Time.time unchanged.
            m_Renderer.material.SetFloat(TIME_PROPERTY_NAME, Time.time - m_TimeOffset);
        }
    }
}
