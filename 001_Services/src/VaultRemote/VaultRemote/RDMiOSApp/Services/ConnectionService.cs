/*
 * Decides whether a connection may be opened, and edits connection status fields, showing dialogs
 * through AppHost and returning false where the user must be stopped. IsConnectionAllowed runs
 * three gates in order: CanOpenSession for the check-out rules on the connection and its linked
 * check-out target, IsAccessAllowed for the allowed time window, then the connection's status
 * flags. UpdateStatusMessages and ApplyConnectionStatus prompt for status text, save each changed
 * connection to the current data source and then refresh every tab title.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
	public static class ConnectionGuard
	{
		/// <summary>
		/// Validate the check out requirements of the connection and of its credential entry
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="showCredentialEntryAvailableMessage"></param>
		/// <returns></returns>
		public static bool CanOpenSession(Connection connection, bool showCredentialEntryAvailableMessage = true)
		{
			// A connection that is not found in the data source has no check-out state to test, so
			// it is allowed.
			if (ConnectionService2.FindConnection(connection.ID, null) == null)
			{
				return true;
			}

			// At each stage the check-out target, when present, is tested before the connection
			// itself, so its error is the one shown when both fail.
			var checkOutTarget = ConnectionLookup.GetCheckOutTarget(connection);
			if (checkOutTarget != null)
			{
				if (!CheckOutPolicy.CanCheckInOut(checkOutTarget))
				{
					// A failed CanCheckInOut only blocks in restricted mode; otherwise it is
					// passed over and the later steps decide.
					if (ConnectionEventLog.IsRestricted)
					{
						AppHost.Dialogs.ShowError(string.Format(Messages.CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode, checkOutTarget.Name.GetEntryName(checkOutTarget)), false);
						return false;
					}
				}
			}
			if (!CheckOutPolicy.CanCheckInOut(connection))
			{
				if (ConnectionEventLog.IsRestricted)
				{
					AppHost.Dialogs.ShowError(string.Format(Messages.CantDoTheSelectedActionOnXWhileInOfflineMode, connection.Name.GetEntryName(connection)), false);
					return false;
				}
			}

			if (checkOutTarget != null)
			{
				if (CheckOutPolicy.IsCheckOutRequired(checkOutTarget))
				{
					if (ConnectionEventLog.IsRestricted)
					{
						AppHost.Dialogs.ShowError(string.Format(Messages.CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired, checkOutTarget.Name.GetEntryName(checkOutTarget)), false);
						return false;
					}
				}
			}

			if (CheckOutPolicy.IsCheckOutRequired(connection))
			{
				if (ConnectionEventLog.IsRestricted)
				{
					AppHost.Dialogs.ShowError(string.Format(Messages.CantOpenXInOfflineModeWhenACheckOutIsRequired, connection.Name.GetEntryName(connection)), false);
					return false;
				}
			}

			// With state disabled on the current data source there is no check-out state to
			// compare against, so the remaining checks are skipped.
			if (!DataSourceManager.CurrentDataSource.State.Enable)
			{
				return true;
			}

			if (checkOutTarget != null)
			{
				var connectionStateDetail = ConnectionService2.CurrentDataSource.State.GetStateDetail(checkOutTarget.ID.ToString(), true);
				// A check-out held on the credential target blocks opening, and the error names
				// the user who created that state.
				if (CheckOutPolicy.IsCheckedOut(connectionStateDetail))
				{
					AppHost.Dialogs.ShowError(string.Format(Messages.TheCredentialEntryXIsCurrentlyCheckedOutByY, checkOutTarget.Name.GetEntryName(checkOutTarget), connectionStateDetail.CreationLoggedUserName), false);
					return false;
				}
			}
			ConnectionStateInformationDetail stateDetail = ConnectionService2.CurrentDataSource.State.GetStateDetail(connection.ID.ToString(), true);
			if (CheckOutPolicy.IsCheckedOut(stateDetail))
			{
				AppHost.Dialogs.ShowError(string.Format(Messages.TheSessionXIsCurrentlyCheckedOutByY, connection.Name.GetEntryName(connection), stateDetail.CreationLoggedUserName), false);
				return false;
			}

			// No state detail means nothing is checked out, so the entry may open only if its
			// policy allows opening without a check-out. The available-entry notice is sent only
			// outside restricted mode and when the caller asks for it.
			if (stateDetail == null)
			{
				if (checkOutTarget != null)
				{
					if (!CheckOutPolicy.CanOpenWithoutCheckOut(checkOutTarget))
					{
						AppHost.Dialogs.ShowError(string.Format(Messages.TheCredentialEntryXRequiresACheckOut, checkOutTarget.Name.GetEntryName(checkOutTarget)), false);
						return false;
					}
				}
				if (CheckOutPolicy.IsCheckOutEnabled(connection) && !ConnectionEventLog.IsRestricted && showCredentialEntryAvailableMessage)
				{
					AppHost.SessionRecorder.NotifyUserForAvailableCredentialEntry(connection);
				}
				if (!CheckOutPolicy.CanOpenWithoutCheckOut(connection))
				{
					AppHost.Dialogs.ShowError(string.Format(Messages.TheSessionXRequiresACheckOut, connection.Name.GetEntryName(connection)), false);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Validate that the connection can be opened
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="showCredentialEntryAvailableMessage"></param>
		/// <returns></returns>
		public static bool IsConnectionAllowed(Connection connection, bool showCredentialEntryAvailableMessage = true)
		{
			if (connection == null) return false;

			if (!CanOpenSession(connection, showCredentialEntryAvailableMessage))
			{
				return false;
			}

			if (!IsAccessAllowed(connection))
			{
				return false;
			}

			bool canOpenDirectly = !ConnectionRestrictions.IsDisabled(connection) && !ConnectionRestrictions.IsLocked(connection, UserSession.CurrentUserInfoId, UserSession.IsAdministrator) && !ConnectionRestrictions.IsWarning(connection) && !ConnectionRestrictions.IsExpired(connection) && !ConnectionRestrictions.IsInformational(connection);
			if (canOpenDirectly)
			{
				return true;
			}

			// Expired entries pass here when the settings enable connection after expiration. An
			// informational status only stops the user when a status message exists, so an
			// informational entry with an empty message falls through to return true.
			if (ConnectionRestrictions.IsDisabled(connection) || ConnectionRestrictions.IsLocked(connection, UserSession.CurrentUserInfoId, UserSession.IsAdministrator) ||
				ConnectionRestrictions.IsWarning(connection) || (ConnectionRestrictions.IsExpired(connection) && !DataSourceManager.CurrentSettings.EnableConnectionAfterExpiration) || (!String.IsNullOrEmpty(connection.StatusMessage) && ConnectionRestrictions.IsInformational(connection)))
			{
				string message = connection.StatusMessage;
				if (String.IsNullOrEmpty(message))
				{
					message = string.Format(Messages.ThisSessionCantBeOpenedWithTheStatus, ConnectionRestrictions.GetStatusAsString(connection.Status));
				}
				if (ConnectionRestrictions.IsLocked(connection))
				{
					message += Environment.NewLine + Messages.LockedBy + connection.StatusLockedBy;
				}
				// Order matters. Informational returns the dialog's answer. Disabled, locked or
				// expired entries that are not warnings get an error and false. Only a warning
				// lets the user go on, by pressing OK.
				if (ConnectionRestrictions.IsInformational(connection))
				{
					return AppHost.Dialogs.ShowInformationMessage(message);
				}
				if (!ConnectionRestrictions.IsWarning(connection))
				{
					AppHost.Dialogs.ShowError(message, false);
					return false;
				}
				return AppHost.Dialogs.ShowInformationQuestion(message) == DialogResult.OK;
			}

			return true;
		}

		public static void UpdateStatusMessages(Connection[] connections)
		{
			// Without the enterprise license the call does nothing.
			if (!LicenseManager.CanUseEnterprise())
				return;

			if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connections))
				return;

			foreach (var connection in connections)
			{
				// Meta connections and entries the user may not edit are skipped. Each remaining
				// entry gets its own prompt, and a cancel skips only that entry.
				if (connection.ConnectionType != ConnectionType.MetaConnection)
				{
					if (UserSession.CanEditStatus(connection))
					{
						var result = AppHost.Dialogs.ShowInformationInputQuestion(connection, connection.StatusMessage);
						if (!result.Canceled)
						{
							connection.StatusMessage = result.Message;
							ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null, ConnectionDataSourceDestination.Current, true);
						}
					}
				}
			}

			// Tab titles are refreshed even when every prompt was canceled.
			AppHost.Dialogs.UpdateAllTabsTitle();
		}

		/// <summary>
		/// Validate that the access is allowed
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		private static bool IsAccessAllowed(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (UserSession.IsAdministrator)
			{
				return true;
			}

			// In restricted mode the local UTC clock is used, otherwise the data source's current
			// UTC time. The warning is shown, but the caller still acts on the returned value.
			var isTimeAllowed = TimeWindowValidator.IsCurrentTimeInside(connection.Security.GetAllowDate(), DataSourceManager.CurrentSettings.GetAllowDate(),
				ConnectionEventLog.IsRestricted ? DateTime.UtcNow : DataSourceManager.CurrentDataSource.CurrentUtcTime, ConnectionEventLog.IsRestricted);
			if (!isTimeAllowed)
			{
				AppHost.Dialogs.ShowWarning(string.Format(Messages.XCannotBeOpenedAtThisTime, connection.Name), false);
			}
			return isTimeAllowed;
		}

		/// <summary>
		/// Set the status of the entries
		/// </summary>
		/// <param name="status"></param>
		/// <param name="connections"></param>
		public static void ApplyConnectionStatus(StatusDefinition status, Connection[] connections)
		{
			if (!LicenseManager.CanUseEnterprise())
				return;

			if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(connections))
			{
				return;
			}

			// Permission on the first entry only decides whether to start; each entry is checked
			// again inside the loop.
			if (!UserSession.CanEditStatus(connections[0]))
			{
				return;
			}

			if (status == null)
			{
				return;
			}
			string message = null;

			foreach (var connection in connections)
			{
				if (connection.ConnectionType != ConnectionType.MetaConnection && UserSession.CanEditStatus(connection))
				{
					// The '(clear)' ID empties the status, message and locker without prompting.
					if (status.ID == "(clear)")
					{
						connection.Status = string.Empty;
						connection.StatusMessage = string.Empty;
						connection.StatusLockedBy = string.Empty;
					}
					else
					{
						// The prompt appears once, for the first editable entry, and its message
						// is reused for the rest. A cancel there returns before any entry is saved
						// and without refreshing tab titles.
						if (message == null)
						{
							var result = AppHost.Dialogs.ShowInformationInputQuestion(connection, ConnectionRestrictions.GetStatusDisplayName(status.ID));

							if (result.Canceled)
								return;

							message = result.Message;
						}
						connection.Status = status.ID;
						connection.StatusMessage = message;
						// Only the ReadOnlyWithLocker behavior records the current user as locker;
						// other statuses leave StatusLockedBy as it was.
						if (status.Behavior == ConnectionStatusBehavior.ReadOnlyWithLocker)
						{
							connection.StatusLockedBy = UserSession.CurrentUserInfoId;
						}
					}

					ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, null, ConnectionDataSourceDestination.Current, true);
				}
			}
			AppHost.Dialogs.UpdateAllTabsTitle();
		}
	}
}
