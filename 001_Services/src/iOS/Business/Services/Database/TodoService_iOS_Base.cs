using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	public abstract partial class SqlTodoRepository : NodeBase
	{
		#region SuperClass

			/// <summary>
			/// The 'as' cast gives null when Parent is not a SqlDataSource2, and every method below
			/// dereferences the result without a check.
			/// </summary>
			protected SqlDataSource2 Database
			{
				get { return this.Parent as SqlDataSource2; }
			}

			#region Overrides of NodeBase

			public override bool SupportsTodos
			{
				get { return true; }
			}

			#endregion
		#endregion

		#region Methods (4) 
#region Public Methods (4) 
		public override void DeleteByConnection(Daldevel.RemoteDesktopManager.Business.Connection parentConnection, IDbTransaction transaction)
		{
			var parameters = new[]
            {
                Database.CreateParameter("@ConnectionID", Database.ToDbValue(parentConnection.ID, null)),
            };
			int nRow = Database.ExecuteCommand(String.Format(@"DELETE FROM {0}Todo WHERE ConnectionID = @ConnectionID", Database.SQLTablePrefix), transaction, parameters, -1);
		}
		
		/// <summary>
		/// Returns null for a null filter or a null result table, and otherwise a list that may be
		/// empty; a filter with no criteria set runs the base query without a WHERE clause.
		/// </summary>
		public override List<TodoEntity> GetTodos(TodoFilter searchCriteria)
		{
			if (searchCriteria == null)
			{
				return null;
			}

			string query = String.Format(SELECT_TODO_JOIN_REQUEST, Database.SQLTablePrefix);

			List<IDbDataParameter> parameters = new List<IDbDataParameter>();
			// Each criterion adds its parameters and exactly one matching entry here, so
			// parameters is non-empty exactly when filters is.
			var filters = new List<string>();

			if (searchCriteria.TodoID != null)
			{
				parameters.Add(Database.CreateParameter("@TodoID", Database.ToDbValue(searchCriteria.TodoID, null)));
				filters.Add("Todo.TodoID = @TodoID");
			}

			if (searchCriteria.ConnectionID != null)
			{
				parameters.Add(Database.CreateParameter("@ConnectionID", Database.ToDbValue(searchCriteria.ConnectionID, null)));
				filters.Add("Todo.ConnectionID = @ConnectionID");
			}

            // Each user ID gets its own numbered parameter: three IDs give
            // @AssignedToUserID0,@AssignedToUserID1,@AssignedToUserID2, which are placed inside an
            // IN list.
            if (!ArrayUtils.IsNullOrEmpty(searchCriteria.UserInfoID))
            {
                int index = 0;
                string str = null;
                searchCriteria.UserInfoID.ForEach(x =>
                {
                    string name = @"@AssignedToUserID" + index.ToString(CultureInfo.InvariantCulture);
                    parameters.Add(Database.CreateParameter(name, Database.ToDbValue(x, null)));
                    index++;
                    str = str != null ? str + @"," + name : name;
                });

                // With one ID an equality test is used, and @AssignedToUserID0 is the name the
                // loop created for that single value.
                if (searchCriteria.UserInfoID.Length == 1)
                {
                    filters.Add(@"Todo.AssignedToUserID = @AssignedToUserID0");
                }
                else
                {
                    filters.Add(@"Todo.AssignedToUserID IN (" + str + @")");
                }
            }

            // Builds @Status0, @Status1 and so on in the same way as the user filter, but passes
            // each status value unconverted rather than through ToDbValue.
            if (!ArrayUtils.IsNullOrEmpty(searchCriteria.Status))
            {
                int index = 0;
                string str = null;
                searchCriteria.Status.ForEach(x =>
                {
                    string name = @"@Status" + index.ToString(CultureInfo.InvariantCulture);
                    parameters.Add(Database.CreateParameter(name, x));
                    index++;
                    str = str != null ? str + @"," + name : name;
                });

                if (searchCriteria.Status.Length == 1)
                {
                    filters.Add(@"Todo.Status = @Status0");
                }
                else
                {
                    filters.Add(@"Todo.Status IN (" + str + @")");
                }

            }
            
			// Applied only when both bounds are set; a start or end date on its own is ignored,
			// and BETWEEN includes both bounds.
			if (searchCriteria.DueStartDateTime != null && searchCriteria.DueEndDateTime != null)
			{
				parameters.Add(Database.CreateParameter("@listOfStartTime", searchCriteria.DueStartDateTime));
				parameters.Add(Database.CreateParameter("@listOfEndTime", searchCriteria.DueEndDateTime));
				filters.Add(@"Todo.DueDate BETWEEN @listOfStartTime AND @listOfEndTime");
			}

            // Like the due-date range, this needs both creation bounds before it adds any filter.
            if (searchCriteria.CreationStartDateTime != null && searchCriteria.CreationEndDateTime != null)
            {
                parameters.Add(Database.CreateParameter("@CreationStartDateTime", searchCriteria.CreationStartDateTime));
                parameters.Add(Database.CreateParameter("@CreationEndDateTime", searchCriteria.CreationEndDateTime));
                filters.Add(@"Todo.CreationDate BETWEEN @CreationStartDateTime AND @CreationEndDateTime");
            }

			var sqlQueryBuilder = new StringBuilder(query);

			// Because every filter comes with at least one parameter, this check adds WHERE only
			// when some filter follows.
			if (parameters.Count > 0)
			{
				sqlQueryBuilder.AppendLine(@"WHERE");
			}

			for (int i = 0; i < filters.Count; ++i)
			{
				sqlQueryBuilder.Append(filters[i]);

				// AND is appended after every filter except the last, which gets only a line
				// break, so the conditions are combined and not alternatives.
				if (filters.Count > 1 && i < filters.Count - 1)
				{
					sqlQueryBuilder.AppendLine(@"AND");
				}
				else
				{
					sqlQueryBuilder.AppendLine(String.Empty);
				}
			}

			DataTable results = Database.ExecuteDataTable(sqlQueryBuilder.ToString(), parameters.ToArray());

			if (results == null)
			{
				return null;
			}

			var todos = new List<TodoEntity>();
			// Each row is mapped by the entity's own FromDataRow, so the columns returned by the
			// base query must match what that method reads.
			foreach (DataRow row in results.Rows)
			{
				var todo = new TodoEntity();
				todo.FromDataRow(row);
				todos.Add(todo);
			}

			return todos;
		}
		
		public override void SaveTodo(TodoEntity insertTodo)
		{
			if (insertTodo == null)
			{
				return;
			}

			// On insert, the creator comes from the session and not from the entity.
			// ClosedByUserID is set to the session user only when a ClosedDate is present and is
			// DBNull otherwise.
			if (!this.TodoExists(insertTodo.ID))
			{
				var parameters = new[]
				{
					Database.CreateParameter("@TodoID", Database.ToDbValue(insertTodo.ID, null)),
					Database.CreateParameter("@ConnectionID", Database.ToDbValue(insertTodo.ConnectionID, null)),
					Database.CreateParameter("@DueDate", insertTodo.DueDate),
					Database.CreateParameter("@Name", insertTodo.Name),
					Database.CreateParameter("@Priority", insertTodo.Priority),
					Database.CreateParameter("@Data", insertTodo.Data),
					Database.CreateParameter("@CreatedByUserID", Database.ToDbValue(UserSession.UserInfoID, null)),
					Database.CreateParameter("@ClosedDate", insertTodo.ClosedDate.HasValue? insertTodo.ClosedDate.Value : (object) DBNull.Value),
					Database.CreateParameter("@ClosedByUserID", insertTodo.ClosedDate.HasValue? Database.ToDbValue(UserSession.UserInfoID, null) : (object) DBNull.Value),
					Database.CreateParameter("@IsPrivate", insertTodo.IsPrivate),
					Database.CreateParameter("@CustomField1", insertTodo.CustomField1),
					Database.CreateParameter("@CustomField2", insertTodo.CustomField2),
					Database.CreateParameter("@CustomField3", insertTodo.CustomField3),
					Database.CreateParameter("@Text", insertTodo.Comment),
					Database.CreateParameter("@Status", insertTodo.Status),
					Database.CreateParameter("@AssignedToUserID", insertTodo.AssignedToUserID.HasValue? Database.ToDbValue(insertTodo.AssignedToUserID.Value, null): (object)DBNull.Value),
                    Database.CreateParameter("@CreationDate", insertTodo.CreationDate),
                    Database.CreateParameter("@CreatedByMachineName", ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                    Database.CreateParameter("@CreatedByMachineUser", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
                    Database.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    Database.CreateParameter("@ModifiedByMachineName", ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                    Database.CreateParameter("@ModifiedByMachineUser", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0))
                };
                int nRow = Database.ExecuteCommand(String.Format(@" INSERT INTO {0}Todo (TodoID, ConnectionID, DueDate, Name, Priority, Data, ClosedDate, IsPrivate, CustomField1, CustomField2, CustomField3, Text, Status, AssignedToUserID, CreatedByUserID, ClosedByUserID, CreationDate, CreatedByMachineName, CreatedByMachineUser)
                                                                            VALUES (@TodoID, @ConnectionID, @DueDate, @Name, @Priority, @Data, @ClosedDate, @IsPrivate, @CustomField1, @CustomField2, @CustomField3, @Text, @Status, @AssignedToUserID, @CreatedByUserID, @ClosedByUserID, @CreationDate, @CreatedByMachineName, @CreatedByMachineUser)", Database.SQLTablePrefix), parameters);
			}
			else
			{
				var parameters = new[]
				{
					Database.CreateParameter("@DueDate", insertTodo.DueDate),
					Database.CreateParameter("@Name", insertTodo.Name),
					Database.CreateParameter("@Priority", insertTodo.Priority),
					Database.CreateParameter("@Data", insertTodo.Data),
					Database.CreateParameter("@CreatedByUserID", Database.ToDbValue(UserSession.UserInfoID, null)),
					Database.CreateParameter("@ClosedDate", insertTodo.ClosedDate.HasValue? insertTodo.ClosedDate.Value : (object) DBNull.Value),
					Database.CreateParameter("@ClosedByUserID", insertTodo.ClosedDate.HasValue? Database.ToDbValue(UserSession.UserInfoID, null) : (object) DBNull.Value),
					Database.CreateParameter("@IsPrivate", insertTodo.IsPrivate),
					Database.CreateParameter("@CustomField1", insertTodo.CustomField1),
					Database.CreateParameter("@CustomField2", insertTodo.CustomField2),
					Database.CreateParameter("@CustomField3", insertTodo.CustomField3),
					Database.CreateParameter("@Text", insertTodo.Comment),
					Database.CreateParameter("@Status", insertTodo.Status),
					Database.CreateParameter("@AssignedToUserID", insertTodo.AssignedToUserID.HasValue? Database.ToDbValue(insertTodo.AssignedToUserID.Value, null): (object)DBNull.Value),
                    Database.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    Database.CreateParameter("@ModifiedByMachineName", ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
                    Database.CreateParameter("@ModifiedByMachineUser", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
					Database.CreateParameter("@TodoID", Database.ToDbValue(insertTodo.ID, null))
				};
                int nRow = Database.ExecuteCommand(String.Format(UPDATE_MESSAGE_SQL, Database.SQLTablePrefix), parameters);
			}
		}

		public override bool TodoExists(Guid todoID)
		{
			var parameters = new[]
            {
                Database.CreateParameter("@TodoID", Database.ToDbValue(todoID, null))
            };

			var nRow = Database.ExecuteScalar(String.Format(@"SELECT COUNT(1) FROM {0}Todo WHERE TodoID = @TodoID", Database.SQLTablePrefix), parameters);
			return (nRow > 0);
		}

		#endregion Public Methods

		#endregion Methods 
	}
}
