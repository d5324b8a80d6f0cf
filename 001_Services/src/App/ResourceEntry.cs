using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// A Password Manager Pro resource (a server or application holding accounts).
	/// </summary>
	public class ResourceEntry
	{
		/// <summary>Gets or sets the resource's id.</summary>
		[JsonProperty("RESOURCE ID")]
		public string ResourceID { get; set; }

		/// <summary>Gets or sets the resource's name.</summary>
		[JsonProperty("RESOURCE NAME")]
		public string ResourceName { get; set; }

		/// <summary>Gets or sets the resource's description.</summary>
		[JsonProperty("RESOURCE DESCRIPTION")]
		public string ResourceDescription { get; set; }
	}
}
