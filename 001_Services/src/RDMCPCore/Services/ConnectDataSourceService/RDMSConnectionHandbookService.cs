/*
 * Reads and writes handbook pages and their history for a connection by passing each call to the
 * RDMS data source's client. Write-style methods return early on a null argument and return
 * nothing to the caller. Read methods return the client's arrays directly. CanReadHandbook and
 * CanWriteHandbook compare the server version with StringTable entries, but none of these methods
 * checks them.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace App
{
    public sealed class RdmsHandbookSource : HandbookProviderBase
    {
        #region Properties

        public override bool CanReadHandbook => this.DataSource.IsServerVersionAtLeast(StringTable.DecodeString(873559), true);

        /// <summary>
        /// Uses a different StringTable entry from CanReadHandbook, so writing can require another
        /// minimum server version.
        /// </summary>
        public override bool CanWriteHandbook => this.DataSource.IsServerVersionAtLeast(StringTable.DecodeString(873574), true);

        /// <summary>
        /// Parent must be an RDMSConnectionDataSource, or the as cast yields null and every client
        /// call throws NullReferenceException.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => this.Parent as RDMSConnectionDataSource;

        #endregion

        #region Methods

        public override void SavePage(ConnectionHandbookPage page)
        {
            if (page == null)
            {
                return;
            }

            var task = this.DataSource.Client.InsertHandbookPage(page);
        }

        /// <summary>
        /// Deletes the page on the server by its ID. page.ID must parse as a GUID, or Guid.Parse
        /// throws FormatException.
        /// </summary>
        public override void VerifyPage(ConnectionHandbookPage page)
        {
            if (page == null)
            {
                return;
            }

            var result = this.DataSource.Client.DeleteHandbookPage(Guid.Parse(page.ID));
        }

        public override void RemoveHistoryEntry(ConnectionHandbookPageHistory history)
        {
            if (history == null)
            {
                return;
            }

            var result = this.DataSource.Client.DeleteHandbookHistory(history.ID);
        }

        /// <summary>
        /// Unlike GetPageHistory, this method has no null check, so connection must not be null.
        /// </summary>
        public override ConnectionHandbookPage[] GetPages(Connection connection)
        {
            return this.DataSource.Client.GetHandbookPages(connection.ID);
        }

        public override ConnectionHandbookPageHistory[] GetPageHistory(Connection connection)
        {
            return connection == null ? null : this.DataSource.Client.GetHandbookHistory(connection.ID);
        }

        public override ConnectionHandbookPage[] GetPagesByName(string dropKey)
        {
            return (this.DataSource.Client.GetPagesByName(dropKey));
        }

        /// <summary>
        /// Passes the page to the client's update call, whereas SavePage uses the insert call.
        /// </summary>
        public override void ClonePage(ConnectionHandbookPage p)
        {
            if (p == null)
            {
                return;
            }

            var task = this.DataSource.Client.UpdateHandbookPage(p);
        }

        #endregion
    }
}
