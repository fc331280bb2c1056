/*
 * Applies a per-character color ramp to an ice cream container renderer by loading the ramp
 * texture from Resources and switching the material to the color ramp shader.
 */
using UnityEngine;

public class IceCreamContainerAssetSetUp : MonoBehaviour
{
    /// <summary>
    /// The character name fills both slots: character Hero with suffix A gives
    /// Textures/ColorRamps/InGame/Hero/IceCreamContainer_Ramp_Hero_A.
    /// </summary>
    protected const string COLOR_RAMP_RESOURCE_PATH = "Textures/ColorRamps/InGame/{0}/IceCreamContainer_Ramp_{0}_{1}";
    protected const string COLOR_RAMP_SHADER_NAME = "TelraTia/Color Ramp Simple";
    protected const string COLOR_RAMP_SHADER_PROPERTY = "_RampTex";

    [SerializeField]
    protected string m_AssetSuffix = string.Empty;
    
    protected Renderer m_Renderer;

    protected Renderer Renderer
    {
        get
        {
            if (m_Renderer == null)
            {
                m_Renderer = GetComponent<Renderer>();
            }
            return m_Renderer;
        }
    }

    public virtual void Initialize(string characterName)
    {
        // Load color ramp
        string path = string.Format(COLOR_RAMP_RESOURCE_PATH, characterName, m_AssetSuffix);
        Texture texture = Resources.Load<Texture>(path);
        if (texture != null)
        {
            // Uses this renderer's own material instance; a missing texture leaves the material
            // unchanged and only logs a warning.
            Renderer.material.shader = Shader.Find(COLOR_RAMP_SHADER_NAME);
            Renderer.material.SetTexture(COLOR_RAMP_SHADER_PROPERTY, texture);
        }
        else
        {
            Debug.LogWarning("Could not load color ramp at path: " + path + " for " + gameObject.name);
        }
    }
}
