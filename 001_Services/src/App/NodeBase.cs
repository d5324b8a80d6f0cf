using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Base of the stores of a data source's to-do items. The base stores none: a data source without
	/// to-do items answers with empty lists.
	/// </summary>
	public abstract class NodeBase
	{
		/// <summary>
		/// The query that reads the to-do items (the table is named <c>Todo</c> in the query; {0} is the
		/// table prefix); the caller adds its WHERE clause.
		/// </summary>
		protected const string SELECT_TODO_JOIN_REQUEST = "SELECT Todo.* FROM {0}Todo Todo ";

		/// <summary>The statement that updates a to-do item ({0} is the table prefix).</summary>
		protected const string UPDATE_MESSAGE_SQL = "UPDATE {0}Todo SET DueDate = @DueDate, Name = @Name, Priority = @Priority, Data = @Data, ClosedDate = @ClosedDate, ClosedByUserID = @ClosedByUserID, IsPrivate = @IsPrivate, CustomField1 = @CustomField1, CustomField2 = @CustomField2, CustomField3 = @CustomField3, Text = @Text, Status = @Status, AssignedToUserID = @AssignedToUserID, ModifiedDate = @ModifiedDate, ModifiedByMachineName = @ModifiedByMachineName, ModifiedByMachineUser = @ModifiedByMachineUser WHERE TodoID = @TodoID";

		/// <summary>Gets or sets the data source the store belongs to.</summary>
		public DataSourceBase Parent { get; set; }

		/// <summary>Gets whether the store keeps to-do items.</summary>
		public virtual bool SupportsTodos
		{
			get { return false; }
		}

		/// <summary>Gets whether the data source's server is recent enough for the to-do items.</summary>
		public virtual bool HasServerVersion
		{
			get { return SupportsTodos; }
		}

		/// <summary>Gets the to-do items matching a filter.</summary>
		public virtual List<TodoEntity> GetTodos(TodoFilter filter)
		{
			return new List<TodoEntity>();
		}

		/// <summary>Gets whether a to-do item exists.</summary>
		public virtual bool TodoExists(Guid todoId)
		{
			return false;
		}

		/// <summary>Saves a to-do item (ignored by a store without to-do items).</summary>
		public virtual void SaveTodo(TodoEntity todo)
		{
			if (!SupportsTodos)
			{
				Logger.Log("This data source keeps no to-do items; the item was not saved.");
			}
		}

		/// <summary>Deletes the to-do items of an entry.</summary>
		public virtual void DeleteByConnection(Connection connection, IDbTransaction transaction)
		{
		}

		/// <summary>Readies the to-do items of an entry before it is saved.</summary>
		public virtual void PrepareConnection(Connection connection, IDbTransaction transaction)
		{
		}

		/// <summary>Deletes the to-do items of an entry that is being deleted.</summary>
		public void DeleteTodosFromCache(Connection connection, IDbTransaction transaction)
		{
			if (connection != null && SupportsTodos)
			{
				DeleteByConnection(connection, transaction);
			}
		}
	}
}
