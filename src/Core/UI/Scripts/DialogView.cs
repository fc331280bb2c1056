/*
 * Fills a dialog's text meshes from the parameter dictionary it receives when the view loads.
 * Awake blanks every mesh, and OnViewLoaded then reads the title, message and button captions,
 * looking them up as localization keys when IS_LOCALIZED is true. If exactly one of title and
 * message is present, it goes into the single-message mesh rather than the title/message pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogView : View
{
	[SerializeField]
	protected TextMesh m_Title;

	[SerializeField]
	protected TextMesh m_Message;

	///<summary>
	/// Use this instead of messages if you only need one message.
	/// </summary>
	[SerializeField]
	protected TextMesh m_SingleMessage;

	[SerializeField]
	protected TextMesh m_YesButton;
	
	[SerializeField]
	protected TextMesh m_NoButton;

	private const string ISLOCALIZED_KEY = "IS_LOCALIZED";

	protected override void Awake()
	{
		base.Awake();

		ClearText(m_Title);
		ClearText(m_Message);
		ClearText(m_SingleMessage);
		ClearText(m_YesButton);
		ClearText(m_NoButton);
	}

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		bool isLocalized = false;
		// Only a boxed bool counts; a missing key or a value of any other type leaves the dialog
		// unlocalized.
		if (parameters.ContainsKey(ISLOCALIZED_KEY) && parameters[ISLOCALIZED_KEY] is bool)
		{
			isLocalized = (bool) parameters[ISLOCALIZED_KEY];
		}

		string message = GetText(parameters, "MESSAGE");
		string title = GetText(parameters, "TITLE");
		if (isLocalized)
		{
			if (!string.IsNullOrEmpty(message))
			{
				message = SetLocalizedString(message);
			}
			if (!string.IsNullOrEmpty(title))
			{
				title = SetLocalizedString(title);
			}
		}

		// Example: title "Warning" with no message makes the two checks differ, so "Warning" goes
		// to m_SingleMessage. When both are set, or both are empty, the pair is used, and two
		// empty strings leave the meshes blank as Awake set them.
		if (string.IsNullOrEmpty(message) != string.IsNullOrEmpty(title))
		{
			SetText(m_SingleMessage, string.IsNullOrEmpty(message) ? title : message);
		}
		else
		{
			SetText(m_Title, title);
			SetText(m_Message, message);
		}

		string yesButton = GetText(parameters, "YES_BUTTON");
		string noButton = GetText(parameters, "NO_BUTTON");
		if (isLocalized)
		{
			if (!string.IsNullOrEmpty(yesButton))
			{
				yesButton = SetLocalizedString(yesButton);
			}
			if (!string.IsNullOrEmpty(noButton))
			{
				noButton = SetLocalizedString(noButton);
			}
		}

		SetText(m_YesButton, yesButton);
		SetText(m_NoButton, noButton);
	}
	
	protected virtual string GetText(Dictionary<string, object> parameters, string key)
	{
		string text = string.Empty;
		
		if (parameters.ContainsKey(key) && parameters[key] is string)
		{
			// Turns the two-character sequence backslash-n into a real line break, so parameter
			// strings can carry new lines. A missing or non-string value gives an empty string.
			text = ((string) parameters[key]).Replace("\\n", "\n");
		}
		
		return text;
	}
	
	protected virtual void SetText(TextMesh textMesh, string text)
	{
		// Empty text is skipped, leaving the mesh as it was, which is blank after Awake.
		if (textMesh != null && !string.IsNullOrEmpty(text))
		{
			textMesh.text = text;
		}
	}
	
	private void ClearText(TextMesh textMesh)
	{
		if (textMesh != null)
		{
			textMesh.text = string.Empty;
		}
	}
	
	private string SetLocalizedString(string stringKey)
	{
		string localizedText = LocalizationManager.Instance.GetLocalizedString(stringKey);
		// Falls back to the key itself when no translation comes back.
		return string.IsNullOrEmpty(localizedText) ? stringKey : localizedText;
	}
}
