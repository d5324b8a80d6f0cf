using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// The details of a Password Manager Pro account.
	/// </summary>
	public class SecretDetails
	{
		/// <summary>Gets or sets the description.</summary>
		[JsonProperty("DESCRIPTION")]
		public string Description { get; set; }

		/// <summary>Gets or sets the status of the password.</summary>
		[JsonProperty("PASSWORD STATUS")]
		public string PasswordStatus { get; set; }
	}
}
