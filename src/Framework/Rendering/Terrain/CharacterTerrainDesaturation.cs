/*
 * Greys out terrain areas whose character has not yet completed a configured number of levels.
 * Awake copies one threshold from configuration into every area. The first time SetArea meets a
 * given source material, Desaturate clones it onto a desaturating shader and caches the clone
 * under the original; later areas sharing that original reuse the cached clone. In both cases the
 * area's vertex colours are set from a ramp by its index, and OnDestroy destroys the cached
 * clones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterTerrainDesaturation : MonoBehaviour
{
	protected const string DESATURATION_RATIO_SHADER = "TelraTia/Color Ramp Ratio Desaturated";
	protected const string CUTOFF_PROPERTY = "_PositionWidthCutOff";
	protected const string RAMP_PROPERTY = "_RampTex";
	protected const string CONFIG_KEY_FOR_LEVEL = "TerrainRevealLevel";
	protected const int LEVEL_REVEAL_DEFAULT = 1;

	[SerializeField]
	protected Texture m_DesaturationColourRamp;

	[SerializeField]
	protected Transform m_CutOff;

	[SerializeField]
	protected List<AreaDesaturation> m_Areas = new List<AreaDesaturation>();

	public Transform CutOffTransform { get { return m_CutOff; } set { m_CutOff = value; } }

	/// <summary>
	/// Maps each original shared material to its desaturated clone; this component destroys the
	/// clones in OnDestroy.
	/// </summary>
	protected Dictionary<Material, Material> m_MaterialDictoinary = new Dictionary<Material, Material>();

	protected virtual void Awake()
	{
		int numLevelToReveal = ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_FOR_LEVEL, LEVEL_REVEAL_DEFAULT);

		for(int i = 0; i < m_Areas.Count; ++i)
		{
			m_Areas[i].m_LevelReveal = numLevelToReveal;
		}
	}

	protected void OnDestroy()
	{
		// Keys are copied to a list so entries can be set to null while looping over them.
		var keys = new List<Material>(m_MaterialDictoinary.Keys);
		foreach(var key in keys)
		{
			if(m_MaterialDictoinary[key] != null)
			{
				Destroy(m_MaterialDictoinary[key]);
				m_MaterialDictoinary[key] = null;
			}
		}
	}

	public void SetArea()
	{
		for(int i = 0; i < m_Areas.Count; ++i)
		{
			// An area qualifies only while its character has completed fewer levels than
			// m_LevelReveal (e.g. 0 completed against the default of 1), it is not already
			// desaturated, and it has a renderer.
			if(AchievementManager.Instance.GetNumLevelsCompleted((eCharacterId)m_Areas[i].m_CharacterId) < m_Areas[i].m_LevelReveal && m_Areas[i].m_State != AreaDesaturation.eState.DESATURATED && m_Areas[i].m_Renderer != null)
			{
				if (!m_MaterialDictoinary.ContainsKey(m_Areas[i].m_Renderer.sharedMaterial)) {
					Desaturate(i);
				} else {
					SetVertexColour (i);
					m_Areas[i].m_Renderer.sharedMaterial = m_MaterialDictoinary[m_Areas[i].m_Renderer.sharedMaterial];
				}
			}
		}
	}

	protected virtual void Desaturate(int index)
	{
		m_Areas[index].m_State = AreaDesaturation.eState.DESATURATED;
		if(m_Areas[index].m_Renderer != null)
		{
			Shader desaturationShader = Shader.Find(DESATURATION_RATIO_SHADER);
			if(desaturationShader != null)
			{

				// set shader properties
				Material mat = Instantiate<Material>(m_Areas[index].m_Renderer.sharedMaterial);
				mat.shader = desaturationShader;
				if(mat.HasProperty(RAMP_PROPERTY) && m_DesaturationColourRamp != null)
				{
					mat.SetTexture(RAMP_PROPERTY, m_DesaturationColourRamp);
				}
				if(mat.HasProperty(CUTOFF_PROPERTY))
				{
					// The cutoff is the world x position of m_CutOff, read once when the clone is
					// made.
					mat.SetFloat(CUTOFF_PROPERTY, m_CutOff.position.x);
				}
				m_MaterialDictoinary.Add(m_Areas[index].m_Renderer.sharedMaterial, mat);
				m_Areas[index].m_Renderer.sharedMaterial = mat;

				// set color to ramp
				SetVertexColour(index);
			}
			else
			{
				Debug.Log("No Shader Found for area");
			}
		}
	}


	protected void SetVertexColour(int index) 
	{
		// Set color to ramp. Budge Sprites take in a vertex color, use that if Present
		AlriLix sprite = m_Areas[index].m_Renderer.gameObject.GetComponent<AlriLix>();
		// The colour is picked from a multi-colour ramp by the area's ramp index, relative to the
		// number of areas.
		Color vertexColour = GenericFunctions.GetMultiColorRampColor(m_Areas[index].m_RampIndex, m_Areas.Count);
		if(sprite != null)
		{
			sprite.color = vertexColour;
		}
		else
		{
			// if its not a sprite, then set the vertex color of the individual meshes
			MeshFilter meshFilter = m_Areas[index].m_Renderer.GetComponent<MeshFilter>();
			if(meshFilter != null)
			{
				// In Unity, meshFilter.mesh returns a per-object mesh instance, so recolouring it
				// does not touch other users of the shared mesh.
				Mesh mesh = meshFilter.mesh;
				Color[] colors = mesh.colors;
				for (var i = 0; i < colors.Length; i++)
				{
					colors[i] = vertexColour;
				}
				mesh.colors = colors;
			}
			else
			{
				Debug.LogError ("No Mesh");
			}
		}
	}
}
