/*
 * Fills in the MAC address stored in a connection's meta information. ExecuteAction passes the
 * connection's data summary to ConnectionChecker.GetMacAddress. It saves the connection only when
 * an address comes back; otherwise it reports an error.
 */
using WebKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class DetectMacAddressesAction : BatchActionBase
    {
        public DetectMacAddressesAction()
        {
            SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionDetectMacAddressesSmall);
            LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionDetectMacAddressesLarge);
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuDetectMacAddresses; }
        }

        /// <summary>
        /// Offered for every connection, and no context is needed.
        /// </summary>
        public override bool CanRun(Connection connection, BatchActionContext context)
        {
            return true;
        }


        public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext context)
        {
            BatchActionResult result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.None;
            // The batch is flushed in the finally block even if detection or saving throws.
            ConnectionService2.CurrentDataSource.BeginBatch();
            try
            {
                string macAddress = ConnectionChecker.GetMacAddress(ConnectionService2.GetDataSummary(connection, false));
                // A null or empty address leaves the stored MAC untouched and the connection
                // unsaved, and marks the result as Error with a message.
                if (!string.IsNullOrEmpty(macAddress))
                {
                    connection.MetaInformation.MAC = macAddress;

                    ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null);
                    result.Status = BatchActionResultStatus.Success;
                }
                else
                {
                    result.Message = Messages.MacAddressCouldNotBeDetected;
                    result.Status = BatchActionResultStatus.Error;
                }
            }
            finally
            {
                ConnectionService2.CurrentDataSource.FlushBatch();
            }
            Diagnostics2.Dialogs.ConnectionNotifier.Refresh(false);
            return result;
        }
    }
}
