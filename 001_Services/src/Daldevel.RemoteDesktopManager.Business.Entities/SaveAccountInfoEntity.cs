namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Changes to the online account of the user.
	/// </summary>
	[Serializable]
	public class SaveAccountInfoEntity
	{
		/// <summary>Gets or sets the e-mail.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets the first name.</summary>
		public string FirstName { get; set; }

		/// <summary>Gets or sets the last name.</summary>
		public string LastName { get; set; }

		/// <summary>Gets or sets the company.</summary>
		public string CompanyName { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string Address { get; set; }

		/// <summary>Gets or sets the country code.</summary>
		public string CountryCode { get; set; }

		/// <summary>Gets or sets the country.</summary>
		public string CountryName { get; set; }

		/// <summary>Gets or sets a value indicating whether the newsletter is sent.</summary>
		public bool Newsletter { get; set; }
	}
}
