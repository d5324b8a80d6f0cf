// Stand-in for macOS WebKit: a web view is a plain view holding its main frame. Navigation fetches the
// page and shows its elements; scripts of the form document.getElementById('id').click() are run
// against the DOM tree, other scripts are not run and give "" like a failing script.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AppKit;

namespace WebKit
{
	/// <summary>
	/// A view showing web content.
	/// </summary>
	public class WebView : NSView
	{
		static readonly Regex clickScript = new Regex("^\\s*document\\.getElementById\\('((?:[^'\\\\]|\\\\.)*)'\\)\\.click\\(\\)\\s*;?\\s*$", RegexOptions.Compiled);

		readonly WebFrame mainFrame;

		public WebView()
		{
			mainFrame = new WebFrame(this, null);
		}

		/// <summary>
		/// The top frame.
		/// </summary>
		public WebFrame MainFrame
		{
			get { return mainFrame; }
		}

		/// <summary>
		/// The address of the main frame; setting it navigates there.
		/// </summary>
		public string MainFrameUrl
		{
			get { return mainFrame.DomDocument.Url; }
			set { mainFrame.Load(value); }
		}

		/// <summary>
		/// Runs a script in the main frame and returns its result as text.
		/// </summary>
		public string StringByEvaluatingJavaScriptFromString(string script)
		{
			if (script == null)
				return string.Empty;
			var match = clickScript.Match(script);
			if (!match.Success)
				return string.Empty;
			var id = Regex.Replace(match.Groups[1].Value, "\\\\(.)", "$1");
			var element = mainFrame.DomDocument.GetElementById(id) as DomHtmlElement;
			if (element != null)
				element.Activate();
			return string.Empty;
		}
	}
}
