/*
 * Stores and loads connection handbook pages and their history records in SQL tables whose names
 * begin with the parent data source's table prefix. Every method reaches the database through
 * ParentProvider, which creates named parameters and runs either a command or a query returning a
 * DataTable. Each write sends one INSERT, UPDATE or DELETE statement built from the page's fields.
 * Each read runs a SELECT and turns every returned DataRow into an object through ReadPage or
 * ReadPageHistory. Null input makes writes do nothing and makes reads return null.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
namespace App
{
    public class SqlConnectionHandbookPageStore : HandbookProviderBase
    {
        public SqlConnectionHandbookPageStore()
            : base()
        {
        }
        /// <summary>
        /// Both flags are fixed to true, matching the update and search methods this store
        /// implements.
        /// </summary>
        public override bool IsEditable
        {
            get { return true; }
        }
        public override bool IsSearchable
        {
            get { return true; }
        }
        /// <summary>
        /// Parent cast with "as", so a Parent of any other type yields null here, and every method
        /// below would then throw a NullReferenceException on its first use of it.
        /// </summary>
        protected SqlDataSource2 ParentProvider
        {
            get
            {
                return Parent as SqlDataSource2;
            }
        }
        /// <summary>
        /// Writes all twelve stored columns, creation and modification fields included, so the
        /// caller must fill ID and the dates before calling; nothing is generated here.
        /// </summary>
        public override void InsertPage(ConnectionHandbookPage page)
        {
            if (page == null)
            {
                return;
            }
            IDbDataParameter[] parameters = new IDbDataParameter[]{ ParentProvider.CreateParameter("ID", page.ID),
                ParentProvider.CreateParameter("ConnectionID", page.ConnectionID),
                ParentProvider.CreateParameter("Name", page.Name),
                ParentProvider.CreateParameter("Data", page.Data),
                ParentProvider.CreateParameter("SortPriority", page.SortPriority),
                ParentProvider.CreateParameter("Default", page.Default),
                ParentProvider.CreateParameter("CreationDate", page.CreationDate),
                ParentProvider.CreateParameter("CreationUsername", page.CreationUsername),
                ParentProvider.CreateParameter("CreationLoggedUsername", page.CreationLoggedUsername),
                ParentProvider.CreateParameter("ModifiedDate", page.ModifiedDate),
                ParentProvider.CreateParameter("ModifiedUsername", page.ModifiedUsername),
                ParentProvider.CreateParameter("ModifiedLoggedUsername", page.ModifiedLoggedUsername) };
            // Default is wrapped in backquotes because it is an SQL keyword and would not parse as
            // a bare column name; the table prefix goes into the text through string.Format, while
            // every value travels as a parameter.
            ParentProvider.ExecuteCommand(string.Format("INSERT INTO `{0}druidatsessionshandbookpage`    (                            ID,    ConnectionID,    Name,    Data,    SortPriority,    `Default`,    CreationDate,    CreationUsername,    CreationLoggedUsername,    ModifiedDate,    ModifiedUsername,    ModifiedLoggedUsername)            VALUES             (                            @ID,    @ConnectionID,    @Name,    @Data,    @SortPriority,    @Default,    @CreationDate,    @CreationUsername,    @CreationLoggedUsername,    @ModifiedDate,    @ModifiedUsername,    @ModifiedLoggedUsername)", ParentProvider.SQLTablePrefix), parameters);
        }
        /// <summary>
        /// Removes the single row whose ID equals page.ID; only the ID of the passed page is used,
        /// and a page with no stored row simply matches nothing.
        /// </summary>
        public override void DeletePage(ConnectionHandbookPage page)
        {
            if (page == null)
            {
                return;
            }
            IDbDataParameter[] parameters = new IDbDataParameter[]{ ParentProvider.CreateParameter("ID", page.ID) };
            ParentProvider.ExecuteCommand(string.Format("DELETE FROM `{0}druidatsessionshandbookpage` WHERE ID = @ID;", ParentProvider.SQLTablePrefix), parameters);
        }
        /// <summary>
        /// Deletes one history record by its own ID, not by page or connection, so clearing a
        /// page's whole history means calling this once per record.
        /// </summary>
        public override void DeletePageHistory(ConnectionHandbookPageHistory history)
        {
            if (history == null)
            {
                return;
            }
            IDbDataParameter[] parameters = new IDbDataParameter[]{ ParentProvider.CreateParameter("ID", history.ID) };
            ParentProvider.ExecuteCommand(string.Format("DELETE FROM `{0}druidatsessionshandbookpagehistory` WHERE ID = @ID;", ParentProvider.SQLTablePrefix), parameters);
        }
        /// <summary>
        /// Returns null for a null connection or a null table, but an empty array when the
        /// connection simply has no pages, so callers must handle both.
        /// </summary>
        public override ConnectionHandbookPage[] GetPages(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            // The connection ID goes through ToDbValue before it becomes a parameter, unlike the
            // page IDs used by the write methods.
            IDbDataParameter[] parameters = new IDbDataParameter[] { ParentProvider.CreateParameter("ConnectionID", ParentProvider.ToDbValue(connection.ID, null)) };
            // Ascending SortPriority fixes the order of the returned array, for example priorities
            // 3, 1, 2 come back as 1, 2, 3.
            DataTable table = ParentProvider.ExecuteDataTable(string.Format("SELECT * FROM `{0}druidatsessionshandbookpage` WHERE ConnectionID = @ConnectionID ORDER BY SortPriority Asc;", ParentProvider.SQLTablePrefix), parameters);
            if (table == null)
            {
                return null;
            }
            List<ConnectionHandbookPage> pages = new List<ConnectionHandbookPage>();
            foreach (DataRow row in table.Rows)
            {
                pages.Add(ReadPage(row));
            }
            return pages.ToArray();
        }
        /// <summary>
        /// Same shape as GetPages, but reads the history table and converts rows with
        /// ReadPageHistory.
        /// </summary>
        public override ConnectionHandbookPageHistory[] GetPageHistories(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            IDbDataParameter[] parameters = new IDbDataParameter[] { ParentProvider.CreateParameter("ConnectionID", ParentProvider.ToDbValue(connection.ID, null)) };
            // Ordering by ModifiedDate ascending puts the oldest change first in the returned
            // array.
            DataTable table = ParentProvider.ExecuteDataTable(string.Format("SELECT * FROM `{0}druidatsessionshandbookpagehistory` WHERE ConnectionID = @ConnectionID ORDER BY ModifiedDate Asc;", ParentProvider.SQLTablePrefix), parameters);
            if (table == null)
            {
                return null;
            }
            List<ConnectionHandbookPageHistory> histories = new List<ConnectionHandbookPageHistory>();
            foreach (DataRow row in table.Rows)
            {
                histories.Add(ReadPageHistory(row));
            }
            return histories.ToArray();
        }
        /// <summary>
        /// Null or empty text returns null rather than every page, so an empty search box yields no
        /// result set.
        /// </summary>
        public override ConnectionHandbookPage[] SearchPages(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return null;
            }
            // Wrapping in % turns the LIKE into a substring match: "vpn" becomes "%vpn%" and
            // matches any Name containing it; a % or _ inside the user's text is passed unchanged
            // and keeps its LIKE meaning.
            searchText = "%" + searchText + "%";
            IDbDataParameter[] parameters = new IDbDataParameter[]{ ParentProvider.CreateParameter("SearchString", searchText) };
            // Only the Name column is searched, not Data, and the match spans all connections, not
            // one.
            DataTable table = ParentProvider.ExecuteDataTable(string.Format("SELECT * FROM `{0}druidatsessionshandbookpage` WHERE Name LIKE @SearchString ORDER BY SortPriority Asc;", ParentProvider.SQLTablePrefix), parameters);
            if (table == null)
            {
                return null;
            }
            List<ConnectionHandbookPage> pages = new List<ConnectionHandbookPage>();
            foreach (DataRow row in table.Rows)
            {
                pages.Add(ReadPage(row));
            }
            return pages.ToArray();
        }
        /// <summary>
        /// Overwrites the editable and modification columns of the row with the same ID; creation
        /// date and creation users are left out, so they keep the values written at insert time.
        /// </summary>
        public override void UpdatePage(ConnectionHandbookPage page)
        {
            if (page == null)
            {
                return;
            }
            IDbDataParameter[] parameters = new IDbDataParameter[]{ ParentProvider.CreateParameter("ConnectionID", page.ConnectionID),
                ParentProvider.CreateParameter("Name", page.Name),
                ParentProvider.CreateParameter("Data", page.Data),
                ParentProvider.CreateParameter("SortPriority", page.SortPriority),
                ParentProvider.CreateParameter("Default", page.Default),
                ParentProvider.CreateParameter("ModifiedDate", page.ModifiedDate),
                ParentProvider.CreateParameter("ModifiedUsername", page.ModifiedUsername),
                ParentProvider.CreateParameter("ModifiedLoggedUsername", page.ModifiedLoggedUsername),
                ParentProvider.CreateParameter("ID", page.ID) };
            // An ID with no stored row makes the UPDATE affect no rows; nothing here inserts a
            // missing page.
            ParentProvider.ExecuteCommand(string.Format("UPDATE `{0}druidatsessionshandbookpage` SET    ConnectionID = @ConnectionID,    Name = @Name,    Data = @Data,    SortPriority = @SortPriority,    `Default` = @Default,    ModifiedDate = @ModifiedDate,    ModifiedUsername = @ModifiedUsername,    ModifiedLoggedUsername = @ModifiedLoggedUsername  WHERE ID = @ID;", ParentProvider.SQLTablePrefix), parameters);
        }
        /// <summary>
        /// Fills a new page from one result row; each column is copied only when it is neither
        /// null, DBNull nor empty, otherwise the property keeps the value the constructor gave it.
        /// </summary>
        private static ConnectionHandbookPage ReadPage(DataRow row)
        {
            ConnectionHandbookPage page = new ConnectionHandbookPage();
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ID"]))
            {
                page.ID = row["ID"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionID"]))
            {
                page.ConnectionID = row["ConnectionID"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Name"]))
            {
                page.Name = row["Name"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Data"]))
            {
                page.Data = row["Data"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["SortPriority"]))
            {
                // A direct unboxing cast, so the column must come back as a 32-bit int; any other
                // numeric type in the row throws InvalidCastException.
                page.SortPriority = (int)row["SortPriority"];
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Default"]))
            {
                // Convert.ToBoolean accepts numeric values as well as booleans, so a stored 1
                // reads as true and 0 as false.
                page.Default = Convert.ToBoolean(row["Default"]);
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationDate"]))
            {
                // The date is turned into text and parsed back with the current culture, so this
                // relies on ToString and DateTime.Parse using the same culture settings.
                page.CreationDate = DateTime.Parse(row["CreationDate"].ToString());
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationUsername"]))
            {
                page.CreationUsername = row["CreationUsername"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["CreationLoggedUsername"]))
            {
                page.CreationLoggedUsername = row["CreationLoggedUsername"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedDate"]))
            {
                page.ModifiedDate = DateTime.Parse(row["ModifiedDate"].ToString());
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedUsername"]))
            {
                page.ModifiedUsername = row["ModifiedUsername"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedLoggedUsername"]))
            {
                page.ModifiedLoggedUsername = row["ModifiedLoggedUsername"].ToString();
            }
            return page;
        }
        /// <summary>
        /// Builds a history record the same way ReadPage builds a page, null-checking each column
        /// first; the row must contain every column read here, or the indexer throws
        /// ArgumentException.
        /// </summary>
        private static ConnectionHandbookPageHistory ReadPageHistory(DataRow row)
        {
            ConnectionHandbookPageHistory history = new ConnectionHandbookPageHistory();
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ID"]))
            {
                history.ID = row["ID"].ToString();
            }
            // HistoryType and ConnectionHandbookPageID exist only on history rows, the latter
            // linking the record back to its page.
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["HistoryType"]))
            {
                history.HistoryType = row["HistoryType"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionHandbookPageID"]))
            {
                history.ConnectionHandbookPageID = row["ConnectionHandbookPageID"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ConnectionID"]))
            {
                history.ConnectionID = row["ConnectionID"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Name"]))
            {
                history.Name = row["Name"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["Data"]))
            {
                history.Data = row["Data"].ToString();
            }
            // History rows carry only modification fields, so no creation date or creation user is
            // read for them.
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedDate"]))
            {
                history.ModifiedDate = DateTime.Parse(row["ModifiedDate"].ToString());
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedUsername"]))
            {
                history.ModifiedUsername = row["ModifiedUsername"].ToString();
            }
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["ModifiedLoggedUsername"]))
            {
                history.ModifiedLoggedUsername = row["ModifiedLoggedUsername"].ToString();
            }
            return history;
        }
    }
}
