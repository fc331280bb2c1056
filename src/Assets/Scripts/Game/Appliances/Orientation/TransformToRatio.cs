/*
 * Sets this object's local position and scale on Awake from the first configured entry whose
 * screen size falls in the same aspect-ratio bucket as the current screen. A 19.5:9 screen with no
 * entry of its own falls back to a 16:9 entry, and with no match at all the transform is left as
 * authored.
 */
using System.Collections.Generic;

using UnityEngine;


public class TransformToRatio : MonoBehaviour 
{
	public enum eScreenRatio
	{
		iPhone_16_9,
		iPhone_3_2,
		iPad_4_3,
		iPhoneX_Landscape
	}
	
	[SerializeField]
	List<sRatioValues> m_RatioTransforms = new List<sRatioValues>();
	
	[System.Serializable]
	public struct sRatioValues
	{
		/// <summary>
		/// Only the ratio of this size matters, and each component is truncated to int before it is
		/// classified.
		/// </summary>
		public Vector2 m_ScreenSize;
		public Vector3 m_LocalPosition;
		public Vector3 m_LocalScale;
	}
	
	void Awake ()
	{
		// From current device ratio, 
		eScreenRatio deviceRatio = ScreenRatio ();
		
		// search the list for local scale and local position data
		
		int idxFound = m_RatioTransforms.FindIndex (x => GetClosestScreenRatio ((int)x.m_ScreenSize.x, (int)x.m_ScreenSize.y) == deviceRatio);
		if( idxFound == -1 && deviceRatio == eScreenRatio.iPhoneX_Landscape )
			idxFound = m_RatioTransforms.FindIndex (x => GetClosestScreenRatio ((int)x.m_ScreenSize.x, (int)x.m_ScreenSize.y) == eScreenRatio.iPhone_16_9);

		if( idxFound != -1 )
		{
			// Make decision here what settings to use, from what screen ratio
			
			transform.localPosition = m_RatioTransforms [idxFound].m_LocalPosition;
			transform.localScale = m_RatioTransforms [idxFound].m_LocalScale;
		}
	}
	
	public static eScreenRatio ScreenRatio ()
	{
		return GetClosestScreenRatio (Screen.width, Screen.height);
	}

	public static eScreenRatio GetClosestScreenRatio (int width, int height)
	{
		float w_h_aspect = (float)width / (float)height;
		// Width over height picks the nearest of four ratios: 2436x1125 gives about 2.17, nearest
		// 19.5/9. From the second test on, ties go to the wider ratio.
		if (Mathf.Abs(w_h_aspect - 19.5f/9.0f) < Mathf.Abs(w_h_aspect - 16.0f/9.0f))
			return eScreenRatio.iPhoneX_Landscape;
		else if (Mathf.Abs(w_h_aspect - 16.0f/9.0f) <= Mathf.Abs(w_h_aspect - 3.0f/2.0f))
			return eScreenRatio.iPhone_16_9;
		else if (Mathf.Abs(w_h_aspect - 3.0f/2.0f) <= Mathf.Abs(w_h_aspect - 4.0f/3.0f))
			return eScreenRatio.iPhone_3_2;
		else
			return eScreenRatio.iPad_4_3;
	}
}
