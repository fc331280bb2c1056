using UnityEngine;

/// <summary>
/// Create a world space masking effect, so that all points of this object are offset relative to the mask texture
/// Uses a stencil shader to mask initial color values, then renderer draws textures within the mask bounds
/// </summary>
public class WorldSpaceMask : MonoBehaviour
{
	protected const string DEFAULT_MASK_SHADER_NAME = "TelraTia/World Space Mask";
	[SerializeField] protected Renderer m_Renderer;
	[SerializeField] protected Transform m_MaskAnchor;
	[SerializeField] protected Texture2D m_MaskTexture;
	[SerializeField] protected string m_MaskShaderName = "TelraTia/World Space Mask";

	/// INTERFACE

	//-------------------------------------------------------------------------
	public Transform MaskAnchor
	{
		get 
		{ 
			return m_MaskAnchor; 
		}

		set 
		{ 
			m_MaskAnchor = value; 
		}
	}

	//-------------------------------------------------------------------------
	public Texture2D MaskTexture
	{
		get 
		{ 
			return m_MaskTexture; 
		}

		set
		{ 
			// Without a material, the assignment is dropped and the stored texture is left
			// unchanged.
			if(m_Renderer.material != null)
			{
				m_MaskTexture = value;
				m_Renderer.material.SetTexture("_MaskTex", m_MaskTexture);
			}
		}
	}

	//-------------------------------------------------------------------------
	protected virtual void Awake()
	{
		// m_Renderer must resolve here, because every later step dereferences it.
		if(m_Renderer == null)
		{
			m_Renderer = GetComponentInChildren<Renderer>();
		}

		// Setup shader
		if(!string.IsNullOrEmpty(m_MaskShaderName))
		{
			// When multiple world masks are created, each has a unique material assigned automatically.
			m_Renderer.material.shader = Shader.Find(m_MaskShaderName);
		}

		// Initialize the mask if expedted values were set in editor
		SetMask(m_MaskAnchor, m_MaskTexture);
	}

	//-------------------------------------------------------------------------
	protected virtual void LateUpdate()
	{
		// All three are required; otherwise the shader keeps the values from the last update.
		if(m_Renderer.material != null && m_MaskAnchor != null && m_MaskTexture != null)
		{
			Vector3 scale = transform.lossyScale;

			// Send position
			m_Renderer.material.SetVector("_MaskCenter", m_MaskAnchor.position);

			// Create new quaternion based on anchors and parent's scale z-axis
			Quaternion rotationBasis = new Quaternion(m_MaskAnchor.rotation.x, m_MaskAnchor.rotation.y, m_MaskAnchor.rotation.z * (scale.x >= 0 ? 1 : -1) * (scale.y >= 0 ? 1 : -1), m_MaskAnchor.rotation.w);
			// The z component is negated when exactly one of the x or y scales is negative, so a
			// mirrored object turns its mask the matching way.
			Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotationBasis, Vector3.one);
			m_Renderer.material.SetMatrix("_MaskRotationMatrix", rotationMatrix);

			// Send scale
			Vector4 maskSize = Vector4.zero;

			// Update mask size to scale with objects scale
			maskSize.x = m_MaskTexture.width * scale.x;
			// Size is texture pixels times world scale, e.g. 256 px at scale 0.5 gives 128.
			maskSize.y = m_MaskTexture.height * scale.y;
			m_Renderer.material.SetVector("_MaskSize", maskSize);
		}
	}

	//-------------------------------------------------------------------------
	protected virtual void OnDestroy()
	{
		// Drops the references when the object is destroyed.
		m_MaskAnchor = null;
		m_MaskTexture = null;
	}

	/// HELPER METHODS

	//-------------------------------------------------------------------------
	public virtual void SetMask(Transform maskAnchor, Texture2D maskTexture)
	{
		MaskAnchor = maskAnchor;
		MaskTexture = maskTexture;
	}
}
