/*
 * Moves a camera anchor to a set world position whenever the selected treat type changes, in edit
 * mode as well as play mode. Update compares m_CurrentType with the last applied type and, on a
 * change, lets the first matching entry in m_TreatPositions reposition the anchor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FocusCameraOnTreat : MonoBehaviour 
{
	[System.Serializable]
	private struct sTreatPosition
	{
		[TypeSafeEnumAttribute(typeof(eTreatType))]
		[SerializeField] private string m_TreatType;
		[SerializeField] private Vector3 m_Position;
		
		public bool Reposition(eTreatType type, Transform cameraAnchor)
		{
			if (m_TreatType == (string)type)
			{			
				cameraAnchor.transform.position = m_Position;
				return true;
			}
			
			return false;
		}
	}
	
	[SerializeField] private Transform m_CameraAnchor;
	[SerializeField] private List<sTreatPosition> m_TreatPositions = new List<sTreatPosition>();
	
	[TypeSafeEnumAttribute(typeof(eTreatType))]
	[SerializeField] private string m_CurrentType = eTreatType.REGULAR.ToString();
	/// <summary>
	/// Starts at NONE, so the first Update applies the serialized type.
	/// </summary>
	private eTreatType m_LastType = eTreatType.NONE;
	
	private void Update()
	{
		if (m_CurrentType != (string)m_LastType)
		{
			for (int i = 0; i < m_TreatPositions.Count; i++)
			{
				if (m_TreatPositions[i].Reposition((eTreatType)m_CurrentType, m_CameraAnchor))
				{
					// The first match wins, so later entries for the same type are ignored.
					break;
				}
			}
			
			// Recorded even when no entry matched, so the search is not repeated every frame.
			m_LastType = (eTreatType)m_CurrentType;
		}
	}
}
