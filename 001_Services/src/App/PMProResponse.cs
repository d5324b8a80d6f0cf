using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// An answer of the Password Manager Pro REST API.
	/// </summary>
	public class PMProResponse<TDetails>
	{
		/// <summary>Gets or sets the operation.</summary>
		[JsonProperty("operation")]
		public PMProOperation<TDetails> Operation { get; set; }
	}
}
