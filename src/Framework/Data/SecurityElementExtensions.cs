using System.Collections;
using System.Security;

/// <summary>
/// Look-ups on the SecurityElement trees that Mono.Xml.SecurityParser builds from XML data files.
/// </summary>
public static class SecurityElementExtensions
{
	/// <summary>
	/// Every element below <paramref name="element"/> (children, their children ...) whose tag is
	/// <paramref name="tag"/>, in document order; the element itself is not included.
	/// Returns an empty list when there is none.
	/// </summary>
	public static ArrayList GetElementsByTagName(this SecurityElement element, string tag)
	{
		ArrayList result = new ArrayList();
		if (element != null)
		{
			CollectElementsByTagName(element, tag, result);
		}
		return result;
	}

	private static void CollectElementsByTagName(SecurityElement element, string tag, ArrayList result)
	{
		if (element.Children == null)
		{
			return;
		}

		foreach (SecurityElement child in element.Children)
		{
			if (child.Tag == tag)
			{
				result.Add(child);
			}
			CollectElementsByTagName(child, tag, result);
		}
	}
}
