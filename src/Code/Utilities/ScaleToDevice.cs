/*
 * In Awake, scales the object by m_ScaleRatio once if the hardware device type matches any listed
 * type.
 */
using UnityEngine;

public class ScaleToDevice : MonoBehaviour
{
	public DeviceType[] m_DeviceTypes;
	public float m_ScaleRatio = 1;

	//-------------------------------------------------------------------------
	void Awake()
	{
		foreach(DeviceType type in m_DeviceTypes)
		{
			if(HardwareManager.Instance.HardwareDeviceType == type)
			{
				transform.localScale *= m_ScaleRatio;
				// Stops at the first match, so duplicate entries cannot scale twice.
				break;
			}
		}
	}
}
