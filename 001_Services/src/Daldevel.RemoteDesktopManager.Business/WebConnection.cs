using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Web settings of an entry (form filling).
	/// </summary>
	[Serializable]
	public class WebConnection
	{
		/// <summary>
		/// True when the form is submitted.
		/// </summary>
		public bool AutoSubmit { get; set; }

		/// <summary>
		/// Other fields filled.
		/// </summary>
		public WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems { get; set; }

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Id of the domain field.
		/// </summary>
		public string DomainControlId { get; set; }

		/// <summary>
		/// Id of the form.
		/// </summary>
		public string FormId { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Id of the user name field.
		/// </summary>
		public string UserNameControlId { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Id of the password field.
		/// </summary>
		public string PasswordControlId { get; set; }

		/// <summary>
		/// Id of the submit button.
		/// </summary>
		public string SubmitControlId { get; set; }

		/// <summary>
		/// True when the form is submitted without a user name.
		/// </summary>
		public bool SubmitWithoutUserName { get; set; }
	}
}
