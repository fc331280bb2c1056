using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A view opened over another one. It shows the blurred picture of the view below that it is given
/// ("BlurryBackground"), can move the scene below ("Scene_Object") out of the way while it covers it,
/// outlines its title text, and closes on its close button.
/// </summary>
public class PopupView : View
{
	#region Constants

	public const string BLURRY_BACKGROUND_PARAM_KEY = "BlurryBackground";
	public const string SCENE_OBJECT_PARAM_KEY = "Scene_Object";

	protected const string CLOSE_ACTION_KEY = "CLOSE";

	private const string MAIN_TEXTURE_PROPERTY = "_MainTex";

	// How far the scene below is moved while the popup covers it
	private static readonly Vector3 SCENE_OUT_OFFSET = new Vector3(0f, 100000f, 0f);

	#endregion

	#region Variables

	[Header("Background")]
	[SerializeField]
	protected Renderer m_BlurryBackground;

	[Header("Title")]
	[SerializeField]
	protected TextMesh m_OutlineText;

	[SerializeField]
	protected Renderer m_OutlineRenderer;

	[Header("Buttons")]
	[SerializeField]
	protected UIButton m_CloseButton;

	protected GameObject m_SceneObject;

	private bool m_IsSceneMovedOut = false;
	private Vector3 m_SceneObjectPosition;

	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();

		if (m_CloseButton != null)
		{
			m_CloseButton.ButtonFiredResponse += OnCloseButtonFired;
		}
	}

	protected override void OnDestroy()
	{
		// Never leave the scene below out of sight
		MoveSceneOut(false);

		if (m_CloseButton != null)
		{
			m_CloseButton.ButtonFiredResponse -= OnCloseButtonFired;
		}

		base.OnDestroy();
	}

	#endregion

	#region View overrides

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		if (parameters.ContainsKey(SCENE_OBJECT_PARAM_KEY))
		{
			m_SceneObject = parameters[SCENE_OBJECT_PARAM_KEY] as GameObject;
		}

		if (m_BlurryBackground != null && parameters.ContainsKey(BLURRY_BACKGROUND_PARAM_KEY))
		{
			Texture2D blurryTexture = parameters[BLURRY_BACKGROUND_PARAM_KEY] as Texture2D;

			if (blurryTexture != null)
			{
				m_BlurryBackground.material.SetTexture(MAIN_TEXTURE_PROPERTY, blurryTexture);
			}
		}
	}

	protected override void OnViewOpened()
	{
		base.OnViewOpened();

		StartCoroutine(SetupOutline());
	}

	#endregion

	#region Protected functions

	/// <summary>
	/// Outlines the title once its text is set; subclasses set m_OutlineText's text and then call this.
	/// </summary>
	protected virtual IEnumerator SetupOutline()
	{
		// Let the text mesh take its new text before the outline follows it
		yield return null;

		if (m_OutlineRenderer != null)
		{
			m_OutlineRenderer.enabled = m_OutlineText != null && !string.IsNullOrEmpty(m_OutlineText.text);
		}
	}

	/// <summary>
	/// Moves the scene below out of sight while the popup covers it, or back in place.
	/// </summary>
	protected void MoveSceneOut(bool moveOut)
	{
		if (m_SceneObject == null || moveOut == m_IsSceneMovedOut)
		{
			return;
		}

		if (moveOut)
		{
			m_SceneObjectPosition = m_SceneObject.transform.position;
			m_SceneObject.transform.position = m_SceneObjectPosition + SCENE_OUT_OFFSET;
		}
		else
		{
			m_SceneObject.transform.position = m_SceneObjectPosition;
		}

		m_IsSceneMovedOut = moveOut;
	}

	protected virtual void OnCloseButtonFired()
	{
		FlowManager.Instance.TriggerAction(CLOSE_ACTION_KEY, null, null, LoadSceneMode.Additive);
	}

	#endregion
}
