// Stand-in for macOS WebKit: a button element; clicking a submit button (the default type) submits its form.
namespace WebKit
{
	/// <summary>
	/// A &lt;button&gt; element.
	/// </summary>
	public class DomHtmlButtonElement : DomHtmlElement
	{
		internal DomHtmlButtonElement(DomDocument ownerDocument) : base(ownerDocument, "button")
		{
		}

		/// <summary>
		/// Clicks the button.
		/// </summary>
		public void Click()
		{
			Activate();
		}

		internal override void Activate()
		{
			var type = GetAttribute("type");
			if (string.IsNullOrEmpty(type) || type.ToLowerInvariant() == "submit")
			{
				var form = Form;
				if (form != null)
					form.Submit();
			}
		}
	}
}
