/*
 * Runs every connection-state operation of an RDMS data source through the same checks, then
 * passes it to the data source's client. Each method requires the server to meet a minimum version
 * (CanReadHandbook), connection states to be allowed in the current settings, a non-empty
 * identifier where one is taken, and a non-restricted runtime. If any check fails, the method
 * returns false or null without calling the client. Write operations report true only when the
 * client's result equals SaveResult.Saved.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
    public sealed class RdmsConnectionStateSource : ConnectionStatePolicyBase
    {
        #region Properties
        
        /// <summary>
        /// Compares the server version with a version string read from StringTable, passing true as
        /// the second argument. Every method below is gated on this property.
        /// </summary>
        public override bool CanReadHandbook => this.DataSource.IsServerVersionAtLeast(StringTable.DecodeString(873559), true);

        /// <summary>
        /// Reads a different StringTable entry from CanReadHandbook, so editing can require another
        /// minimum server version. No method in this class checks it.
        /// </summary>
        public override bool CanEditHandbook => this.DataSource.IsServerVersionAtLeast(StringTable.DecodeString(873589), true);

        /// <summary>
        /// Comes from the server info rather than from a version comparison. Only
        /// MarkRunningAsClosed checks it.
        /// </summary>
        public override bool SupportsMarkAsClosed => this.DataSource.ServerInfo.SupportsMarkAsClosedRunnings;

        /// <summary>
        /// Parent must be an RDMSConnectionDataSource. Otherwise the as cast yields null, and every
        /// member that reaches the server through DataSource would throw NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => this.Parent as RDMSConnectionDataSource;

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when every local check passes and the client's answer for this state
        /// ID equals SaveResult.Saved. Any other result means the state cannot be set.
        /// </summary>
        public override bool CanSetConnectionState(Guid connectionStateID)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connectionStateID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;
            
            return this.DataSource.Client.CanSetConnectionState(connectionStateID).Result == SaveResult.Saved;
        }

        /// <summary>
        /// The connection must not be null because its ID is read. The empty-ID check only rejects
        /// a connection that has no identifier. userName and dtCreation are passed to the client
        /// unchanged, including a null dtCreation.
        /// </summary>
        public override bool SetConnectionStateAt(Connection connection, string userName, DateTime? dtCreation)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connection.ID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;
            
            var result = this.DataSource.Client.SetConnectionStateAt(connection.ID, userName, dtCreation);
            
            return result.Result == SaveResult.Saved;
        }

        /// <summary>
        /// Returns null rather than an array when a check fails, so callers must handle null.
        /// </summary>
        public override ConnectionStateInformation[] GetConnectionStates()
        {
            if (!this.CanReadHandbook)
                return null;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return null;

            if (AppRuntime.IsRestricted)
                return null;
            
            return this.DataSource.Client.GetConnectionStates();
        }

        /// <summary>
        /// Only null and empty strings are filtered before parsing. A non-empty id that is not a
        /// GUID makes Guid.Parse throw FormatException.
        /// </summary>
        public override ConnectionStateInformationDetail GetConnectionStateDetail(string id, bool securityCheck = true)
        {
            if (!this.CanReadHandbook)
                return null;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return null;

            if (string.IsNullOrEmpty(id))
                return null;
            
            if (AppRuntime.IsRestricted)
                return null;
            
            return this.DataSource.Client.GetConnectionStateDetail(Guid.Parse(id));
        }

        /// <summary>
        /// Uses the same checks as GetConnectionStateDetail but calls the client's by-ID lookup. A
        /// malformed id likewise makes Guid.Parse throw.
        /// </summary>
        public override ConnectionStateInformationDetail GetConnectionStateDetailById(string id)
        {
            if (!this.CanReadHandbook)
                return null;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return null;

            if (string.IsNullOrEmpty(id))
                return null;

            if (AppRuntime.IsRestricted)
                return null;
            
            return this.DataSource.Client.GetConnectionStateDetailById(Guid.Parse(id));
        }

        /// <summary>
        /// Identifies the state through the connection's ID, whereas MarkConnectionClosedById takes
        /// a connection-state ID directly.
        /// </summary>
        public override bool MarkConnectionClosed(Connection connection)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connection.ID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;
            
            var result = this.DataSource.Client.MarkConnectionClosed(connection.ID);
            
            return result.Result == SaveResult.Saved;
        }

        public override bool MarkConnectionClosedById(Guid connectionStateID)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connectionStateID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;
            
            var result = this.DataSource.Client.MarkConnectionClosedById(connectionStateID);
            return result.Result == SaveResult.Saved;
        }

        /// <summary>
        /// Adds the SupportsMarkAsClosed capability check right after the version check. A server
        /// without that capability gets false without a request.
        /// </summary>
        public override bool MarkRunningAsClosed(Guid connectionStateID)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!this.SupportsMarkAsClosed)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connectionStateID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;
            
            var result = this.DataSource.Client.MarkRunningAsClosed(connectionStateID);
            return result.Result == SaveResult.Saved;
        }

        /// <summary>
        /// As with the other writes, any client result other than SaveResult.Saved becomes false.
        /// </summary>
        public override bool ClearConnectionState(Guid connectionStateID)
        {
            if (!this.CanReadHandbook)
                return false;

            if (!DataSourceManager.CurrentSettings.AllowConnectionStates)
                return false;

            if (connectionStateID == Guid.Empty)
                return false;

            if (AppRuntime.IsRestricted)
                return false;

            var result = this.DataSource.Client.ClearConnectionState(connectionStateID);
            return result.Result == SaveResult.Saved;
        }

        #endregion
    }
}
