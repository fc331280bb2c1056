using System.Collections.Generic;

/// <summary>
/// A static helper class to aid in tiered optimizations.
/// </summary>
public static class TieredOptimizationHelper
{
	public const string DEVICE_TIER = "DeviceTier";
	
	/// <summary>
	/// Gets the device class.
	/// </summary>
	/// <returns>The device class.</returns>
	public static eDeviceClass GetDeviceClass()
	{
		// The lower threshold is checked first, so a device at or below both is LOW_END.
		if(HardwareManager.Instance.IsWorstOrEqualtInMemoryThen(DeviceType.iPad1Gen))
		{
			return eDeviceClass.LOW_END;
		}
		else if(HardwareManager.Instance.IsWorstOrEqualtInMemoryThen(DeviceType.iPhone4))
		{
			return eDeviceClass.MID_END;
		}
		
		return eDeviceClass.HIGH_END;
	}
	
	/// <summary>
	/// Optimizes the specified object based on device during the specified function.
	/// </summary>
	/// <param name="obj">Object.</param>
	public static void Optimize(this ITieredOptimization obj)
	{
		switch(GetDeviceClass())
		{
		case eDeviceClass.MID_END: obj.MidEndOptimization(); break;
		case eDeviceClass.LOW_END: obj.LowEndOptimization(); break;
		case eDeviceClass.HIGH_END: obj.HighEndOptimization(); break;
		}
	}
	
	/// <summary>
	/// Searches outward from target, one step at a time, trying the higher class before the lower
	/// at each distance. Target itself is never returned unless it is LOW_END by fallback. Example:
	/// target MID_END with {LOW_END, HIGH_END} available returns HIGH_END.
	/// </summary>
	public static eDeviceClass GetNextBestDeviceClass(IList<eDeviceClass> availableDeviceClasses, eDeviceClass target)
	{
		int numValues = System.Enum.GetNames(typeof(eDeviceClass)).Length;
		int higherRes = 0;
		int lowerRes = 0;
		
		for(int i = 1; i < numValues; ++i)
		{
			higherRes = (int)target + i;
			if(higherRes < numValues && availableDeviceClasses.Contains((eDeviceClass)higherRes))
			{
				return (eDeviceClass)higherRes;
			}
			
			lowerRes = (int)target - i;
			if(lowerRes < numValues && availableDeviceClasses.Contains((eDeviceClass)lowerRes))
			{
				return (eDeviceClass)lowerRes;
			}
		}
		
		// The fallback when no other listed class is found.
		return eDeviceClass.LOW_END;
	}
	
	/// <summary>
	/// Represents ranged quality of device design
	/// </summary>
	[System.Serializable]
	public enum eDeviceClass
	{
		LOW_END,
		MID_END,
		HIGH_END	
	}
}
