namespace App
{
	/// <summary>
	/// The state of a browser extension.
	/// </summary>
	public enum ExtensionStatus
	{
		/// <summary>The extension is not installed.</summary>
		NotInstalled,

		/// <summary>The extension is installed and up to date.</summary>
		Installed,

		/// <summary>A newer version of the extension is published.</summary>
		OutOfDate
	}
}
