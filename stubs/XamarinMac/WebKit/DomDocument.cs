// Stand-in for macOS WebKit: a DOM document is the root of a plain tree of DOM nodes.
using System;
using System.Linq;

namespace WebKit
{
	/// <summary>
	/// An HTML document.
	/// </summary>
	public class DomDocument : DomNode
	{
		internal DomDocument(WebFrame frame, string url) : base(null)
		{
			WebFrame = frame;
			Url = url;
			var html = AppendChild(CreateElement("html"));
			html.AppendChild(CreateElement("head"));
			html.AppendChild(CreateElement("body"));
		}

		/// <summary>
		/// The frame showing the document.
		/// </summary>
		public WebFrame WebFrame { get; private set; }

		/// <summary>
		/// The document's address.
		/// </summary>
		public string Url { get; private set; }

		/// <summary>
		/// The body element.
		/// </summary>
		public DomHtmlElement Body
		{
			get { return Descendants().OfType<DomHtmlElement>().FirstOrDefault(element => element.LocalName == "body"); }
		}

		/// <summary>
		/// The body element.
		/// </summary>
		public DomHtmlElement body
		{
			get { return Body; }
		}

		/// <summary>
		/// The host name of the document's address; empty when it has none.
		/// </summary>
		public string Domain
		{
			get
			{
				Uri uri;
				return Url != null && Uri.TryCreate(Url, UriKind.Absolute, out uri) ? uri.Host : string.Empty;
			}
		}

		/// <summary>
		/// A new element of this document, of the class its tag implies (input, button, form, other HTML).
		/// </summary>
		public DomElement CreateElement(string tagName)
		{
			if (string.IsNullOrEmpty(tagName))
				throw new ArgumentException("An element needs a tag name.", "tagName");
			switch (tagName.ToLowerInvariant())
			{
				case "input":
					return new DomHtmlInputElement(this);
				case "button":
					return new DomHtmlButtonElement(this);
				case "form":
					return new DomHtmlFormElement(this);
				default:
					return new DomHtmlElement(this, tagName);
			}
		}

		/// <summary>
		/// The first element with the given id; null when there is none.
		/// </summary>
		public DomElement GetElementById(string elementId)
		{
			return Descendants().OfType<DomElement>().FirstOrDefault(element => element.GetAttribute("id") == elementId);
		}
	}
}
