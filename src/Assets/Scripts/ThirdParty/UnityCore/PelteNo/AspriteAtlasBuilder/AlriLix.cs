using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/**
 * \file
 * \defgroup alrilix AlriLixs
 * \brief MonoBehaviours that display Atlases of sprite frames.
 * 
 * \cond
 * Actual Documentation
 * * AlriLixs are designed to represent multiple sprites, loaded from a AlriLixAtlasData Asset.
 * * The AlriLixPackerWindow is used to create these Atlases from directories of images.
 * \endcond
 */

/**
 * \brief Represents a sprite from an atlas loaded from disk.
 * \ingroup alrilix
 * 
 * The alrilix is designed to load an atlas from disk, and display the 
 * required sprite. The asset should point to an atlas description file only 
 * (it will find where the relative texture is from this.  
 * \n \n
 * The mesh is only built the first time Awake() runs, so changes after that 
 * should be accompanied by a call to the Refresh() method.
 */
[ExecuteInEditMode]
[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class AlriLix : MonoBehaviour
{
	#region Constants
	public const float DEFAULT_DPI = 132f; 	//! Default DPI assumed for screens (needs to be changable for tablets) 
	public const float DEFAULT_SCREEN_SCALE = 1f; //! Default screen scale to set for the screens (used for change scaling of assets)
	#endregion
	
	#region Fields (Serialized)
	[HideInInspector, SerializeField]
	protected AlriLixAtlasData m_AtlasData; //! The Atlas Data to draw sprites from.  
	[SerializeField, HideInInspector]
	protected string m_CurrentSprite; //! The Name of the current sprite in the atlas. When set, will load the relative material if different from the currently stored one
	[HideInInspector, SerializeField]
	private AssetBundle m_SourceBundle = null; //! If a sprite is loaded from a bundle instead, the name of the bundle that it is extracted from is stored so Resource.load operations can be performed
	#endregion
	
	#region Fields (Reference, NonSerialized)
	private Mesh m_Mesh; //! The mesh containing the UVs and vertices.
	private Color[] m_MeshColors; //! An array of per vertex colors. Needs to be preallocated to avoid garbage collection.
	private SpriteData m_CurrentSpriteData = null; //! A reference to the current sprite data record (UVs, Vertices, material, ect.)
	private AtlasDataResolution m_Resolution = null; //! The Resolution object to use when loading Resources
	private string m_CurrentMaterialPath = null; //! Used to check whether the current material path stored by the sprite is the same as the saved path
	private Material m_CurrentMaterial = null; //! caches the current material
	private MeshRenderer m_MeshRenderer; //! The current mesh renderer
	#endregion
	
	#region Fields (Reference, Shared, NonSerialized) 
	private static Dictionary<string, Shader> ShaderMap = new Dictionary<string, Shader>(); //! A lookup table of all of the shaders that have already been searched, or retrieved
	private static float m_CustomScreenScale = -1; //! Used if the ScreenScale property is set by an object, this allows override of the value used for choosing sprite resolution
	#endregion
	
	#region Fields (Serialized)
	[HideInInspector, SerializeField]
	protected Color m_Color = Color.white; //! The sprite color (NOTE: There is only one vertex color for each sprite, because it is a mesh with 4 vertices)
	[HideInInspector, SerializeField]
	protected float m_Alpha = 1.0f; //! The sprite alpha. This will modify the existing m_Color vertex color 
	[SerializeField, HideInInspector]
	protected bool m_UsingOriginalMaterial = true; //! Whether the material relative to the current sprite name is the original (default) material from the atlas
	#endregion
	
#region Public Properties
	#region Public Properties (General)
	/**
	 * \brief Gets the Mesh for the Sprite, and automatically builds it if needed.
	 * 
	 * The Rebuild check is in here (on a property), rather than in Unity's native OnEnable, because OnEnable 
	 * comes before awake, and the sprite object can be created in the programmer, rather than in the editor. 
	 * Meshes are serialized in editor mode, however. 
	 */
	private Mesh SpriteMesh {
		get {
			if (m_Mesh == null || m_Mesh.uv == null) {
				Build();
			}
			return m_Mesh;
		}
	}
	
	/**
	 * \brief Gets or Sets the AtlasData asset used by this Sprite Object.
	 * 
	 * When set, it will load an atlas description, and then find the corresponding 
	 * Mesh and Material data, failing if any refuse to load. 
	 */
	public AlriLixAtlasData AtlasData {
		get { return (m_AtlasData); }
		set {
			if (m_AtlasData != value) {
				this.m_AtlasData = value;
				m_Resolution = null;
				Build();
			}
		}
	}
	
	/**
	 * \brief Gets or Sets An Index into the Atlases array of sprite names.
	 */
	public int SpriteId {
		get {
			int result = m_AtlasData.Sprites.IndexOf(m_CurrentSprite);
			return (Mathf.Clamp (result, 0, m_AtlasData.Sprites.Count - 1));
		}
		set {
			if (value < m_AtlasData.Sprites.Count && m_CurrentSprite != m_AtlasData.Sprites[value]) {
				this.CurrentSprite= m_AtlasData.Sprites[value];
			}
		}
	}
	
	/**
	 * \brief Gets the list of SpriteData records from the Atlas, each one containing a Sprites UVs, Vertex information, and Material path.
	 */
	public List<SpriteData> SpriteDataList {
		get {
			return (m_AtlasData.SpriteDataList);
		}
	}
	
	/**
	 * \brief Gets or Sets the current sprite by the name it has in the stored atlases.
	 * 
	 * When Set, it will load an atlas description, and then find the corresponding 
	 * Mesh and Material data, failing if any refuse to load. 
	 * Material will automatically check for the correct one depending on resolution
	 */
	public string CurrentSprite {
		get {
			return (m_CurrentSprite);
		}
		set {
			if (m_CurrentSprite != value)
			{
				m_CurrentSprite = value;
				Refresh(false);
			}
		}
	}
	
	/**
	 * \brief Gets or Sets the sprite color. Because it is one mesh, this actually sets the color on each of the vertices.
	 * 
	 * The Reason that it does not use __Renderer.material.color__ is that, in that case, and instance of the material would have to be created just to display this, because it is only one mesh.  The way it is done now, the mesh is always hairometric, so it can be batched, for a savings of draw calls. 
	 */
	public Color color {
		get {
			return m_Color;
		}
		set {
			if (value != m_Color)
			{
				m_Color = value;
				UpdateColors ();
			}
		}
	}

	/**
	 * \brief Gets or Sets the Sprite Opacity. This property will set the actual vertex colors of the mesh.
	 * 
	 * This method will actually divorce the alpha of the whole sprite from the global transparency, by being a unique color for that
	 * mesh, and will not cooperate with the default Unity alpha transparency  
	 */
	public float Alpha {
		get {
			return m_Alpha;
		}
		set {
			m_Alpha = value;
			SetAlpha (m_Alpha);
		}
	}
	
	/**
	 * \brief Holds the currently loading bundle for bundle sprites.
	 * 
	 * This is used to clean up the loading of Atlas assets from bundles, as otherwise, 
	 * it is very difficult to keep track of the assets, and they need to be unloaded 
	 * manually by not only thy object, but we have to keep track of the bundle that 
	 * they came from, so that we can unload them, or prevent the unloading until 
	 * no sprites from the bundle are left. 
	 */
	public AssetBundle SourceBundle { get { return m_SourceBundle; } set { m_SourceBundle = value; } }
	
	/**
	 * \brief Gets or Sets a custom screen scale - much like a subclass of Screen.  
	 * 
	 * This property will allow the buffering of screen scaling to choose the sprites 
	 * for resolution. This becomes more important when some custom scales were built, after 
	 * the asset transfered to Google Drive, incorrectly. Additionally, this will allow the 
	 * setting of a custom screen size in case more logic needs to be used to scale the assets. 
	 * Other mediums of choice are DPI settings per app (i.e. Screen)
	 */
	public static float ScreenScale {
		get {
			if (m_CustomScreenScale > 0) {// If some external logic needs to set the custom Screen scale, use that 

				return (m_CustomScreenScale);
			}

			if (SystemInfo.deviceModel.IndexOf ("iPhone4", StringComparison.OrdinalIgnoreCase) >= 0) {
				return 1f; // no way to tell the difference with current iOS version. 
			}
			
			return (Screen.dpi / DEFAULT_DPI);
		}
		set {
			if (value > 0)
			{
				m_CustomScreenScale = value;
			}
		}
	}
	#endregion
	
	#region Public Properties (MeshRenderer)
	/**
	 * \brief Gets the Mesh Renderer, ensuring it is not NULL.
	 * 
	 * In addition, this caches the Mesh Renderer, as GetComponent is very expensive, 
	 * and is accessed a lot in UI calls and animations. 
	 */
	public MeshRenderer MeshRenderer {
		get {
			if (m_MeshRenderer == null) { // prevent the expensive GetComponent calls by caching it (this can be hit a LOT during animation) 
				m_MeshRenderer = GetComponent<MeshRenderer>();
			}
			return (m_MeshRenderer);
		}
	}
	#endregion

	#region Public Properties (Resolution)
	/**
	 * \brief Gets the AtlasDataResolution for this Sprite, caching for reuse.
	 * 
	 * Because we already know that the CurrentSprite is constant at this point, we can re-use 
	 * Resolution object, rather than calling Resolution for each call to Material. 
	 */
	private AtlasDataResolution Resolution {
		get {
			if (m_Resolution == null) {
				m_Resolution = GetResolution(false);
			}
			return (m_Resolution);
		}
	}
	#endregion
	#endregion

#region Monobehaviour Methods
	protected virtual void Awake()
	{
		if (m_Mesh == null || m_Mesh.uv == null) {
			Build();
		}
	}
	
	private void OnDestroy() 
	{
		m_Mesh = null;
		m_AtlasData = null;
		m_MeshColors = null;
		m_CurrentMaterialPath = null;
		m_Resolution = null;
	}
#endregion
	
#region Public Methods
	/**
	 * \brief Refreshes this Sprite, by rebuilding the Meshes and Materials. 
	 * 
	 * When safe for performance, a LateRefresh call should be used instead 
	 * for not intensive processes.
	 */
	public virtual void Refresh(bool checkForOriginalMaterial = true)
	{
		m_Resolution = null;
		Build(checkForOriginalMaterial);
	}

	/**
	 * \brief Switches the current sprite to one with the given name.  
	 */
	public virtual void SwitchSprite(string name)
	{
		this.SpriteId = GetSpriteIdFromName (name);
	}

	/**
	 * \brief Sets the collection to a new atlas - **WARNING can lead to rendering problems**, so only exposed for special cases 
	 */
	public virtual void SwitchCollection (AlriLixAtlasData newAtlas)
	{
		if (this.m_AtlasData != newAtlas) {
			this.m_AtlasData = newAtlas;
			m_CurrentSprite = null;
			m_Resolution = null;
		}
		SourceBundle = newAtlas.SourceBundle;
	}

	/**
	 * \brief Takes atlas and sprite IDs, This function is designed to recreate the functionality 
	 * that assets used to have before atlases all inherited from the same prefab. It's a workaround,
	 * but it basically resets the sprite to an atlas/id pair. Switch the collection first. 
	 */
	public void SwitchCollectionAndSprite(AlriLixAtlasData newAtlas, int newSpriteId)
	{
		this.SwitchCollection (newAtlas);
		SpriteId = newSpriteId;
	}

	/**
	 * \brief Takes atlas and sprite name, This function is designed to recreate the functionality 
	 * that assets used to have before atlases all inherited from the same prefab. It's a workaround,
	 * but it basically resets the sprite to an atlas/name pair. Switch the collection first. 
	 */
	public void SwitchCollectionAndSprite(AlriLixAtlasData newAtlas, string newSpriteName)
	{
		this.SwitchCollection (newAtlas);
		SpriteId = GetSpriteIdFromName (newSpriteName);
	}

	public int GetSpriteIdFromName(string name)
	{
		int returnId = 0;
		if (m_AtlasData != null) {
			returnId = m_AtlasData.Sprites.IndexOf(name);
			if (returnId < 0) {
				returnId = 0;
			}
		} 
		return (returnId);
	}
	
	public void RevertToOriginalMaterial()
	{
	}

	/**
	 * \brief An Extension method for getting resolutions in a simpler, more dynamic way. 
	 * 
	 * This method may be slow, thus, caution should always be used, to avoid constantly calling this method. 
	 */
	public AtlasDataResolution GetResolution(bool getDefaultResolution = false)
	{
		AtlasDataResolution returnValue = m_AtlasData.Resolutions [m_AtlasData.Resolutions.Count - 1];

		if (Application.isPlaying && !getDefaultResolution) { // in unity editor mode, always get default resolutions.
			for (int i = (m_AtlasData.Resolutions.Count - 1); i >= 0; i--) {
				if (AtlasDataExists(m_AtlasData.Resolutions[i])) {
					if (ScreenScale >= m_AtlasData.Resolutions[i].Scale) {
						returnValue = m_AtlasData.Resolutions[i];
					}
					else {
						break;
					}
				}
			}
		}
		return returnValue;
	}
	
	private bool AtlasDataExists(AtlasDataResolution resolutionData)
	{
		if (resolutionData != null && resolutionData.SpriteDataList != null && resolutionData.SpriteDataList.Keys.Contains(m_CurrentSprite) && !string.IsNullOrEmpty(resolutionData.SpriteDataList[m_CurrentSprite].material)) {
			if (SourceBundle == null) {
				return (Resources.Load <Material> (resolutionData.SpriteDataList[m_CurrentSprite].material) != null);
			}
			else {
				return (SourceBundle.LoadAsset <Material> (Path.GetFileNameWithoutExtension(resolutionData.SpriteDataList[m_CurrentSprite].material)) != null);
			}
		} 

		return false;
	}

	/**
	 * \brief Un-references any assets that this object has, basically freeing it up to the next pruning.
	 */
	public void Unload(bool resourceUnload = true)
	{
		if (m_AtlasData != null) {
			m_AtlasData = null;
		}

		if (m_CurrentMaterial != null) {
			if (resourceUnload) {
				Resources.UnloadAsset(m_CurrentMaterial.mainTexture);
				Resources.UnloadAsset(m_CurrentMaterial);
			}
			m_CurrentMaterial = null;
		}
		
		m_CurrentMaterialPath = null;
		m_CurrentSpriteData = null;
		m_Resolution = null;
	}
	
	/**
	 * \brief Checks to see if the current material in use is the same as the one defined by this atlas for the current sprite. 
	 * 
	 * This tells whether the Material took some other material out of AssetBundles, or 
	 * something else, to create a custom version of the material used. 
	 */
	public void CheckForOriginalMaterial()
	{
		m_UsingOriginalMaterial = IsCurrentMaterialOriginal();
	}
#endregion
	
#region Core Methods
	/** 
	 * \brief Cleans the current AlriLix data, but **NOT** the textures and materials. 
	 */
	protected virtual void Clean()
	{
		DestroyImmediate(m_Mesh);
		GetComponent<MeshFilter>().mesh = null;
		m_Mesh = null;
		m_MeshColors = null;
		
		Renderer r = GetComponent<Renderer>();
		r.sharedMaterial = null;
		r.material = null;
		
		m_Resolution = null;
	}
	
	/**
	 * \brief Builds the this Sprite Object
	 * 
	 * This builds the current sprite mesh, and material. 
	 */
	protected virtual void Build(bool checkForOriginalMaterial = true)
	{
		// Get the correct overridden Sprite Data from the current atlas according to Screen Scale
		PreBuild();

		if (m_AtlasData == null)
		{
			return;
		}
		
		if (m_Mesh == null)
		{
			// Build the mesh:
			m_Mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_Mesh;
		}
		
		// If the number of vertices is the same, don't rebuild the vertices, etc.
		if (m_Mesh.vertexCount != m_CurrentSpriteData.vertices.Length) {
			m_Mesh.Clear();
		}
		
		// add the vertices, uvs and triangles
		m_Mesh.vertices = m_CurrentSpriteData.vertices;
		m_Mesh.uv = m_CurrentSpriteData.uvs;
		m_Mesh.triangles = m_CurrentSpriteData.indices;
		
		if (m_MeshColors == null || m_MeshColors.Length != m_Mesh.vertexCount) {
			m_MeshColors = new Color[m_Mesh.vertexCount];
		}

		UpdateColors ();
		m_Mesh.RecalculateBounds();
		
		// add material to mesh renderer:
		// Check for Original Material first, because it might have been built from a bundle asset instead. 
		if (checkForOriginalMaterial) {
			CheckForOriginalMaterial();
		}
		UpdateMaterial();
	}

	protected virtual void PreBuild()
	{
		if (m_AtlasData != null) {
			if (!m_AtlasData.Sprites.Contains(m_CurrentSprite) && m_AtlasData.Sprites.Count > 0) {
				m_CurrentSprite = m_AtlasData.Sprites[0];
			}
			m_CurrentSpriteData = Resolution.SpriteDataList [m_CurrentSprite];
		}
	}

	protected virtual void UpdateMaterial()
	{
		MeshRenderer meshRenderer = this.MeshRenderer;

		if (meshRenderer.sharedMaterial == null) {
			meshRenderer.sharedMaterial = GetMaterial(m_CurrentSpriteData.material);
		}
		if (meshRenderer.sharedMaterial != GetMaterial(m_CurrentSpriteData.material)) {
			if (Application.isPlaying) {
				if (m_UsingOriginalMaterial) {
					meshRenderer.sharedMaterial = GetMaterial(m_CurrentSpriteData.material);
				}
				else if (GetMaterial(m_CurrentSpriteData.material) != null && meshRenderer.sharedMaterial.mainTexture != m_CurrentMaterial.mainTexture && meshRenderer.sharedMaterial != null) {
					if (SourceBundle == null) {
						meshRenderer.material.mainTexture = m_CurrentMaterial.mainTexture;
					}
					else { // Want to access mainTexture at runtime without slow-downs
						meshRenderer.sharedMaterial.mainTexture = m_CurrentMaterial.mainTexture;
					}
				}
			}
			else {
				if (m_UsingOriginalMaterial) {
					meshRenderer.sharedMaterial = m_CurrentMaterial;
				}
				else if (meshRenderer.sharedMaterial != null && m_CurrentMaterial != null) {
					meshRenderer.sharedMaterial.mainTexture = m_CurrentMaterial.mainTexture;
				}
			}
		}
	}

	/**
	 * \brief Sets the color of each vertex to the sprite color.
	 */
	protected virtual void UpdateColors()
	{
		if (m_Mesh != null && m_MeshColors != null) {
			for (int i = 0; i < m_MeshColors.Length; i++) {
				m_MeshColors[i] = m_Color;
			}
			m_Mesh.colors = m_MeshColors;
		}
	}
	
	/**
	 * \brief Sets the Alpha Value for this AlriLix.
	 */
	protected virtual void SetAlpha(float alpha)
	{
		if (Application.isPlaying) {
			m_Color.a = alpha;
			UpdateColors();
		}
	}
#endregion
	
#region Helper Methods for Loading
	/**
	 * \brief Loads the material at the given path, from Resources or from the source bundle, and caches it.
	 */
	protected Material GetMaterial(string resourcesPath)
	{
		if (SourceBundle == null) {
			if (m_CurrentMaterialPath != resourcesPath) {
				m_CurrentMaterialPath = resourcesPath;
				m_CurrentMaterial = Resources.Load<Material>(resourcesPath);
			}
		}
		else {
			string assetName = Path.GetFileNameWithoutExtension(resourcesPath);
			if (m_CurrentMaterialPath != resourcesPath) {
				m_CurrentMaterialPath = resourcesPath;
				m_CurrentMaterial = SourceBundle.LoadAsset<Material>(assetName);
				Shader shader = FindShader(m_CurrentMaterial.shader.name);
				if (shader != null) {
					m_CurrentMaterial.shader = shader;
				}
			}
		}
		return m_CurrentMaterial;
	}

	/**
	 * \brief Returns whether the current material stored by this sprite is the same as the one defined by the atlas. 
	 * 
	 * @returns Whether the material which is being rendered by this Sprite is the material defined in the material. Returns false, if not, or can't tell.   
	 */
	protected virtual bool IsCurrentMaterialOriginal()
	{
		return (GetComponent<Renderer>().sharedMaterial == GetMaterial(GetResolution(true).SpriteDataList[m_CurrentSprite].material));
	}
	#endregion
	#region Helpful Fixes For Screen Resolution on certain platforms
	
	/// <summary>
	/// Returns an existing Shader, caching the lookup by name.
	/// </summary>

	private static Shader FindShader (string name)
	{
		if (!ShaderMap.ContainsKey(name)) {
			Shader newShader = Shader.Find(name);
			if (newShader != null) {
				ShaderMap.Add(name, newShader);
			}
		}
		Shader shader;
		ShaderMap.TryGetValue(name, out shader);
		return shader;
	}
	#endregion
}
