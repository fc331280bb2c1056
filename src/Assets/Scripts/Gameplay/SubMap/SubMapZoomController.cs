/*
 * Provides a coroutine that eases the main camera's orthographic size from its current value to a
 * target, one step per frame, and then runs an optional callback. The constants give the usual
 * sizes and the duration.
 */
using UnityEngine;
using System.Collections;
using System;

public class SubMapZoomController
{
    #region Const

    public const float NO_ZOOM_SIZE = 384f;
    public const float ZOOMED_IN_SIZE = 353f;
    public const float ZOOMED_OUT_SIZE = 415f;
    public const float ZOOM_TIME = 0.75f;

    #endregion

    // For easing the orthographic size 
    #region Coroutine

	public static IEnumerator ZoomCamera(float targetOrthographicSize, Action onDone = null)
	{
	    float startSize = CameraManager.Instance.MainCamera.orthographicSize;
	    float currentSize = CameraManager.Instance.MainCamera.orthographicSize;
	    float currentTime = 0f;
	    
	    // Each pass turns elapsed time into a ratio (0.375s of 0.75s gives 0.5 before easing) and
	    // lerps from the starting size. The loop ends only once that lerp equals the target.
	    while(currentSize != targetOrthographicSize)
	    {
	        float easedRatio = InterpolationAnimation.GetInterpolationRatio(0f, ZOOM_TIME, currentTime/ZOOM_TIME, InterpolationAnimation.EaseInOutType.QuadEaseOut);
	        currentSize = Mathf.Lerp(startSize, targetOrthographicSize, easedRatio);

            CameraManager.Instance.MainCamera.orthographicSize = currentSize;
	        
	        currentTime += Time.deltaTime;
	        yield return null;
	    }

        if(onDone != null)
        {
            onDone();
        }
	}
	


	#endregion
}
