using UnityEngine;

/// <summary>
/// Scale an object to fill the screen
/// </summary>
public class ScaleToScreen : MonoBehaviour
{
	[SerializeField] private string m_CameraName = "MainCamera";
	/// INTERFACE

	//-------------------------------------------------------------------------
	private void Awake()
	{
		Camera camera = CameraManager.Instance[m_CameraName];

		if(camera != null)
		{
			// Matches the orthographic view in world units. For example, size 5 and aspect 1.5
			// give 15 x 10, so a unit-sized object fills the screen.
			transform.localScale = new Vector3(camera.aspect * camera.orthographicSize * 2, camera.orthographicSize * 2, 1);
		}
	}
}
