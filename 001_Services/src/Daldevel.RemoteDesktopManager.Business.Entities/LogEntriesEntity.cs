namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Connection log records sent by the online service, as an XML data table.
	/// </summary>
	[Serializable]
	public class LogEntriesEntity
	{
		/// <summary>Gets or sets the records (XML of a data table).</summary>
		public string Data { get; set; }
	}
}
