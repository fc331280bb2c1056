/*
 * Keeps an info button just to the right of the more-apps button, and never left of a set limit.
 * Awake subscribes to the more-apps manager's opening callback. That callback looks up the
 * more-apps button and its renderer, then unsubscribes itself. Once a renderer is known, Update
 * moves the button every frame, and OnDestroy removes the subscription if the manager still
 * exists.
 */
using UnityEngine;

/// <summary>
/// Button that appears in CustomMenu
/// </summary>
public class CustomInfoMenuButton : ActionUIButton
{
	private const string GO_TO_INFO_MENU_ACTION = "GO_TO_INFO_MENU";
	[SerializeField] private float m_XOffsetFromMoreApps;
	[SerializeField] private Transform m_LeftLimit;
	[SerializeField] private Renderer m_InfoButtonAsset;

	private MoreAppsButton m_MoreAppsButton;
	private Renderer m_MoreAppsButtonAsset;

	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// If info button asset was not set explicitly through the editor, 
		// attempt to grab the asset from the parent game object
		if(m_InfoButtonAsset == null)
		{
			m_InfoButtonAsset = gameObject.GetComponentInChildren<Renderer>();
		}

		MoreAppsManager.Instance.moreAppsOpeningCallback += OnMoreAppsOpenedCallback;
	}

	//-------------------------------------------------------------------------
	private void Update()
	{
		if(m_MoreAppsButton != null && m_MoreAppsButtonAsset == null)
		{
			// The callback reads the Renderer on the more-apps button itself; if that is null,
			// this falls back to searching its children.
			m_MoreAppsButtonAsset = m_MoreAppsButton.GetComponentInChildren<Renderer>();
		}

		if(m_MoreAppsButtonAsset != null)
		{
			Vector3 position = transform.position;

			position.x = m_MoreAppsButtonAsset.bounds.max.x + m_XOffsetFromMoreApps;
			if(m_InfoButtonAsset != null)
			{
				// Adds the distance from the info renderer's left bound to its pivot, so the left
				// edge lands at the offset. Example: more-apps max x 100, offset 10, pivot 5, min
				// -15 gives 110 + 20 = 130, which puts the left edge at 110.
				position.x += m_InfoButtonAsset.transform.position.x - m_InfoButtonAsset.bounds.min.x;
			}

			// Set the left most point for this button
			if(position.x < m_LeftLimit.position.x)
			{
				position.x = m_LeftLimit.position.x;
			}

			transform.position = position;
		}
	}

	/// OVERIDES

	//-------------------------------------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(!MoreAppsManager.IsInstanceNull)
		{
			MoreAppsManager.Instance.moreAppsOpeningCallback -= OnMoreAppsOpenedCallback;
		}
	}

	/// CALLBACKS

	//-------------------------------------------------------------------------
	private void OnMoreAppsOpenedCallback()
	{
		m_MoreAppsButton = MoreAppsManager.Instance.GetComponentInChildren<MoreAppsButton>();
		if(m_MoreAppsButton != null)
		{
			m_MoreAppsButtonAsset = m_MoreAppsButton.GetComponent<Renderer>();
		}

		// Unsubscribing here means the lookup runs only on the first opening.
		MoreAppsManager.Instance.moreAppsOpeningCallback -= OnMoreAppsOpenedCallback;
	}
}
