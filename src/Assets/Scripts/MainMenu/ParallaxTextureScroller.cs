using UnityEngine;

[RequireComponent(typeof(Renderer))]   
public class ParallaxTextureScroller : MonoBehaviour
{
	[SerializeField]
	protected Vector2 m_InitialOffset;
	private Renderer m_Renderer; 

	[SerializeField, Header("Scroll Variables")]
	protected float m_HorizontalParallaxRatio = 1; // Scrolling help with horizontal. 

	[SerializeField]
	protected float m_VerticalParallaxRatio = 1; // Scrolling help with vertical.

	private Vector3 m_Offset = Vector2.zero; // Variable for store current offset. 

	/// <summary>
	/// Initialization.
	/// </summary>
	private void Awake()
	{
		//Cached the mesh renderer component attaching with the object.
		m_Renderer = GetComponent<Renderer>();
		// The initial offset goes through the same ratios as later deltas, so a ratio of 0.5 turns
		// an initial x of 1 into 0.5.
		UpdateOffset(m_InitialOffset);
	}

	public void ResetOffset() 
	{
		// Clearing first keeps the reset from stacking the initial offset on top of the scrolled
		// one.
		m_Offset = Vector2.zero;
		UpdateOffset(m_InitialOffset);
	}

	/// <summary>
	/// Update the UVs of the background (Parallax)
	/// </summary>
	public void UpdateOffset(Vector2 deltaOffset) 
	{
		// Use to update the offset in UVs.
		m_Offset.x += deltaOffset.x * m_HorizontalParallaxRatio;
		m_Offset.y += deltaOffset.y * m_VerticalParallaxRatio;

		// Set the texture offset of the material.
		m_Renderer.material.SetTextureOffset ("_MainTex", m_Offset);
	}
}
