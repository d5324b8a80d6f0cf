namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Format connection logs are exported to.
	/// </summary>
	public enum LogConnectionExportedFormat
	{
		/// <summary>Csv.</summary>
		Csv = 0,

		/// <summary>Html.</summary>
		Html = 1,

		/// <summary>Xml.</summary>
		Xml = 2,

		/// <summary>The application's own format.</summary>
		Rdm = 3
	}
}
