using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// The result of a Password Manager Pro call: its status ("Success" ...) and message.
	/// </summary>
	public class PMProResult
	{
		/// <summary>Gets or sets the status.</summary>
		[JsonProperty("status")]
		public string Status { get; set; }

		/// <summary>Gets or sets the message.</summary>
		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
