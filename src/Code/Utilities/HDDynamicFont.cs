/*
 * On start, when the screen is above 132 DPI, each listed TextMesh with a dynamic font gets half
 * its character size and twice its font size. Glyphs then render at higher resolution at the same
 * visible size.
 */
using UnityEngine;
using System.Collections.Generic;

public class HDDynamicFont : MonoBehaviour
{
	public List<TextMesh> m_TextMeshes = new List<TextMesh>();

	//-------------------------------------------------------------------------
	public void Start()
	{
		float screenDPI = Screen.dpi;

		// Is the device autosizing?
		if(screenDPI / 132.0f > 1.0f)
		{
			for(int i = 0; i < m_TextMeshes.Count; i++)
			{
				if(m_TextMeshes[i] != null && (m_TextMeshes[i].font.dynamic == true))
				{
					HDResize(m_TextMeshes[i]);
				}
			}
		}
	}

	//-------------------------------------------------------------------------
	private void HDResize(TextMesh textMesh)
	{
		textMesh.characterSize *= 0.5f;
		textMesh.fontSize *= 2;

		BoundedText boundedText = textMesh.GetComponent<BoundedText>();
		if(boundedText != null)
		{
			// Keeps BoundedText's default in step with the halved size.
			boundedText.DefaultCharacterSize = textMesh.characterSize;
		}
	}
}
