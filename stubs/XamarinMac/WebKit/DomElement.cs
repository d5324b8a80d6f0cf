// Stand-in for macOS WebKit: a DOM element is a plain tree node holding its tag and attributes.
using System;
using System.Collections.Generic;

namespace WebKit
{
	/// <summary>
	/// An element of a DOM tree.
	/// </summary>
	public class DomElement : DomNode
	{
		readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal DomElement(DomDocument ownerDocument, string tagName) : base(ownerDocument)
		{
			LocalName = tagName.ToLowerInvariant();
		}

		/// <summary>
		/// The tag name, in lower case.
		/// </summary>
		public string LocalName { get; private set; }

		/// <summary>
		/// The tag name, in upper case.
		/// </summary>
		public string TagName
		{
			get { return LocalName.ToUpperInvariant(); }
		}

		/// <summary>
		/// The value of an attribute; null when the element does not have it.
		/// </summary>
		public string GetAttribute(string name)
		{
			string value;
			return name != null && attributes.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// Sets an attribute.
		/// </summary>
		public void SetAttribute(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("An attribute needs a name.", "name");
			attributes[name] = value ?? string.Empty;
		}

		internal void RemoveAttribute(string name)
		{
			attributes.Remove(name);
		}

		/// <summary>
		/// The nearest form element around this one; null outside forms.
		/// </summary>
		internal DomHtmlFormElement Form
		{
			get
			{
				for (var node = ParentNode; node != null; node = node.ParentNode)
				{
					var form = node as DomHtmlFormElement;
					if (form != null)
						return form;
				}
				return null;
			}
		}
	}
}
