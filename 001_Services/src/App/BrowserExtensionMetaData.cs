using System;

namespace App
{
	/// <summary>
	/// What the browser extension is told of an entry: enough to match it to a site and name it.
	/// </summary>
	public class BrowserExtensionMetaData
	{
		/// <summary>Gets or sets the id of the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the name of the entry.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the folder of the entry.</summary>
		public string Group { get; set; }

		/// <summary>Gets or sets the address the entry opens.</summary>
		public string Url { get; set; }

		/// <summary>Gets or sets the user name the entry logs on with.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the name of the browser the entry opens in.</summary>
		public string BrowserName { get; set; }
	}
}
