using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// The accounts of a Password Manager Pro resource.
	/// </summary>
	public class AccountsDetails
	{
		/// <summary>Gets or sets the accounts.</summary>
		[JsonProperty("ACCOUNT LIST")]
		public AccountEntry[] Accounts { get; set; }
	}
}
