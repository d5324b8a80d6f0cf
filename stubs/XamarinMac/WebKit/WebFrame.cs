// Stand-in for macOS WebKit: a frame is a plain object holding the document it shows and its subframes.
using System;
using System.Collections.Generic;
using Foundation;

namespace WebKit
{
	/// <summary>
	/// A frame of a web view.
	/// </summary>
	public class WebFrame : NSObject
	{
		readonly List<WebFrame> childFrames = new List<WebFrame>();

		internal WebFrame(WebView webView, WebFrame parentFrame)
		{
			WebView = webView;
			ParentFrame = parentFrame;
			DomDocument = new DomDocument(this, null);
		}

		/// <summary>
		/// The web view the frame belongs to.
		/// </summary>
		public WebView WebView { get; private set; }

		/// <summary>
		/// The frame containing this one; null for the main frame.
		/// </summary>
		public WebFrame ParentFrame { get; private set; }

		/// <summary>
		/// The frames inside this one.
		/// </summary>
		public WebFrame[] ChildFrames
		{
			get { return childFrames.ToArray(); }
		}

		/// <summary>
		/// The document shown.
		/// </summary>
		public DomDocument DomDocument { get; private set; }

		/// <summary>
		/// Navigates to a URL and drops the subframes: the frame shows the elements of the page fetched from an
		/// http, https or file address (parsed with HtmlAgilityPack); an empty document when the page can not be
		/// had. Scripts are not run.
		/// </summary>
		internal void Load(string url)
		{
			childFrames.Clear();
			DomDocument = new DomDocument(this, url);
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.Scheme == "http" || uri.Scheme == "https" || uri.IsFile))
				return;
			var page = new HtmlAgilityPack.HtmlDocument();
			try
			{
				using (var client = new System.Net.WebClient())
					page.LoadHtml(client.DownloadString(uri));
			}
			catch (System.Net.WebException)
			{
				return;
			}
			var body = page.DocumentNode.SelectSingleNode("//body") ?? page.DocumentNode;
			Append(DomDocument.Body, body);
		}

		void Append(DomNode parent, HtmlAgilityPack.HtmlNode source)
		{
			foreach (var child in source.ChildNodes)
			{
				if (child.NodeType != HtmlAgilityPack.HtmlNodeType.Element)
					continue;
				var element = DomDocument.CreateElement(child.Name);
				foreach (var attribute in child.Attributes)
					element.SetAttribute(attribute.Name, attribute.DeEntitizeValue);
				Append(parent.AppendChild(element), child);
			}
		}
	}
}
