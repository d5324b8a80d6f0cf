/*
 * Implements ILocalLogWriter by passing each log type and message unchanged to the static
 * LocalLogger. Its display name is taken from the string table.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class LocalLogWriter : ILocalLogWriter, IConnectionType
    {
        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(953946);
            }
        }

        public void WriteLog(LocalLogType logType, string Message)
        {
            LocalLogger.WriteLog(logType, Message);
        }
    }
}
