// Stand-in for Mono's Mono.Xml.SecurityParser (public in Unity's old mscorlib): parses XML text into a System.Security.SecurityElement tree.
using System.Security;
using System.Xml;

namespace Mono.Xml
{
	public class SecurityParser
	{
		private SecurityElement m_Root;

		public void LoadXml(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			m_Root = Convert(document.DocumentElement);
		}

		public SecurityElement ToXml()
		{
			return m_Root;
		}

		private static SecurityElement Convert(XmlElement element)
		{
			SecurityElement result = new SecurityElement(element.Name);
			foreach (XmlAttribute attribute in element.Attributes)
			{
				result.AddAttribute(attribute.Name, SecurityElement.Escape(attribute.Value));
			}
			string text = null;
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement childElement)
				{
					result.AddChild(Convert(childElement));
				}
				else if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
				{
					text += child.Value;
				}
			}
			if (text != null && text.Trim().Length > 0)
			{
				result.Text = SecurityElement.Escape(text.Trim());
			}
			return result;
		}
	}
}
