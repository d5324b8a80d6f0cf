namespace App
{
	/// <summary>
	/// What an add-on brings.
	/// </summary>
	public enum AddOnType
	{
		/// <summary>A session type.</summary>
		Session,

		/// <summary>A VPN type.</summary>
		VPN,

		/// <summary>An import of another program's files.</summary>
		Import,

		/// <summary>A session tool.</summary>
		SessionTool,

		/// <summary>An application tool.</summary>
		ApplicationTool,

		/// <summary>A data source type.</summary>
		DataSource,

		/// <summary>A data entry type.</summary>
		DataEntry
	}
}
