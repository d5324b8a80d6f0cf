using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Writes to the local log of this machine.
	/// </summary>
	public interface ILocalLogWriter
	{
		/// <summary>Writes a message of the given kind.</summary>
		void WriteLog(LocalLogType logType, string Message);
	}
}
