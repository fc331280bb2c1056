/*
 * Moves an object from its starting position by the offset of the entry whose width/height ratio
 * is closest to the camera's aspect. Awake stores the start position and Start runs Refresh once.
 * Refresh uses the CameraManager main camera when none is set, and does nothing without a
 * CameraManager instance.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class RepositionToAspectRatio : MonoBehaviour
{
	[SerializeField] protected RepositionInfo[] m_RepositionInfo;
	[SerializeField] protected Camera m_Camera;

	//-------------------------------------------------------------------------
	[Serializable]
	public struct RepositionInfo
	{
		public Vector2 ScreenSize;
		public Vector3 Offset;

		/// <summary>
		/// The ratio is cached lazily, and IsInit is true only when it is positive.
		/// </summary>
		private float m_DecimalRatio;

		//---------------------------------------------------------------------
		public void CalcRatio()
		{
			// Example: 1920 × 1080 gives about 1.778.
			m_DecimalRatio = ScreenSize.x / ScreenSize.y;
		}

		//---------------------------------------------------------------------
		public bool IsInit
		{
			get { return m_DecimalRatio > 0.0f; }
		}

		//---------------------------------------------------------------------
		public float Ratio
		{
			get { return m_DecimalRatio; }
		}
	}

	private Vector3 m_InitialPosition;

	//-------------------------------------------------------------------------
	private void Awake()
	{
		m_InitialPosition = transform.position;
	}

	//-------------------------------------------------------------------------
	private void Start()
	{
		Refresh();
	}

	//-------------------------------------------------------------------------
	private void Refresh()
	{
		if(CameraManager.IsInstanceNull)
		{
			return;
		}

		// Find the camera if one wasn't set
		if(m_Camera == null)
		{
			m_Camera = CameraManager.Instance.MainCamera;
		}

		if(m_RepositionInfo.Length > 0)
		{
			// Find the info that contains the closest decimal ratio to the view size
			float ratio = m_Camera.aspect;
			int bestInfoIndex = -1;
			for(int i = 0; i < m_RepositionInfo.Length; i++)
			{
				// Ensure that the ratio is initialized
				if(!m_RepositionInfo[i].IsInit)
				{
					// Indexing the struct array updates the element in place, so the cached ratio
					// is kept.
					m_RepositionInfo[i].CalcRatio();
				}

				// Strict less-than keeps the earliest entry on ties. Example: aspect 1.6 against
				// 1.333 and 1.778 gives differences 0.267 and 0.178, so the second wins.
				if(bestInfoIndex < 0 || Mathf.Abs(ratio - m_RepositionInfo[i].Ratio) < Mathf.Abs(ratio - m_RepositionInfo[bestInfoIndex].Ratio))
				{
					bestInfoIndex = i;
				}
			}

			// Use the ratio to reposition
			if(bestInfoIndex >= 0)
			{
				// Adds to the stored initial position, not the current one, so offsets do not
				// accumulate.
				transform.position = m_InitialPosition + m_RepositionInfo[bestInfoIndex].Offset;
			}
		}
	}
}
