using UnityEngine;

/// <summary>
/// Slowly turning god rays behind a reward, truck, chest or monument. Callers fade them through
/// the material the rays share.
/// </summary>
public class GodRays : MonoBehaviour
{
	#region Member Variables

	[SerializeField]
	protected Renderer m_Renderer = null;

	/// <summary>Degrees per second around the view axis.</summary>
	[SerializeField]
	protected float m_RotationSpeed = 10.0f;

	#endregion // Member Variables

	#region Properties

	/// <summary>
	/// The material shared by the rays' renderer; null when there is none.
	/// </summary>
	public Material SharedMaterial
	{
		get
		{
			if (m_Renderer == null)
			{
				m_Renderer = GetComponentInChildren<Renderer>(true);
			}
			return m_Renderer != null ? m_Renderer.sharedMaterial : null;
		}
	}

	#endregion // Properties

	#region MonoBehaviour

	protected void Update()
	{
		if (m_RotationSpeed != 0.0f)
		{
			transform.Rotate(0.0f, 0.0f, m_RotationSpeed * Time.deltaTime);
		}
	}

	#endregion // MonoBehaviour
}
