using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Connection string of an entry (database folders, credential entries, database sessions).
	/// </summary>
	[Serializable]
	public class DataConnectionString
	{
		/// <summary>
		/// The connection string.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// The connection string.
		/// </summary>
		public override string ToString()
		{
			return ConnectionString ?? string.Empty;
		}
	}
}
