/*
 * Batch action that turns terminal-type connections into Putty connections. CreateContext asks the
 * user once for the target protocol, and CanRun filters each connection by its type. ExecuteAction
 * then converts the terminal settings, resets the terminal part, maps the chosen protocol to a
 * SubMode number and saves the connection. The save happens inside a BeginUpdate/EndUpdate pair on
 * the current data source.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ConvertTerminalToPuttyRebexAction : BatchActionBase
    {
        public ConvertTerminalToPuttyRebexAction()
        {
            this.SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertDaldevelTerminalToPuttyRebexSmall);
            this.LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionConvertDaldevelTerminalToPuttyRebexLarge);
        }

        public override BatchActionCategory Category
        {
            get { return BatchActionCategory.Convert; }
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuConvertDaldevelTerminalToPuttyRebex; }
        }

        /// <summary>
        /// Only connections whose type TerminalConnection recognises as a terminal type qualify;
        /// the context is not consulted here.
        /// </summary>
        public override bool CanRun(Connection connection, BatchActionContext parameter)
        {
            return TerminalConnection.IsTerminalConnectionType(connection.ConnectionType);
        }

        public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext parameter)
        {
            // The result starts Pending and becomes Ok only after the save, so a null or
            // wrong-typed context leaves it Pending with no change made.
            BatchActionResult result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.Pending;

            // EndUpdate sits in the finally block, so the data source leaves update mode even on
            // the early return or an exception.
            ConnectionService2.CurrentDataSource.BeginUpdate();

            try
            {
                var p = parameter as PuttyRebexConnectionArgument;
                if (p == null)
                {
                    //no result since the operation was canceled
                    return result;
                }

                // The terminal settings are converted before Terminal is replaced; swapping these
                // two lines would convert an empty TerminalConnection.
                connection.Putty = ConnectionConverters.ToPuttyConnection(connection.Terminal);
                connection.Terminal = new TerminalConnection();
                connection.ConnectionType = ConnectionType.Putty;

                // Maps the chosen protocol to SubMode: Ssh gives 2, Telnet 3, Rlogin 1 and Raw 0;
                // any other value keeps the previous SubMode.
                switch (p.ConnectionType)
                {
                    case BatchActionPuttyRebexConnectionType.Ssh:
                        {
                            connection.SubMode = 2;
                            break;
                        }
                    case BatchActionPuttyRebexConnectionType.Telnet:
                        {
                            connection.SubMode = 3;
                            break;
                        }
                    case BatchActionPuttyRebexConnectionType.Rlogin:
                        {
                            connection.SubMode = 1;
                            break;
                        }
                    case BatchActionPuttyRebexConnectionType.Raw:
                        {
                            connection.SubMode = 0;
                            break;
                        }
                }

                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null, ConnectionDataSourceDestination.DataSource, true);

                result.Status = BatchActionResultStatus.Ok;
            }
            finally
            {
                ConnectionService2.CurrentDataSource.EndUpdate();
            }

            // Reached only after a successful save, because the early return and any exception
            // both leave before this line.
            Diagnostics2.Dialogs.SetHidePreviewTerminal(false);

            return result;
        }

        public override BatchActionContext CreateContext(Connection[] connections)
        {
            // A canceled dialog returns null, and ExecuteAction treats a null context as a cancel
            // and returns a Pending result.
            PuttyRebexDialogResult dialogResult = Diagnostics2.Dialogs.ShowConvertToPuttyRebexDialog();

            if (dialogResult.Canceled)
            {
                return null;
            }

            return new PuttyRebexConnectionArgument() { ConnectionType = dialogResult.TargetType };
        }
    }
}
