/*
 * Switches a BlurOptimized effect on or off. Blur fires m_BlurComplete right after enabling it,
 * and UnBlur fires nothing. m_Blurrer must be assigned.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class RuntimeBlurChanger : MonoBehaviour 
{
    #region Delegates

	public delegate void BlurComplete();
	public BlurComplete m_BlurComplete;

	#endregion

	#region Private Members

	[SerializeField]
	private BlurOptimized m_Blurrer = null;

	#endregion

	#region Public Methods

	public void Blur()
	{
		m_Blurrer.enabled = true;

		if(m_BlurComplete != null)
		{
			m_BlurComplete();
		}
	}

	public void UnBlur()
	{
		m_Blurrer.enabled = false;
	}

	#endregion
}
