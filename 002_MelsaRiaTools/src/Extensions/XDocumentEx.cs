using System.Xml.Linq;

namespace MelsaRia.Tools.Extensions;

/// <summary>
/// Contains extension methods for the XDocument object.
/// </summary>
internal static class XDocumentEx
{
	/// <summary>
	/// Gets the first descendant element with the given name.
	/// </summary>
	/// <param name="x">The XDocument upon the extension method is added.</param>
	/// <param name="descendant">The name of the descendant element.</param>
	/// <returns>An XML element.</returns>
	public static XElement FirstDescendant(this XDocument x, string descendant)
	{
		// Stays null when the document has no element of that name, despite the non-nullable
		// return type.
		XElement returnValue = null!;
		var descendants = from code in x.Descendants(descendant) select code;

		int cnt = 0;
		foreach (var element in descendants)
		{
			returnValue = element;
			cnt++;
			// The loop always stops after the first match.
			if (cnt > 0)
			{
				break;
			}
		}
		return returnValue;
	}
}
