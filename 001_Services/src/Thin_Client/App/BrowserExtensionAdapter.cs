/*
 * Implements the browser-extension contract by forwarding every property and method to static
 * members of AuditConstants, passing the connection and flags through unchanged. The class keeps
 * no state, so each answer reflects whatever AuditConstants returns at call time. The Can* checks
 * share one shape: a connection plus a flag, which is silent for most of them and forClipboard for
 * CanCopy.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class BrowserExtensionAdapter : IBrowserExtension, IConnectionType
	{
		#region Properties / Public
		public Guid BrowserId
		{
			get
			{
				return AuditConstants.BrowserId;
			}
		}
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953481);
			}
		}
		#endregion

		#region Methods / Public
		public BrowserExtensionMetaData GetMetaData(Connection connection)
		{
			return AuditConstants.GetMetaData(connection);
		}
		public string GetBrowserUrl(Connection connection)
		{
			return AuditConstants.GetBrowserUrl(connection);
		}
		public string GetBrowserName(Connection connection)
		{
			return AuditConstants.GetBrowserName(connection);
		}
		public bool CanOpen(Connection connection, bool silent)
		{
			return AuditConstants.CanOpen(connection, silent);
		}
		public bool CanEdit(Connection connection, bool silent)
		{
			return AuditConstants.CanEdit(connection, silent);
		}
		public bool CanDelete(Connection connection, bool silent)
		{
			return AuditConstants.CanDelete(connection, silent);
		}

		public bool CanCopy(Connection connection, bool forClipboard)
		{
			return AuditConstants.CanCopy(connection, forClipboard);
		}
		/// <summary>
		/// Callers may omit silent here; it defaults to false before it is forwarded.
		/// </summary>
		public bool CanShare(Connection connection, bool silent = false)
		{
			return AuditConstants.CanShare(connection, silent);
		}
		public bool CanRun(Connection connection, bool silent)
		{
			return AuditConstants.CanRun(connection, silent);
		}
		public bool CanSync(Connection connection, bool silent)
		{
			return AuditConstants.CanSync(connection, silent);
		}
		#endregion
	}
}
