using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Renders m_ScreenshotObject into m_RenderCamera's target texture and shows it on
/// m_EatingRenderer. It then bites the image away row by row, starting from Awake or the context
/// menu.
/// </summary>
public class EatingTest : MonoBehaviour
{
	[Header("Food")]
	[SerializeField] private Camera m_RenderCamera = null;
	[SerializeField] private GameObject m_ScreenshotObject = null;
	[SerializeField] [Header("Eating")] private EatingCanvas m_EatingCanvas = null;
	[SerializeField] private Renderer m_EatingRenderer = null;
	[SerializeField] private TelraTia.Drawing.CanvasEvaluation m_EatingCanvasEvaluation = null;
	[SerializeField] private float m_DelayBetweenBites = 0.25f;
	[SerializeField] private float m_NextBiteHeightDistance = 30.0f;

	private void Awake()
	{
		this.BeginEatingSequence();
	}

	[ContextMenu("Begin Eating Sequence")]
	public void BeginEatingSequence()
	{
		this.StartCoroutine(this.EatingSequence());
	}

	private System.Collections.IEnumerator EatingSequence()
	{
		// Nothing happens if any reference is missing or the camera has no target texture.
		if (m_RenderCamera != null &&
			m_RenderCamera.targetTexture != null &&
			m_ScreenshotObject != null &&
			m_EatingRenderer != null &&
			m_EatingCanvasEvaluation != null &&
			m_EatingCanvas != null)
		{
			m_EatingCanvas.Clear();
			m_EatingCanvasEvaluation.Reset();

			// Calculate camera's orthographic size based on screenshot boundaries
			m_RenderCamera.enabled = true;
			m_ScreenshotObject.SetActive(true);
			m_EatingRenderer.gameObject.SetActive(false);
			Bounds screenshotObjectBounds = this.GetBounds(m_ScreenshotObject.GetComponentsInChildren<Renderer>());
			m_RenderCamera.transform.position = screenshotObjectBounds.center + new Vector3(0.0f, 0.0f, -1.0f);
			// Frames the object's bounds: size is half the height and aspect is width over height.
			// Bounds of 200 by 100 give size 50 and aspect 2; zero height gives an infinite or NaN
			// aspect.
			m_RenderCamera.orthographicSize = screenshotObjectBounds.size.y * 0.5f;
			m_RenderCamera.aspect = screenshotObjectBounds.size.x / screenshotObjectBounds.size.y;

			// Wait for end of frame since unity's default actions haven't began running yet when the screenshot object turns on.
			// Waiting for one frame will allow all scripts, animations, etc to initialize to the correct state
			// before we render the screeshot object to the eating object
			yield return new WaitForEndOfFrame();

			// Render screenshot object to eating object
			m_EatingRenderer.transform.localScale = new Vector3(m_RenderCamera.orthographicSize * 2.0f * m_RenderCamera.aspect, m_RenderCamera.orthographicSize * 2.0f, 1.0f);
			m_EatingCanvas.transform.position = new Vector3(m_RenderCamera.transform.position.x, m_RenderCamera.transform.position.y, m_EatingCanvas.transform.position.z);
			// The scale above equals the framed view, (200, 100, 1) in the example, so the texture
			// is not stretched. Disabling the camera stops further renders into it.
			m_RenderCamera.enabled = false;

			// Set up Eating canvas
			m_EatingCanvas.gameObject.SetActive(true);
			m_ScreenshotObject.gameObject.SetActive(false);
			m_EatingRenderer.gameObject.SetActive(true);
			BoxCollider2D collider = m_EatingCanvas.GetComponent<BoxCollider2D>();
			if (collider == null)
			{
				collider = m_EatingCanvas.gameObject.AddComponent<BoxCollider2D>();
			}
			// The collider covers the whole image, so touches anywhere on it reach the canvas.
			collider.size = m_EatingRenderer.transform.localScale;
			m_EatingCanvas.EnableBrushRotation(true);
			m_EatingCanvasEvaluation.GenerateDynamicCheckpoints(m_EatingCanvas.gameObject);

			// Begin eating!
			yield return this.BeginEating();
		}
	}

	private System.Collections.IEnumerator BeginEating()
	{
		// Waiting one frame lets the renderer bounds reflect the new scale and activation.
		yield return null;
		if (m_EatingRenderer != null)
		{
			Vector3 topLeft = new Vector3(m_EatingRenderer.bounds.min.x, m_EatingRenderer.bounds.max.y, m_EatingRenderer.bounds.center.z);
			Vector3 bottomRight = new Vector3(m_EatingRenderer.bounds.max.x, m_EatingRenderer.bounds.min.y, m_EatingRenderer.bounds.center.z);

			Vector3 cursor = topLeft;
			// One full-width bite per row, from the top edge down by m_NextBiteHeightDistance.
			// Height 100 with step 30 bites at 0, 30, 60 and 90 below the top, about one second at
			// a 0.25 s delay.
			while (cursor.y > bottomRight.y)
			{
				yield return new WaitForSeconds(m_DelayBetweenBites);

				m_EatingCanvas.Eat(cursor, new Vector3(bottomRight.x, cursor.y, cursor.z));
				cursor.y -= m_NextBiteHeightDistance;
			}

			m_EatingCanvas.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Gets the bounds of the renders given, skipping particle systems
	/// </summary>
	/// <returns>The bounds.</returns>
	/// <param name="renderers">Renderers.</param>
	private Bounds GetBounds(Renderer[] renderers)
	{
		// A unit box at the origin is returned when there is no non-particle renderer. Otherwise
		// the first such bounds grow to include the rest.
		Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		bool firstFound = true;
		foreach (var renderer in renderers)
		{
			if (!(renderer is ParticleSystemRenderer))
			{
				if (firstFound)
				{
					firstFound = false;
					bounds = renderer.bounds;
				}
				else
				{
					bounds.Encapsulate(renderer.bounds);
				}
			}
		}

		return bounds;
	}
}
