// Stand-in for macOS WebKit: an input element keeps its value; clicking a submit input submits its form
// and clicking a checkbox or radio button checks it.
namespace WebKit
{
	/// <summary>
	/// An &lt;input&gt; element.
	/// </summary>
	public class DomHtmlInputElement : DomHtmlElement
	{
		string value;

		internal DomHtmlInputElement(DomDocument ownerDocument) : base(ownerDocument, "input")
		{
		}

		/// <summary>
		/// The name attribute.
		/// </summary>
		public string Name
		{
			get { return GetAttribute("name") ?? string.Empty; }
		}

		/// <summary>
		/// The type attribute in lower case; "text" when missing.
		/// </summary>
		public string Type
		{
			get
			{
				var type = GetAttribute("type");
				return string.IsNullOrEmpty(type) ? "text" : type.ToLowerInvariant();
			}
		}

		/// <summary>
		/// The current value: the value attribute until it is set.
		/// </summary>
		public string Value
		{
			get { return value ?? GetAttribute("value") ?? string.Empty; }
			set { this.value = value ?? string.Empty; }
		}

		/// <summary>
		/// Clicks the input.
		/// </summary>
		public void Click()
		{
			Activate();
		}

		internal override void Activate()
		{
			switch (Type)
			{
				case "submit":
				case "image":
					var form = Form;
					if (form != null)
						form.Submit();
					break;
				case "checkbox":
					if (GetAttribute("checked") != null)
						RemoveAttribute("checked");
					else
						SetAttribute("checked", "checked");
					break;
				case "radio":
					SetAttribute("checked", "checked");
					break;
			}
		}
	}
}
