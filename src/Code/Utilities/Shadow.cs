using System.Collections;
using TelraTia.Extensions;
using UnityEngine;

public class Shadow : MonoBehaviour
{
	[SerializeField] protected AlriLix m_ShadowSprite;
	[SerializeField] protected GameObject m_TargetObject;

	[SerializeField] private float m_MaxTargetHeightOffset = 600f;
	[SerializeField] private float m_FadeTime = 0.5f;

	// Private variables
	// Offset of the spawning height and the actual height
	private float m_InitialTargetHeight;
	private float m_InitialScale;
	private float m_ShadowOffset;
	private bool m_IsEnabled;

	// INTERFACE

	//-------------------------------------------------------------------------
	private void Awake()
	{
		// Set up the initial shadow position
		m_InitialTargetHeight = m_TargetObject.transform.position.y;
		m_InitialScale = transform.localScale.x;
		// The vertical gap captured here is kept while the target moves below its starting height.
		m_ShadowOffset = transform.position.y - m_InitialTargetHeight;
	}

	//-------------------------------------------------------------------------
	private void Update()
	{
		// Set the position of the shadow to the shadow offset when in the air, and linear with the position of the parent

		// Follow target in x-axis
		float xPos = m_TargetObject.transform.position.x;
		// Get ground level of shadow, if target is high up, shadow is place at ground level
		// Otherwise, shadow follows target at shadow offset height
		float yPos = m_TargetObject.transform.position.y > m_InitialTargetHeight ? m_InitialTargetHeight + m_ShadowOffset : m_TargetObject.transform.position.y + m_ShadowOffset;
		// Slightly above target in depth
		float zPos = m_TargetObject.transform.position.z + 0.5f;

		// Above its starting height the target leaves the shadow at ground level; below it, the
		// shadow follows at the same gap.
		transform.position = new Vector3(xPos, yPos, zPos);

		// Change the scale of the shadow to simulate fading
		// Scale needs to be bounded to prevent zero/negative values
		// Scale is linear with initial scale amount
		// Compared to target's max height over the total shadow offset
		float scale = m_InitialScale - (Mathf.Max(0.0f, Mathf.Clamp(m_TargetObject.transform.position.y - m_InitialTargetHeight, 0.0f, m_MaxTargetHeightOffset) / m_MaxTargetHeightOffset));

		// The height is clamped to 0..m_MaxTargetHeightOffset, which must be non-zero, and the
		// fraction is subtracted from the initial scale. For example, initial scale 1, max 600 and
		// a rise of 300 give 0.5.
		transform.localScale = new Vector3(scale, scale, 1);
	}

	//-------------------------------------------------------------------------
	public void FadeShadow(float targetAlpha)
	{
		this.StartStoppableCoroutine(FadeToAlpha(targetAlpha), true);
	}

	//-------------------------------------------------------------------------
	public void SetShadowSprite(string spriteName)
	{
		m_ShadowSprite.SwitchSprite(spriteName);
	}

	/// UTILITIES

	//-------------------------------------------------------------------------
	private IEnumerator FadeToAlpha(float targetAlpha)
	{
		// The starting alpha is read once, so the fade runs from the alpha at call time.
		float alpha = m_ShadowSprite.color.a;
		// m_FadeTime must be positive for t to advance.
		for(float t = 0.0f; t < 1.0f; t += Time.deltaTime / m_FadeTime)
		{
			// RGB is set to white each step, replacing any tint on the sprite.
			Color newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, targetAlpha, t));
			m_ShadowSprite.color = newColor;
			yield return null;
		}
	}
}
