namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Severity of a message written to the server log.
	/// </summary>
	public enum LogMessageType
	{
		/// <summary>Information.</summary>
		Information = 0
	}
}
