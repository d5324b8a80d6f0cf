namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Options of a copy of an entry.
	/// </summary>
	public class ConnectionMergeOptions
	{
		/// <summary>
		/// True when the copy gets new ids.
		/// </summary>
		public bool ChangeID { get; set; }

		/// <summary>
		/// True when the password history is copied (the default).
		/// </summary>
		public bool IncludePasswordHistory { get; set; } = true;

		/// <summary>
		/// True when the sub entries are copied (the default).
		/// </summary>
		public bool IncludeSubConnections { get; set; } = true;

		/// <summary>
		/// True when the variables of the name and host are resolved.
		/// </summary>
		public bool ResolveVariables { get; set; }

		/// <summary>
		/// True when the copy gets no folder.
		/// </summary>
		public bool ResetGroupName { get; set; }
	}
}
