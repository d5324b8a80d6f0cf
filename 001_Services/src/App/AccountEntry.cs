using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// An account of a Password Manager Pro resource.
	/// </summary>
	public class AccountEntry
	{
		/// <summary>Gets or sets the account's id.</summary>
		[JsonProperty("ACCOUNT ID")]
		public string AccountID { get; set; }

		/// <summary>Gets or sets the account's name (its user name).</summary>
		[JsonProperty("ACCOUNT NAME")]
		public string AccountName { get; set; }
	}
}
