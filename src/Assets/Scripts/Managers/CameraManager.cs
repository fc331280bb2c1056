/*
 * A scene-persistent singleton that creates a main camera and a GUI camera from Resources prefabs
 * and keeps a name-to-camera registry. Instance calls Init, which builds a GameObject with this
 * component when none exists, and adding the component runs Awake to set the static instance and
 * spawn both cameras. Other code can add or remove cameras by name and look them up through the
 * indexer. OnDestroy clears the static reference only for the live instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour 
{
	#region Constants
	const string MAIN_CAMERA_PATH = "Prefabs/Cameras/MainCamera";
	const string GUI_CAMERA_PATH  = "Prefabs/Cameras/GUICamera";
	#endregion

	#region Singleton
	private static CameraManager m_Instance;
	public static bool IsInstanceNull { get { return m_Instance == null; } }

	public static CameraManager Instance {
		get {
			Init();

			return m_Instance;
		}
	}
	#endregion

	#region Members
	UnityEngine.Camera m_MainCamera;
	Dictionary<string, UnityEngine.Camera> m_Cameras = new Dictionary<string, UnityEngine.Camera>();
	#endregion

	#region Accessors
	public UnityEngine.Camera this[string key]
	{
		get 
		{
			UnityEngine.Camera cam;
			// Unity's overloaded == also treats a destroyed camera as null, so stale entries log
			// too; the result can still be null, so callers must check it.
			if ( !m_Cameras.TryGetValue(key, out cam) || cam == null ) {
				Debug.LogError("Camera is not registered");
			}
			return cam;
		}
	}
	public UnityEngine.Camera MainCamera 
	{
		get { return m_MainCamera; }
	}

	public UnityEngine.Camera GUICamera 
	{
		// Reads the registry each time, so after UnregisterCamera("GUICamera") this returns null
		// and logs an error.
		get { return this["GUICamera"]; }
	}
	#endregion
	
	#region Unity flow
	// Use this for initialization
	protected void Awake () 
	{
		// Similar to Singleton<T>, but has a different parent object for cleanlines and different resource file names
		if( m_Instance != null )
		{
			// A second CameraManager stays alive but loads no cameras and never becomes the
			// instance.
			Debug.LogWarning("CameraManager has already been initialized.");
			return;
		}

		m_Instance = this;

		// Load the main camera prefab
		Vector3 pos;
		GameObject mainCameraPrefab = Resources.Load(MAIN_CAMERA_PATH, typeof(GameObject)) as GameObject;
		Transform prefabTransform = mainCameraPrefab.transform;
		// Takes the prefab's world x and y with its local z; for a root prefab at (0, 1, -10) both
		// give (0, 1, -10).
		pos = new Vector3(prefabTransform.position.x, prefabTransform.position.y, prefabTransform.localPosition.z);

		// Create the main camera from the prefab
		m_MainCamera = GameObject.Instantiate(mainCameraPrefab).gameObject.GetComponent<UnityEngine.Camera>();
		m_MainCamera.transform.localPosition = pos;
		// GUICamera depends on these fixed keys, and RegisterCamera rejects them later.
		m_Cameras.Add("MainCamera", m_MainCamera);
		GameObject.DontDestroyOnLoad( m_MainCamera );
		
		// Load the GUI camera prefab
		GameObject GUICameraPrefab =  Resources.Load(GUI_CAMERA_PATH, typeof(GameObject)) as GameObject;
		prefabTransform = GUICameraPrefab.transform;
		pos = new Vector3(prefabTransform.position.x, prefabTransform.position.y, prefabTransform.localPosition.z);
		
		// Create the GUI camera from the prefab
		UnityEngine.Camera guiCamera = GameObject.Instantiate(GUICameraPrefab).gameObject.GetComponent<UnityEngine.Camera>();
		guiCamera.transform.localPosition = pos;
		m_Cameras.Add("GUICamera", guiCamera);
		GameObject.DontDestroyOnLoad( guiCamera );
	}
	
	// Clean up singleton
	protected void OnDestroy()
	{
		// Keeps a rejected duplicate's destruction from clearing the live instance.
		if ( m_Instance == this )
			m_Instance = null;
	}
	#endregion

	#region Main funcs
	public static void Init() 
	{
		// Create CameraManager game object if it's not present in the scene
		if ( m_Instance == null )
		{ 
			GameObject instanceObj = new GameObject("CameraManager");
			instanceObj.AddComponent<CameraManager>();
			GameObject.DontDestroyOnLoad( instanceObj );
		}
	}
	
	public void RegisterCamera(string cameraName, UnityEngine.Camera cam)
	{
		if ( m_Cameras.ContainsKey(cameraName) ) {
			Debug.LogError("Camera with this name already exists!");
			return;
		}
		
		m_Cameras.Add(cameraName, cam);
	}
	
	public void UnregisterCamera(string cameraName)
	{
		if ( !m_Cameras.ContainsKey(cameraName) ) {
			Debug.LogWarning("Camera already removed!");
			return;
		}
		
		// Removes only the entry; the camera object is not destroyed, and MainCamera still returns
		// its field.
		m_Cameras.Remove(cameraName);
	}
	#endregion
}
