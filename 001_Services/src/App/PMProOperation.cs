using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// The operation part of a Password Manager Pro answer: its result and details.
	/// </summary>
	public class PMProOperation<TDetails>
	{
		/// <summary>Gets or sets the result.</summary>
		[JsonProperty("result")]
		public PMProResult Result { get; set; }

		/// <summary>Gets or sets the details.</summary>
		[JsonProperty("Details")]
		public TDetails Details { get; set; }
	}
}
