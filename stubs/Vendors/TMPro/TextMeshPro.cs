// Stand-in for TextMesh Pro's text components (namespace TMPro): keep the text set on them, draw nothing.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		[SerializeField]
		protected string m_text = string.Empty;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}
	}

	public class TextMeshPro : TMP_Text
	{
		private Renderer m_Renderer;

		// The mesh renderer the text draws with (its material holds TMP's _FaceColor/_OutlineColor/_UnderlayColor).
		public Renderer renderer
		{
			get
			{
				if (m_Renderer == null)
				{
					m_Renderer = GetComponent<Renderer>();
					if (m_Renderer == null)
					{
						m_Renderer = gameObject.AddComponent<MeshRenderer>();
					}
				}
				return m_Renderer;
			}
		}
	}
}
