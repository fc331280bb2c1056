/*
 * Groups the options for building a sprite atlas into one serializable object with preset
 * defaults, so a builder component can store and copy them as a unit. Copies go through a
 * JsonUtility round trip: the source is written to JSON, and its fields are then written over the
 * target. IsInitialized is a public serialized field, so it is copied along with the build
 * options.
 */
using System;
using UnityEngine;

[Serializable]
public class AlriLixAtlasBuildSettings
{
	#region public vars with presets

	public PelteNo.eShaderType ShaderType = PelteNo.eShaderType.BLEND_ALPHA;
	public Shader CustomShader;
	public bool FixBilinearFiltering = true;
	public int BilinearFilteringPassCount = 1;
	public float ScaleFactor = 1.0f;
	public PelteNo.ePackingAlgorithm PackAlgorithms = PelteNo.ePackingAlgorithm.BOTTOM_LEFT_RULE;
	public bool UsePVRTC_ExtraPadding;
	public int PVRTC_ExtraPadding = DEFAULT_PVRTC_EXTRA_PADDING;
	public bool UseDicing;
	public bool NormalizeVertices;
	public int MaxVerticesCount = DEFAULT_MAX_VERTICES_COUNT;
	public bool DetectIdentical;
	public float ColorTolerance = DEFAULT_COLOR_TOLERANCE;
	public float AlphaTolerance = DEFAULT_ALPHA_TOLERANCE;
	public bool CanCreateMultipleAtlases = true;
	public PelteNo.eTextureCompression AtlasCompression;
	public bool UseDithering = false;
	public bool UseDiscardColor = false;
	public Color32 DiscardColor = Color.magenta;
	public bool AutoSyncFiles = true;
	public bool UseResolutionInName = true;
	public bool DeleteSourceTextures = false;
	public bool OverlapVertices = true; 

	#endregion

	private const string DEBUG_TAG = "AlriLixAtlasBuildSettings";

	/// <summary>
	/// Public so that JsonUtility and Unity serialize it. The PelteNo component checks it to decide
	/// whether its older per-field values still need to be moved into this object.
	/// </summary>
	[HideInInspector]
	public bool IsInitialized = false;

	#region private constant variables

	private const int DEFAULT_PVRTC_EXTRA_PADDING = 9;

	public const int DEFAULT_MAX_VERTICES_COUNT = 2;

	private const float DEFAULT_COLOR_TOLERANCE = 0.02f;

	private const float DEFAULT_ALPHA_TOLERANCE = 0.05f;

	private const int DEFAULT_TEXTURE_MAXIMUM_SIZE = 1024;

	#endregion

	/// <summary>
	/// Only fields that JsonUtility serializes are copied. Any field it skips keeps this instance's
	/// current value.
	/// </summary>
	public void CopyFrom(AlriLixAtlasBuildSettings other)
	{
		string jsonString = SerializeToJson(other);
		DeserializeJson(jsonString, this);
	}

	/// <summary>
	/// Starts from a new instance that holds the preset defaults and then overwrites it from this
	/// one.
	/// </summary>
	public AlriLixAtlasBuildSettings Copy()
	{
		AlriLixAtlasBuildSettings settings = new AlriLixAtlasBuildSettings();
		settings.CopyFrom(this);
		return settings;
	}

	#region json

	private static string SerializeToJson(AlriLixAtlasBuildSettings settings)
	{
		return JsonUtility.ToJson(settings);
	}

	private static void DeserializeJson(string json, AlriLixAtlasBuildSettings settingsToOverwrite)
	{
		JsonUtility.FromJsonOverwrite(json, settingsToOverwrite);
	}

	#endregion

	#region logging

	private static void LogError(string message)
	{
		Debudge.LogError(DEBUG_TAG, message);
	}

	#endregion
}
