using UnityEngine;

/// <summary>
/// Keeps a <see cref="TextMesh"/> inside a maximum width and height by shrinking its character size.
/// The text always starts from <see cref="DefaultCharacterSize"/> and is only made smaller, never bigger,
/// so that a size change made elsewhere (e.g. <see cref="HDDynamicFont"/>) is honoured.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class BoundedText : MonoBehaviour
{
	#region Serialized Variables
	/// <summary>Maximum world width of the text; 0 or less means no limit.</summary>
	[SerializeField] protected float m_MaxWidth = 0.0f;
	/// <summary>Maximum world height of the text; 0 or less means no limit.</summary>
	[SerializeField] protected float m_MaxHeight = 0.0f;
	#endregion

	#region Private Variables
	private TextMesh m_TextMesh;
	private Renderer m_Renderer;
	private float m_DefaultCharacterSize = -1.0f;
	private string m_LastText;
	#endregion

	#region Properties
	/// <summary>
	/// The character size the text has when it fits; the text is refitted from it.
	/// </summary>
	public float DefaultCharacterSize
	{
		set
		{
			Initialize();
			m_DefaultCharacterSize = value;
			Refit();
		}
	}
	#endregion

	#region MonoBehaviour
	private void Awake()
	{
		Initialize();
	}

	private void LateUpdate()
	{
		if (m_TextMesh != null && m_TextMesh.text != m_LastText)
		{
			Refit();
		}
	}
	#endregion

	#region Private Methods
	private void Initialize()
	{
		if (m_TextMesh == null)
		{
			m_TextMesh = GetComponent<TextMesh>();
			m_Renderer = GetComponent<Renderer>();
			if (m_TextMesh != null && m_DefaultCharacterSize < 0.0f)
			{
				m_DefaultCharacterSize = m_TextMesh.characterSize;
			}
		}
	}

	/// <summary>
	/// Resets the text to its default size, then scales it down until it fits the bounds.
	/// </summary>
	private void Refit()
	{
		if (m_TextMesh == null)
		{
			return;
		}

		m_LastText = m_TextMesh.text;
		m_TextMesh.characterSize = m_DefaultCharacterSize;

		if (m_Renderer == null)
		{
			return;
		}

		// The text's size grows linearly with its character size, so one ratio is enough.
		Vector3 size = m_Renderer.bounds.size;
		float ratio = 1.0f;
		if (m_MaxWidth > 0.0f && size.x > m_MaxWidth)
		{
			ratio = Mathf.Min(ratio, m_MaxWidth / size.x);
		}
		if (m_MaxHeight > 0.0f && size.y > m_MaxHeight)
		{
			ratio = Mathf.Min(ratio, m_MaxHeight / size.y);
		}
		m_TextMesh.characterSize = m_DefaultCharacterSize * ratio;
	}
	#endregion
}
