using UnityEngine;

/// <summary>
/// A label that shows the text of its string key, in the current language, on the TextMesh of its GameObject.
/// </summary>
public class LocalizedText : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The string key of the text to show.")]
	private string m_Key = string.Empty;

	private TextMesh m_TextMesh;

	private void Start()
	{
		UpdateText();
	}

	/// <summary>
	/// Shows the text of the given string key.
	/// </summary>
	public void SetKey(string key)
	{
		m_Key = key;
		UpdateText();
	}

	private void UpdateText()
	{
		if (m_TextMesh == null)
		{
			m_TextMesh = GetComponent<TextMesh>();
		}

		if (m_TextMesh != null && !string.IsNullOrEmpty(m_Key))
		{
			string text = LocalizationManager.Instance.GetLocalizedString(m_Key);
			m_TextMesh.text = string.IsNullOrEmpty(text) ? m_Key : text;
		}
	}
}
