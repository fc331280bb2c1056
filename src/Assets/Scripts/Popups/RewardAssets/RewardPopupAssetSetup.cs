/*
 * Configures one reward popup sprite for a character and a reward. It can swap the AlriLix sprite
 * to one from a per-reward-type, per-character atlas, apply a per-character color ramp texture
 * through a shader, and move the object to a fixed offset for some rewards. Serialized flags
 * switch each step on or off, and a missing resource logs a warning instead of stopping the
 * method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RewardPopupAssetSetup : MonoBehaviour
{
    protected const string COLOR_RAMP_RESOURCE_PATH = "Textures/ColorRamps/InGame/{0}/{1}{2}";
    /// <summary>
    /// Example: reward type Chest and character Hero give
    /// SpriteAtlases/ChestRewards_Hero/ChestRewards_HeroData.
    /// </summary>
    protected const string ATLAS_DATA_RESOURCE_PATH = "SpriteAtlases/{0}Rewards_{1}/{0}Rewards_{1}Data";
    protected const string ALRILIX_NAME_FORMAT = "Reward_{0}{1}";
    protected const string COLOR_RAMP_SHADER_NAME = "TelraTia/Color Ramp Simple";
    protected const string COLOR_RAMP_SHADER_PROPERTY = "_RampTex";

    /// <summary>
    /// Local positions keyed first by offset tag, then by exact reward name; only the ICON tag has
    /// entries.
    /// </summary>
    protected static readonly Dictionary<eOffsetTag, Dictionary<string, Vector3>> REWARD_ASSET_OFFSETS = new Dictionary<eOffsetTag, Dictionary<string, Vector3>>()
    {
        {
            eOffsetTag.ICON, new Dictionary<string, Vector3>()
            {
                {"BlueJuice", new Vector3(-6f, -72f, -0.1f)},
                {"GreenJuice", new Vector3(-6f, -72f, -0.1f)},
                {"RedJuice", new Vector3(-6f, -72f, -0.1f)},
                {"VanillaWhippedCream", new Vector3(-17f, -57f, -0.1f)},
                {"TropicalFruitWhippedCream", new Vector3(-17f, -57f, -0.1f)},
                {"ChocolateWhippedCream", new Vector3(-17f, -65f, -0.1f)},
                {"KeyLimeWhippedCream", new Vector3(-20f, -68f, -0.1f)},
                {"PumpkinSpiceWhippedCream", new Vector3(-11f, -68f, -0.1f)}
            }
        }
    };

    protected enum eOffsetTag
    {
        /// <summary>
        /// NONE has no table entry, so objects tagged NONE are never moved.
        /// </summary>
        NONE,
        ICON,
    }

    [SerializeField]
    protected string m_AssetSuffix = string.Empty;

    [Header("Asset Offset")]
    [SerializeField]
    protected eOffsetTag m_OffsetTag = eOffsetTag.NONE;
    
    protected Renderer m_Renderer;

    [Header("Asset Properties")]
    [SerializeField]
    protected bool m_IsColorRamped = true;

    [SerializeField]
    protected bool m_RequiresSpriteSwitch = true;

    [SerializeField]
    protected string m_SpriteName = string.Empty;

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

    /// <summary>
    /// Runs the sprite swap, the color ramp and the offset steps in that order; each is
    /// independent, so a missing resource in one does not skip the others.
    /// </summary>
    public virtual void Initialize(string characterName, string rewardType, string rewardName)
    {
        string path;

        // Grab sprite from atlas
        if (m_RequiresSpriteSwitch)
        {
            AlriLix alriLix = GetComponent<AlriLix>();

            if (alriLix != null)
            {
                path = string.Format(ATLAS_DATA_RESOURCE_PATH, rewardType, characterName);
                AlriLixAtlasData rewardAtlasData = Resources.Load<AlriLixAtlasData>(path);

                if (rewardAtlasData != null)
                {
                    // Example: reward RedJuice with suffix _A looks for Reward_RedJuice_A; if the
                    // atlas lacks it, m_SpriteName with the same suffix is used without checking
                    // that it exists.
                    string spriteName = string.Format(ALRILIX_NAME_FORMAT, rewardName, m_AssetSuffix);
                    if (!rewardAtlasData.Sprites.Contains(spriteName))
                    {
                        spriteName = string.Format(ALRILIX_NAME_FORMAT, m_SpriteName, m_AssetSuffix);
                    }

                    alriLix.SwitchCollectionAndSprite(rewardAtlasData, spriteName);
                }
                else
                {
                    // Hides the object when its atlas is missing; the color ramp and offset steps
                    // below still run.
                    alriLix.gameObject.SetActive(false);
                    Debug.LogWarning("Could not load atlas data at path: " + path + " for " + rewardName);
                }
            }
            else
            {
                Debug.LogWarning("Cannot switch assets on a non-alrilix gameobject!");
            }
        }

        // Load color ramp
        if (m_IsColorRamped)
        {
            // The path is per character, then reward name plus suffix, for example
            // Textures/ColorRamps/InGame/Hero/RedJuice_A.
            path = string.Format(COLOR_RAMP_RESOURCE_PATH, characterName, rewardName, m_AssetSuffix);
            Texture texture = Resources.Load<Texture>(path);
            if (texture != null)
            {
                // Accessing material gives this renderer its own material instance, so the shader
                // and ramp change only this object.
                Renderer.material.shader = Shader.Find(COLOR_RAMP_SHADER_NAME);
                Renderer.material.SetTexture(COLOR_RAMP_SHADER_PROPERTY, texture);
            }
            else
            {
                Debug.LogWarning("Could not load color ramp at path: " + path + " for " + gameObject.name);
            }
        }

        if(REWARD_ASSET_OFFSETS.ContainsKey(m_OffsetTag) && REWARD_ASSET_OFFSETS[m_OffsetTag].ContainsKey(rewardName))
        {
            // Replaces the local position outright rather than adding to it.
            transform.localPosition = REWARD_ASSET_OFFSETS[m_OffsetTag][rewardName];
        }
    }
}
