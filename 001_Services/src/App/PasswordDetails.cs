using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// The password of a Password Manager Pro account.
	/// </summary>
	public class PasswordDetails
	{
		/// <summary>Gets or sets the password.</summary>
		[JsonProperty("PASSWORD")]
		public string Password { get; set; }
	}
}
