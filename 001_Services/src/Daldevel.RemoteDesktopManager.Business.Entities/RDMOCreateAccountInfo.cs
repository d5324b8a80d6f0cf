namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// Data of a new online account.
	/// </summary>
	[Serializable]
	public class RDMOCreateAccountInfo
	{
		/// <summary>Gets or sets the e-mail.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets the first name.</summary>
		public string FirstName { get; set; }

		/// <summary>Gets or sets the last name.</summary>
		public string LastName { get; set; }

		/// <summary>Gets or sets the company.</summary>
		public string CompanyName { get; set; }

		/// <summary>Gets or sets the size of the company.</summary>
		public string CompanySize { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string Address { get; set; }

		/// <summary>Gets or sets the country code.</summary>
		public string CountryCode { get; set; }

		/// <summary>Gets or sets the country.</summary>
		public string CountryName { get; set; }

		/// <summary>Gets or sets the market.</summary>
		public string Market { get; set; }

		/// <summary>Gets or sets a value indicating whether the newsletter is wanted.</summary>
		public bool Newsletter { get; set; }
	}
}
