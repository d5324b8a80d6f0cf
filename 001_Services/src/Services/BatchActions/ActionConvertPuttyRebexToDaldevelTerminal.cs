/*
 * Converts PuttyRebex connections into terminal connections of a kind chosen once in a dialog.
 * CreateContext asks for the target kind and returns null if the dialog is cancelled. For each
 * connection accepted by CanRun, ExecuteAction then copies the Putty settings into Terminal,
 * resets Putty and sets the new ConnectionType. It saves the connection inside a data source
 * batch.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConvertPuttyRebexToTerminalAction2 : BatchActionBase
    {
        public ConvertPuttyRebexToTerminalAction2()
        {
            SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalSmall);
            LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalLarge);
        }

        public override BatchActionCategory Category
        {
            get
            {
                return BatchActionCategory.Connection;
            }
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuConvertPuttyRebexToDaldevelTerminal; }
        }

        /// <summary>
        /// Only PuttyRebex connections qualify, so a connection that has already been converted is
        /// not picked up again.
        /// </summary>
        public override bool CanRun(Connection connection, BatchActionContext context)
        {
            return connection.ConnectionType == ConnectionType.PuttyRebex;
        }

        public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext context)
        {
            BatchActionResult result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.None;

            // The batch opened here is flushed in the finally block, including on the early return
            // below and when conversion or saving throws.
            ConnectionService2.CurrentDataSource.BeginBatch();
            try
            {
                DaldevelTerminalBatchContext settings = context as DaldevelTerminalBatchContext;
                // Without the context built by CreateContext, nothing is changed and the result
                // keeps status None.
                if (settings == null)
                {
                    return result;
                }

                // The conversion reads connection.Putty, so it must run before Putty is replaced
                // by an empty PuttyConnection on the next line.
                connection.Terminal = ConnectionConverters.ToTerminalConnection(connection.Putty);
                connection.Putty = new PuttyConnection();

                // A target value outside these four cases leaves ConnectionType unchanged, yet the
                // converted Terminal settings are still saved and the result still reports
                // Success.
                switch (settings.ConnectionType)
                {
                case BatchActionDaldevelTerminalConnectionType.GatewayRDG:
                    {
                        connection.ConnectionType = ConnectionType.ExternalAppGateway;
                        break;
                    }
                case BatchActionDaldevelTerminalConnectionType.GatewayRDCB:
                    {
                        connection.ConnectionType = ConnectionType.ExternalAppProxy;
                        break;
                    }
                case BatchActionDaldevelTerminalConnectionType.SSH2:
                    {
                        connection.ConnectionType = ConnectionType.ExternalAppSSH;
                        break;
                    }
                case BatchActionDaldevelTerminalConnectionType.Telnet:
                    {
                        connection.ConnectionType = ConnectionType.ExternalAppTelnet;
                        break;
                    }
                }

                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null);
                result.Status = BatchActionResultStatus.Success;
            }
            finally
            {
                ConnectionService2.CurrentDataSource.FlushBatch();
            }
            // Runs after the batch is flushed, once for each executed connection.
            Diagnostics2.Dialogs.Refresh(false);

            return result;
        }

        public override BatchActionContext CreateContext(Connection[] connections)
        {
            // Cancelling yields null instead of a context; otherwise the chosen TargetType becomes
            // the context's ConnectionType.
            DaldevelTerminalDialogResult conversionForm = Diagnostics2.Dialogs.ShowConvertToTerminalDialog();
            if (conversionForm.Canceled)
            {
                return null;
            }

            return new DaldevelTerminalBatchContext()
            {
                ConnectionType = conversionForm.TargetType
            };
        }
    }
}
