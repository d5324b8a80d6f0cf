namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Category of a message written to the server log.
	/// </summary>
	public enum LogMessageCategory
	{
		/// <summary>An operation on the server (export, import, maintenance).</summary>
		Operation = 0,

		/// <summary>The security of the server (upgrade, users, keys).</summary>
		Security = 1
	}
}
