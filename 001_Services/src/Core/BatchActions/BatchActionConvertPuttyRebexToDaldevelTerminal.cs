/*
 * Batch action that converts ITerm connections into terminal connections of a user-chosen type.
 * CreateContext shows a dialog once and wraps the chosen target type in a
 * DaldevelTerminalBatchContext. ExecuteAction builds terminal settings from the connection, clears
 * the ITerm part, sets the new ConnectionType and saves the connection. The whole conversion runs
 * between BeginUpdate and EndUpdate on the current data source.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConvertPuttyRebexToTerminalAction : BatchActionBase
    {
        public ConvertPuttyRebexToTerminalAction()
        {
            this.SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalSmall);
            this.LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertPuttyRebexToDaldevelTerminalLarge);
        }

        public override BatchActionCategory Category
        {
            get { return BatchActionCategory.Convert; }
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuConvertITermToSsh; }
        }

        public override bool CanRun(Connection connection, BatchActionContext parameter)
        {
            // Only connections whose type is exactly ITerm are offered this conversion.
            return connection.ConnectionType == ConnectionType.ITerm;
        }

        public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext parameter)
        {
            BatchActionResult result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.Pending;

            ConnectionService2.CurrentDataSource.BeginUpdate();

            try
            {
                // A null or foreign context, as produced by a canceled dialog, returns the Pending
                // result with the connection untouched.
                var p = parameter as DaldevelTerminalBatchContext;
                if (p == null)
                {
                    //no result since the operation was canceled
                    return result;
                }

                // The terminal settings are built from the whole connection while its ITerm
                // settings still exist; resetting ITerm first would lose them.
                connection.Terminal = ConnectionConverters.ToTerminalConnectionFromITerm(connection);
                connection.ITerm = new ITermConnection();

                // The target picks the new ConnectionType: XModem, ZModem, Raw or Telnet. Any
                // other value keeps the previous ConnectionType.
                switch (p.ConnectionType)
                {
                    case BatchActionDaldevelTerminalConnectionType.XModem:
                        {
                            connection.ConnectionType = ConnectionType.XModem;
                            break;
                        }
                    case BatchActionDaldevelTerminalConnectionType.ZModem:
                        {
                            connection.ConnectionType = ConnectionType.ZModem;
                            break;
                        }
                    case BatchActionDaldevelTerminalConnectionType.Raw:
                        {
                            connection.ConnectionType = ConnectionType.Raw;
                            break;
                        }
                    case BatchActionDaldevelTerminalConnectionType.Telnet:
                        {
                            connection.ConnectionType = ConnectionType.Telnet;
                            break;
                        }
                }

                // Saved to the current data source only after the type is set, so the stored
                // record holds both the new settings and the new type.
                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null, ConnectionDataSourceDestination.DataSource, true);

                result.Status = BatchActionResultStatus.Ok;
            }
            finally
            {
                ConnectionService2.CurrentDataSource.EndUpdate();
            }

            // Only runs after a successful save; the canceled path and exceptions leave earlier.
            Diagnostics2.Dialogs.SetHidePreviewTerminal(false);

            return result;
        }

        public override BatchActionContext CreateContext(Connection[] connections)
        {
            DaldevelTerminalDialogResult dialogResult = Diagnostics2.Dialogs.ShowConvertToDaldevelTerminalDialog();

            if (dialogResult.Canceled)
            {
                return null;
            }

            // The context carries only the target type, and every selected connection is converted
            // to that same type.
            return new DaldevelTerminalBatchContext() { ConnectionType = dialogResult.TargetType };
        }
    }
}
