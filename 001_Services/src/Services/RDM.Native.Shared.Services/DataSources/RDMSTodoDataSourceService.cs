/*
 * Reads and saves to-do items through a parent RDMS connection data source. Reads turn the given
 * filter into the server's own filter type. Saves stamp the current user on the item before
 * sending it, and warn the user if the server rejects it. The server-version check and both
 * operations need the parent to be an RDMSConnectionDataSource.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace App
{
    public sealed class RdmsTodoDataSource : NodeBase
    {
        public RdmsTodoDataSource()
        {
        }

        public override bool HasServerVersion { get { return !String.IsNullOrEmpty(ConnectionDataSource.ServerVersion); } }

        /// <summary>
        /// The as cast yields null for any other parent type, so this node must sit under an RDMS
        /// connection source.
        /// </summary>
        protected RDMSConnectionDataSource ConnectionDataSource { get { return Parent as RDMSConnectionDataSource; } }

        public override List<TodoEntity> GetTodos(TodoFilter filter)
        {
            if (filter == null) { return null; }

            var rdmsfilter = new RDMSTodoFilter();
            rdmsfilter.TodoID = filter.TodoID;
            rdmsfilter.ConnectionID = filter.ConnectionID;
            rdmsfilter.UserInfoIDs = filter.UserInfoID;
            rdmsfilter.DueStartDateTime = filter.DueStartDateTime;
            rdmsfilter.DueEndDateTime = filter.DueEndDateTime;
            rdmsfilter.CreationStartDateTime = filter.CreationStartDateTime;
            rdmsfilter.CreationEndDateTime = filter.CreationEndDateTime;
            rdmsfilter.Active = filter.Active;
            // Status values are cast to int for the server filter. A null or empty array leaves
            // Status at its default.
            if (!ArrayUtils.IsNullOrEmpty(filter.Status)) { rdmsfilter.Status = filter.Status.Cast<int>().ToArray(); }

            var todos = ConnectionDataSource.Client.GetTodo(rdmsfilter);
            // A null server reply is passed on as null, not as an empty list.
            return todos != null ? todos.ToList() : null;
        }

        public override void PrepareConnection(Daldevel.RemoteDesktopManager.Business.Connection con, IDbTransaction tran)
        {
        }

        public override void SaveTodo(TodoEntity todo)
        {
            if (todo == null) { return; }

            todo.UserInfoID = UserSession.UserInfoID;

            BaseResultEntity retVal = ConnectionDataSource.Client.Update(todo);
            // On failure only a warning dialog is shown. Nothing is thrown and the caller gets no
            // result.
            if (retVal.Result != SaveResult.OK)
            {
                bool ok = AppHost.Dialogs.ShowWarning(Messages.UnableToSaveToDo, (string)retVal, false);
            }
        }
    }
}
