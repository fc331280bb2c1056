/*
 * Gives every border sprite that has a Renderer one shared color-ramp material. The material is
 * built once from the first such renderer's material, with the ramp shader and texture swapped in.
 * Nothing changes unless both the texture and the shader are assigned.
 */
using TelraTia.CyteTec;
using System.Collections.Generic;
using UnityEngine;

public class LavaRiver : MonoBehaviour {
    [SerializeField]
    private List<AlriLix> m_RiverBorderSprites;
    [SerializeField]
    private Texture m_ColorRampTexture;
    [SerializeField]
    private Shader m_ColorRampShader;

    private Material m_ColorRampedMaterial;

    private void Awake(){
        if(m_ColorRampTexture != null && m_ColorRampShader != null){
            for(int i = 0; i < m_RiverBorderSprites.Count; i++){
                Renderer borderRenderer = m_RiverBorderSprites[i].GetComponent<Renderer>();
                if(borderRenderer != null){
                    if(m_ColorRampedMaterial == null){
                        m_ColorRampedMaterial = new Material(borderRenderer.material);
                        m_ColorRampedMaterial.shader = m_ColorRampShader;
                        m_ColorRampedMaterial.SetTexture("_RampTex", m_ColorRampTexture);
                    }

                    // Later renderers reuse this same instance, so all borders take the first
                    // renderer's other material settings.
                    borderRenderer.material = m_ColorRampedMaterial;
                }
            }
        }
    }
}
