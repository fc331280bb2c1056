/*
 * Draws a two-point line under a TextMesh with its LineRenderer. The line is built at Start and
 * rebuilt whenever Update sees the text differ from the last stored string.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer), typeof(TextMesh))]
public class UnderlineText : MonoBehaviour
{
	public Color m_LineColor;
	public float m_SpaceBetweenLineAndText;
	public float m_LineWidth;

	private TextMesh m_Text;
	private string m_CurrentText;
	private LineRenderer m_LineRenderer;

	//-------------------------------------------------------------------------
	private void Start()
	{
		m_Text = GetComponent<TextMesh>();
		m_LineRenderer = GetComponent<LineRenderer>();
		// The material is created from a shader looked up by name, so each instance has its own
		// line colour.
		m_LineRenderer.material = new Material(Shader.Find("TelraTia/Unlit Transparent"));

		m_CurrentText = m_Text.text;
		SetLine();
	}

	//-------------------------------------------------------------------------
	private void Update()
	{
		if(m_CurrentText != m_Text.text)
		{
			m_CurrentText = m_Text.text;
			SetLine();
		}
	}

	//-------------------------------------------------------------------------
	private void SetLine()
	{
		m_LineRenderer.positionCount = 2;
		m_LineRenderer.material.color = m_LineColor;
		m_LineRenderer.startWidth = m_LineWidth;
		m_LineRenderer.endWidth = m_LineWidth;
		m_LineRenderer.useWorldSpace = false;

		Vector3 start = m_Text.GetComponent<Renderer>().bounds.min;
		start.y -= m_SpaceBetweenLineAndText;
		Vector3 end = m_Text.GetComponent<Renderer>().bounds.max;
		// Max y minus the full height is the bottom edge, so both ends sit at the same height.
		// Example: bounds y 10 to 30 with spacing 2 puts both at y 8.
		end.y -= m_Text.GetComponent<Renderer>().bounds.size.y + m_SpaceBetweenLineAndText;

		// World-space bounds are turned into local points because useWorldSpace is false, so the
		// line moves with the text's transform.
		m_LineRenderer.SetPosition(0, m_Text.transform.InverseTransformPoint(start));
		m_LineRenderer.SetPosition(1, m_Text.transform.InverseTransformPoint(end));
	}
}
