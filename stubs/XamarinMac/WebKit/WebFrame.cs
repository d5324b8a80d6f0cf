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
		/// Navigates to a URL: the frame shows a new, empty document at that address (the stand-in does not
		/// fetch pages) and drops its subframes.
		/// </summary>
		internal void Load(string url)
		{
			childFrames.Clear();
			DomDocument = new DomDocument(this, url);
		}
	}
}
