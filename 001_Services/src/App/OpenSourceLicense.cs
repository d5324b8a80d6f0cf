namespace App
{
	/// <summary>
	/// A piece of outside code the program ships, with its licence.
	/// </summary>
	public class OpenSourceLicense
	{
		/// <summary>Gets or sets the name of the component.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the version of the component.</summary>
		public string Version { get; set; }

		/// <summary>Gets or sets the name of the licence.</summary>
		public string LicenseName { get; set; }

		/// <summary>Gets or sets the web site of the component.</summary>
		public string Website { get; set; }

		/// <summary>Gets or sets the link to the source of the component.</summary>
		public string SourceLink { get; set; }

		/// <summary>Gets or sets the file name of the licence text.</summary>
		public string LicenseFileName { get; set; }
	}
}
