using System.Collections.Generic;
using UnityEngine;

using INT = System.Int32;
using BOOL = System.Boolean;
using FLOAT = System.Single;
using STRING = System.String;

/// <summary>
/// Runs in edit mode too, so Start re-parents children inside the editor as well.
/// </summary>
[ExecuteInEditMode]
public class TruckLayoutBehaviour : MonoBehaviour {
	//===================================================
	// Constants
	//===================================================
	private static FLOAT MIN_WIDESCREEN_ASPECT_RATIO = 1.5F;

	[System.Serializable] public struct sLayoutBehaviour {
		public BOOL m_IsVisible;
		public Transform m_Anchor;

		/// <summary>
		/// A struct constructor must assign every field, so the anchor is set to null explicitly.
		/// Values saved in the inspector replace these defaults.
		/// </summary>
		public sLayoutBehaviour(BOOL isVisible) {
			m_IsVisible = isVisible;
			m_Anchor = null;
		}
	}

	//===================================================
	// Properties
	//===================================================
	[SerializeField] private BOOL m_PreserveScale;
	[SerializeField] private sLayoutBehaviour m_Standard = new sLayoutBehaviour(true);
	[SerializeField] private sLayoutBehaviour m_Widescreen = new sLayoutBehaviour(true);
	
	//===================================================
	// Variables
	//===================================================
	private List<Transform> m_ChildTransforms;
	
	//===================================================
	// MonoBehaviour Methods
	//===================================================
	public void Start() {
		Initialize();
	}

	//===================================================
	// Methods
	//===================================================
	/// <summary>
	/// Use the current screen resolution to determine the layout to use for this behaviour.
	/// </summary>
	public void Initialize() {
		// 1920x1080 gives 1.78 and uses the widescreen layout. 1024x768 gives 1.33, and 960x640
		// gives exactly 1.5; both use standard, because the test is strictly greater.
		Initialize((FLOAT)Screen.width / (FLOAT)Screen.height > MIN_WIDESCREEN_ASPECT_RATIO);
	}

	/// <summary>
	/// Use the given value to determine if the widescreen layout should be used.
	/// </summary>
	/// <param name="isWidescreen">If set to <c>true</c> use the widescreen layout.</param>
	public void Initialize(BOOL isWidescreen) {
		Reposition(isWidescreen ? m_Widescreen : m_Standard);
	}

	/// <summary>
	/// Reposition child objects based on the given layout
	/// </summary>
	private void Reposition(sLayoutBehaviour layout) {
		// The child set is gathered only on the first call and then reused. Re-parenting moves
		// children between anchors, so gathering again would find them under the new anchor.
		// Children added later are never moved.
		if(m_ChildTransforms == null) {
			m_ChildTransforms = new List<Transform>();
			// Takes the standard anchor's children, or this object's own children when there is no
			// standard anchor, plus the widescreen anchor's children.
			if(m_Standard.m_Anchor != null) {
				for(INT i = 0; i < m_Standard.m_Anchor.childCount; i++) {
					m_ChildTransforms.Add(m_Standard.m_Anchor.GetChild(i));
				}
			}
			else {
				for(INT i = 0; i < transform.childCount; i++) {
					m_ChildTransforms.Add(transform.GetChild(i));
				}
			}

			if(m_Widescreen.m_Anchor != null) {
				for(INT i = 0; i < m_Widescreen.m_Anchor.childCount; i++) {
					m_ChildTransforms.Add(m_Widescreen.m_Anchor.GetChild(i));
				}
			}
		}

		// Hide the child assets before potentially re-parenting.
		for(INT i = 0; i < m_ChildTransforms.Count; i++) {
			m_ChildTransforms[i].gameObject.SetActive(layout.m_IsVisible);
		}

		// Re-parent the child assets to their new anchor.
		if(layout.m_Anchor != null) {
			for(INT i = 0; i < m_ChildTransforms.Count; i++) {
				// Setting parent keeps the world transform, so local position and rotation are
				// reset to sit exactly on the anchor.
				m_ChildTransforms[i].parent = layout.m_Anchor;
				m_ChildTransforms[i].localPosition = Vector3.zero;
				m_ChildTransforms[i].localEulerAngles = Vector3.zero;
				if(!m_PreserveScale) {
					m_ChildTransforms[i].localScale = Vector3.one;
				}
			}
		}
	}
}
