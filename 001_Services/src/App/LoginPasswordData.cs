namespace App
{
	using System;

	/// <summary>
	/// Login and password entered by the user.
	/// </summary>
	[Serializable]
	public class LoginPasswordData
	{
		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Gets or sets the domain.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets a value indicating whether the credentials are remembered.</summary>
		public bool RememberCredentials { get; set; }

		/// <summary>Gets or sets a value indicating whether the user canceled.</summary>
		public bool Cancel { get; set; }
	}
}
