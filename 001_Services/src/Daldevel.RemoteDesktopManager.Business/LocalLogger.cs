using System;
using App;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Writes lines to the program's log file on this machine.
	/// </summary>
	public static class LocalLogger
	{
		/// <summary>Appends a line with the time, the kind and the message to the log file.</summary>
		public static void WriteLog(LocalLogType logType, string message)
		{
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, logType, message);
			Logger.AppendToFile(AppDirectories.LogFilePath, line);
		}
	}
}
