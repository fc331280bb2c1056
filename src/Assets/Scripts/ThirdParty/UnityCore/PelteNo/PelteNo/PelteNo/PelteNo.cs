/*
 * Holds an atlas builder's state on a GameObject: the source texture list, one or more
 * resolutions, the built atlas data, materials and textures, and the build options in m_Settings.
 * Older saves kept each option in its own obsolete field. Before serialization, Unity calls
 * OnBeforeSerialize, which moves those values into m_Settings once and then marks the settings
 * initialized so they are not copied again. Initialize also sets that flag, so a component set up
 * through it keeps its m_Settings values and skips the legacy copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PelteNo : MonoBehaviour, ISerializationCallbackReceiver
{
	#region private constant variables

	private const int DEFAULT_PVRTC_EXTRA_PADDING = 9;

	public const int DEFAULT_MAX_VERTICES_COUNT = 2;

	private const float DEFAULT_COLOR_TOLERANCE = 0.02f;

	private const float DEFAULT_ALPHA_TOLERANCE = 0.05f;

	private const int DEFAULT_TEXTURE_MAXIMUM_SIZE = 1024;

	#endregion
	#region public enums

	public enum eShaderType
	{
		PRE_MULTIPLIED_ALPHA,
		BLEND_ALPHA,
		CUSTOM
	}

	/// <summary>
	/// The values are distinct powers of two, so several algorithms can be combined into one value
	/// with bitwise OR.
	/// </summary>
	public enum ePackingAlgorithm
	{
		BEST_AREA_FIT = 1,
		BEST_LONG_SIDE_FIT = 2,
		BEST_SHORT_SIDE_FIT = 4,
		BOTTOM_LEFT_RULE = 8
	}

	public enum eTextureCompression
	{
		UNCOMPRESSED,
		REDUCED_16BIT,
		COMPRESSED
	}

	#endregion
	#region protected variables

	/// <summary>
	/// The obsolete fields stay serialized so that values saved in the old layout still load and
	/// can be moved into m_Settings by CheckSettingsFormat. Their initializers match the presets in
	/// AlriLixAtlasBuildSettings.
	/// </summary>
	[SerializeField, HideInInspector, Obsolete()]
	protected Shader m_CustomShader;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_UsePVRTC_ExtraPadding;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_UseDicing;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_NormalizeVertices;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_DetectIdentical;

	[SerializeField, Obsolete(), HideInInspector]
	protected eTextureCompression m_AtlasCompression;

	[SerializeField, HideInInspector]
	protected PelteNoTextureListContainer m_TextureInfoContainer = new PelteNoTextureListContainer();

	[SerializeField, HideInInspector]
	protected int m_FinalAtlasWidth;

	[SerializeField, HideInInspector]
	protected int m_FinalAtlasHeight;

	[SerializeField, HideInInspector]
	protected float m_FinalAtlasWastage;

	/// <summary>
	/// Initialize guarantees that this list has at least one entry.
	/// </summary>
	[SerializeField, HideInInspector]
	protected List<AtlasBuilderResolution> m_Resolutions = new List<AtlasBuilderResolution>();

	[SerializeField, HideInInspector]
	protected AlriLixAtlasData m_AtlasData;

	[SerializeField, HideInInspector]
	protected Material[] m_AtlasMaterials;

	[SerializeField, HideInInspector]
	protected Texture2D[] m_AtlasTextures;

	[SerializeField, HideInInspector, Obsolete()]
	protected eShaderType m_ShaderType = eShaderType.BLEND_ALPHA;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_FixBilinearFiltering = true;

	[SerializeField, Obsolete(), HideInInspector]
	protected int m_BilinearFilteringPassCount = 1;

	[SerializeField, Obsolete(), HideInInspector]
	protected float m_ScaleFactor = 1.0f;

	[SerializeField, HideInInspector, Obsolete()]
	protected ePackingAlgorithm m_PackAlgorithms = ePackingAlgorithm.BOTTOM_LEFT_RULE;

	[SerializeField, Obsolete(), HideInInspector]
	protected int m_PVRTC_ExtraPadding = DEFAULT_PVRTC_EXTRA_PADDING;

	[SerializeField, HideInInspector, Obsolete()]
	protected int m_MaxVerticesCount = DEFAULT_MAX_VERTICES_COUNT;

	[SerializeField, HideInInspector, Obsolete()]
	protected float m_ColorTolerance = DEFAULT_COLOR_TOLERANCE;

	[SerializeField, Obsolete(), HideInInspector]
	protected float m_AlphaTolerance = DEFAULT_ALPHA_TOLERANCE;

	[SerializeField, HideInInspector, Obsolete()]
	protected bool m_CanCreateMultipleAtlases = true;

	[SerializeField, HideInInspector, Obsolete()]
	protected bool m_AutoSyncFiles = true;

	[SerializeField, Obsolete(), HideInInspector]
	protected bool m_UseResolutionInName = true;

	/// <summary>
	/// Target of the legacy migration. It must stay non-null, because CheckSettingsFormat reads it
	/// on every serialization, including after an assignment through Settings.
	/// </summary>
	[SerializeField, HideInInspector]
	protected AlriLixAtlasBuildSettings m_Settings = new AlriLixAtlasBuildSettings();

	#endregion
	#region public accessors

	public PelteNoTextureListContainer TextureInfoContainer
	{
		get
		{
			return this.m_TextureInfoContainer;
		}
		set
		{
			this.m_TextureInfoContainer = value;
		}
	}
	public List<AtlasBuilderResolution> Resolutions
	{
		get
		{
			return this.m_Resolutions;
		}
		set
		{
			this.m_Resolutions = value;
		}
	}
	public AlriLixAtlasBuildSettings Settings
	{
		get
		{
			return this.m_Settings;
		}
		set
		{
			this.m_Settings = value;
		}
	}
	public int FinalAtlasWidth
	{
		get
		{
			return this.m_FinalAtlasWidth;
		}
		set
		{
			this.m_FinalAtlasWidth = value;
		}
	}
	public int FinalAtlasHeight
	{
		get
		{
			return this.m_FinalAtlasHeight;
		}
		set
		{
			this.m_FinalAtlasHeight = value;
		}
	}
	public float FinalAtlasWastage
	{
		get
		{
			return this.m_FinalAtlasWastage;
		}
		set
		{
			this.m_FinalAtlasWastage = value;
		}
	}
	/// <summary>
	/// Counts the built atlas textures. It is 0 while the array is null.
	/// </summary>
	public int NumberOfAtlases
	{
		get { return m_AtlasTextures == null ? 0 : m_AtlasTextures.Length; }
	}
	public AlriLixAtlasData AtlasData
	{
		get { return m_AtlasData; }
		set { m_AtlasData = value; }
	}

	#endregion

	/// <summary>
	/// Adds a default resolution only when the list is empty, so calling this again leaves existing
	/// resolutions alone. Setting IsInitialized here means a later OnBeforeSerialize will not
	/// overwrite the settings with the legacy field values.
	/// </summary>
	public void Initialize()
	{
		if (Resolutions.Count == 0)
		{
			Resolutions.Add(new AtlasBuilderResolution());
		}

		m_Settings.IsInitialized = true;
	}

	public void OnBeforeSerialize()
	{
		CheckSettingsFormat();
	}

	/// <summary>
	/// Required by ISerializationCallbackReceiver. The migration happens before serialization, so
	/// nothing is needed after loading.
	/// </summary>
	public void OnAfterDeserialize()
	{
	}

	/// <summary>
	/// Runs the one-time migration. While IsInitialized is false, each legacy field is copied into
	/// the matching settings property, and the flag is set at the end. Options with no legacy
	/// field, such as UseDithering, DiscardColor or OverlapVertices, keep whatever value m_Settings
	/// already holds.
	/// </summary>
	public void CheckSettingsFormat()
	{
		if (!m_Settings.IsInitialized)
		{
			Settings.ShaderType = m_ShaderType;
			Settings.CustomShader = m_CustomShader;
			Settings.FixBilinearFiltering = m_FixBilinearFiltering;
			Settings.BilinearFilteringPassCount = m_BilinearFilteringPassCount;
			Settings.ScaleFactor = m_ScaleFactor;
			Settings.PackAlgorithms = m_PackAlgorithms;
			Settings.UsePVRTC_ExtraPadding = m_UsePVRTC_ExtraPadding;
			Settings.PVRTC_ExtraPadding = m_PVRTC_ExtraPadding;
			Settings.UseDicing = m_UseDicing;
			Settings.NormalizeVertices = m_NormalizeVertices;
			Settings.MaxVerticesCount = m_MaxVerticesCount;
			Settings.DetectIdentical = m_DetectIdentical;
			Settings.ColorTolerance = m_ColorTolerance;
			Settings.AlphaTolerance = m_AlphaTolerance;
			Settings.CanCreateMultipleAtlases = m_CanCreateMultipleAtlases;
			Settings.AtlasCompression = m_AtlasCompression;
			Settings.AutoSyncFiles = m_AutoSyncFiles;
			Settings.UseResolutionInName = m_UseResolutionInName;
			Settings.IsInitialized = true;
		}
	}
}
