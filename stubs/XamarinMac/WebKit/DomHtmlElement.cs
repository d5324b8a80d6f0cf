// Stand-in for macOS WebKit: an HTML element of a plain DOM tree.
namespace WebKit
{
	/// <summary>
	/// An HTML element.
	/// </summary>
	public class DomHtmlElement : DomElement
	{
		internal DomHtmlElement(DomDocument ownerDocument, string tagName) : base(ownerDocument, tagName)
		{
		}

		/// <summary>
		/// Clicks the element; plain elements have no default action.
		/// </summary>
		internal virtual void Activate()
		{
		}
	}
}
