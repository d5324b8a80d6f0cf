/*
 * Batch edit action that converts FTP, SSH shell, SFTP and SCP connections into ITerm connections
 * in place. CanRun admits only those four types. ExecuteAction builds ITerm settings from the
 * connection and copies them with host and port onto the same object. It then saves the connection
 * while the data source's connections are locked, and unlocks them afterwards.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConvertSshToITermAction : BatchActionBase
    {
        public ConvertSshToITermAction()
        {
            SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalSmall);
            LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalLarge);
        }

        public override BatchActionCategory Category
        {
            get { return BatchActionCategory.Edit; }
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuConvertSshToITerm; }
        }

        public override bool CanRun(Connection currentConnection, BatchActionContext argument)
        {
            // Any other connection type, including one already converted to ITerm, falls to the
            // default and is rejected.
            switch (currentConnection.ConnectionType)
            {
                case ConnectionType.FTP:
                case ConnectionType.SSHShell:
                case ConnectionType.SFTP:
                case ConnectionType.SCP:
                    return true;
                default:
                    return false;
            }
        }

        public override BatchActionResult ExecuteAction(Connection currentConnection, BatchActionContext argument)
        {
            var result = new BatchActionResult();
            result.ConnectionId = currentConnection.ID;
            // Error is the starting status and is switched to Success only after SaveConnection
            // returns.
            result.Status = BatchActionResultStatus.Error;

            ConnectionService2.CurrentDataSource.LockConnections();
            try
            {
                // The converter reads the connection before its fields are overwritten below, so
                // it still sees the original settings.
                var sshInfos = ConnectionConverter.CreateITermConnection(currentConnection);
                string host = sshInfos.Host;
                int port = sshInfos.HostPort;

                currentConnection.ITerm = sshInfos.ITerm;
                // A fresh TerminalConnection replaces whatever terminal settings the connection
                // carried before.
                currentConnection.Terminal = new TerminalConnection();
                currentConnection.ConnectionType = ConnectionType.ITerm;
                currentConnection.Host = host;
                currentConnection.HostPort = port;
                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, currentConnection, null, ConnectionDataSourceDestination.Default, true);
                result.Status = BatchActionResultStatus.Success;
            }
            finally
            {
                // Unlocking in finally keeps the connections from staying locked when conversion
                // or saving throws.
                ConnectionService2.CurrentDataSource.UnlockConnections();
            }
            // There is no catch, so dialogs are invalidated only after a successful save.
            Diagnostics2.Dialogs.Invalidate(false);
            
            return result;
        }
    }

}
