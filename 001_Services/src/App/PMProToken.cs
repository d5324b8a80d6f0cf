using System;

namespace App
{
	/// <summary>
	/// A Password Manager Pro auth token of a user on one workstation (tokens are bound to the workstation
	/// they were made for).
	/// </summary>
	[Serializable]
	public class PMProToken
	{
		/// <summary>Gets or sets the user the token belongs to.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the workstation the token was made for.</summary>
		public string Workstation { get; set; }

		/// <summary>Gets or sets the token.</summary>
		public string Token { get; set; }
	}
}
