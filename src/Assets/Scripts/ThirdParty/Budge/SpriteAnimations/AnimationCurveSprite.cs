/*
 * Lets animation drive a sprite through hidden serialized fields. LateUpdate copies the animated
 * values into the sprite's SpriteId, alpha and Renderer.enabled. Each of these channels is applied
 * only while its IsAnimating flag is set. Renderer visibility is stored as a float and compared
 * with m_EnabledThreshold, so a curve can switch the renderer on and off.
 */
using UnityEngine;

public class BudgeAnimationCurveSprite : AlriLix
{
	[HideInInspector, SerializeField]
	protected bool m_IsAnimatingSpriteId;

	[SerializeField, HideInInspector]
	protected float m_AnimationSpriteId;

	[SerializeField, HideInInspector]
	protected bool m_IsAnimatingAlpha;

	[SerializeField, HideInInspector]
	protected bool m_IsAnimatingRenderer;

	private Renderer m_Renderer = null;

	public float m_EnabledThreshold = 0.5f;

	[SerializeField, HideInInspector]
	protected float m_IsRendererEnabled = 1.0f;

	/// <summary>
	/// NaN never equals any value, so the first LateUpdate with alpha animation on always calls
	/// SetAlpha. After that, SetAlpha runs only when m_Alpha has changed.
	/// </summary>
	protected float m_PrevAlpha = float.NaN;

	public bool IsAnimatingSpriteId
	{
		get { return this.m_IsAnimatingSpriteId; }
		set { this.m_IsAnimatingSpriteId = value; }
	}

	public float AnimationSpriteId
	{
		get
		{
			return this.m_AnimationSpriteId;
		}
		set
		{
			// This setter truncates (2.7 becomes sprite 2), while LateUpdate rounds (2.7 becomes
			// sprite 3), so the two paths can pick different sprites for the same value.
			this.m_AnimationSpriteId = value;
			this.SpriteId = (int)this.m_AnimationSpriteId;
		}
	}

	public bool IsAnimatingAlpha
	{
		get { return this.m_IsAnimatingAlpha; }
		set { this.m_IsAnimatingAlpha = value; }
	}

	public bool IsAnimatingRenderer
	{
		get { return this.m_IsAnimatingRenderer; }
		set { this.m_IsAnimatingRenderer = value; }
	}

	public float IsRendererEnabled
	{
		get
		{
			// Reports the renderer's actual state as 1 or 0 rather than the stored float. Setting
			// 0.7 therefore reads back as 1.
			return Renderer.enabled ? 1.0f : 0.0f;
		}
		set
		{
			this.m_IsRendererEnabled = value;
			this.Renderer.enabled = (this.m_IsRendererEnabled >= this.m_EnabledThreshold);
		}
	}

	private Renderer Renderer
	{
		get
		{
			// Looked up once and then cached. If the GameObject has no Renderer, the lookup is
			// repeated on every access.
			if (this.m_Renderer == null)
			{
				this.m_Renderer = GetComponent<Renderer>();
			}

			return m_Renderer;
		}
	}

	protected virtual void LateUpdate()
	{
		if (this.m_IsAnimatingSpriteId)
		{
			this.SpriteId = Mathf.RoundToInt(this.m_AnimationSpriteId);
		}

		if (this.m_IsAnimatingAlpha && this.m_PrevAlpha != this.m_Alpha)
		{
			this.m_PrevAlpha = this.m_Alpha;
			this.SetAlpha(this.m_Alpha);
		}

		if (this.m_IsAnimatingRenderer)
		{
			// With the default threshold of 0.5, a value of 0.49 hides the renderer and 0.5 shows
			// it.
			this.Renderer.enabled = (this.m_IsRendererEnabled >= this.m_EnabledThreshold);
		}
	}
}
