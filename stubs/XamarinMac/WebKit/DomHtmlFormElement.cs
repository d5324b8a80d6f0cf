// Stand-in for macOS WebKit: a form element; submitting it navigates its frame to the form's action, with
// the named inputs' values in the query for GET forms.
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WebKit
{
	/// <summary>
	/// A &lt;form&gt; element.
	/// </summary>
	public class DomHtmlFormElement : DomHtmlElement
	{
		internal DomHtmlFormElement(DomDocument ownerDocument) : base(ownerDocument, "form")
		{
		}

		/// <summary>
		/// Submits the form.
		/// </summary>
		public void Submit()
		{
			var document = OwnerDocument;
			if (document == null || document.WebFrame == null)
				return;
			var action = GetAttribute("action");
			Uri baseUri;
			Uri target;
			if (!Uri.TryCreate(document.Url ?? string.Empty, UriKind.Absolute, out baseUri))
				baseUri = null;
			if (string.IsNullOrEmpty(action))
				target = baseUri;
			else if (Regex.IsMatch(action, "^[A-Za-z][A-Za-z0-9+.-]*:"))
				Uri.TryCreate(action, UriKind.Absolute, out target);
			else if (baseUri == null || !Uri.TryCreate(baseUri, action, out target))
				target = null;
			if (target == null)
				return;
			var url = target.GetLeftPart(UriPartial.Path);
			if (!string.Equals(GetAttribute("method"), "post", StringComparison.OrdinalIgnoreCase))
			{
				var fields = Descendants().OfType<DomHtmlInputElement>()
					.Where(input => input.Name.Length > 0 && input.Type != "submit" && input.Type != "button" && input.Type != "image" && ((input.Type != "checkbox" && input.Type != "radio") || input.GetAttribute("checked") != null))
					.Select(input => Uri.EscapeDataString(input.Name) + "=" + Uri.EscapeDataString(input.Value));
				url += "?" + string.Join("&", fields);
			}
			document.WebFrame.Load(url);
		}
	}
}
