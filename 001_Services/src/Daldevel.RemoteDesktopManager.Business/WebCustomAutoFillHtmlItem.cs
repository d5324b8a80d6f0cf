using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A form field filled by a web entry.
	/// </summary>
	[Serializable]
	public class WebCustomAutoFillHtmlItem
	{
		/// <summary>
		/// Id of the form.
		/// </summary>
		public string FormID { get; set; }

		/// <summary>
		/// Id of the field.
		/// </summary>
		public string HtmlControlID { get; set; }

		/// <summary>
		/// Input type of the field.
		/// </summary>
		public string InputType { get; set; }

		/// <summary>
		/// Name of the value.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// True when the value is asked for.
		/// </summary>
		public bool Prompt { get; set; }

		/// <summary>
		/// Value, as typed.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Value, kept secret.
		/// </summary>
		public string SecureValue { get; set; }

		/// <summary>
		/// The value to put in the field (the secret one when set).
		/// </summary>
		public string GetResolvedValue()
		{
			return string.IsNullOrEmpty(this.SecureValue) ? this.Value : this.SecureValue;
		}
	}
}
