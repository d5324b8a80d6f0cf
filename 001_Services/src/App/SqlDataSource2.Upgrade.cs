/*
 * Applies data source settings inside a single database transaction, and provides the row-reading,
 * parameter-building and command-text helpers that the SqlDataSource2 class uses around its
 * queries. Both Upgrade overloads follow the same path: obtain a connection, open it, call
 * SaveDataSourceSettings inside one transaction, then commit. On any exception they roll back,
 * show the error text and do not rethrow. LoadConnections reads rows into ConnectionRecord
 * objects, turns them into Connection objects and then disposes the records. DeleteConnection may
 * write a log row before it deletes, and both statements use the caller's transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
namespace App
{
	public abstract partial class SqlDataSource2 : DataSourceBase
	{
		/// <summary>
		/// A null connection from CreateConnection makes this return silently. Failures are shown
		/// in a dialog and not rethrown, so the caller cannot tell a failed save from a successful
		/// one.
		/// </summary>
		public void Upgrade(DataSourceSettings settings, string connectionstring)
		{
			using (IDbConnection connection = CreateConnection(connectionstring))
			{
				if (connection == null) return;

				OpenConnection(connection);

				using (IDbTransaction transaction = connection.BeginTransaction())
				{
					try
					{
						SaveDataSourceSettings(settings, transaction);

						transaction.Commit();
					}
					catch (Exception e)
					{
						RollbackQuietly(transaction);

						Diagnostics2.Dialogs.ShowMessage(e.ToString());
					}
				}
			}
		}

		/// <summary>
		/// This connection is not taken through a using block, so the finally block disposes it;
		/// the null-conditional call keeps the early return for a null connection from throwing
		/// there.
		/// </summary>
		public override void Upgrade(DataSourceSettings settings)
		{
			IDbConnection connection = OpenConnection(null, false);

			try
			{
				if (connection == null) return;

				OpenConnection(connection);

				using (IDbTransaction transaction = connection.BeginTransaction())
				{
					try
					{
						SaveDataSourceSettings(settings, transaction);

						transaction.Commit();
					}
					catch (Exception e)
					{
						RollbackQuietly(transaction);

						Diagnostics2.Dialogs.ShowMessage(e.ToString());
					}
				}
			}
			finally
			{
				connection?.Dispose();
			}
		}

		/// <summary>
		/// Writes one file for each upgrade step, named by its version number padded to three
		/// digits plus a suffix. For example, version 7 becomes "007" and version 1234 stays
		/// "1234", because PadLeft never truncates. WriteAllText overwrites any file that already
		/// exists.
		/// </summary>
		public void ExportScripts(string outputPath)
		{
			foreach (DatabaseUpgradeStep u in upgradeScripts)
			{
				string parentpath = outputPath;
				string filepath = System.IO.Path.Combine(parentpath,
					u.VersionNumber.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + StringTable.DecodeString(37396));

				string statement = u.Statement;
				if (statement != null)
				{
					statement = statement.Trim();
				}

				// A null or whitespace-only statement is replaced with default text, so each step
				// still produces a file.
				if (string.IsNullOrEmpty(statement))
				{
					statement = StringTable.DecodeString(1181);
				}

				System.IO.File.WriteAllText(filepath, statement);
			}
		}

		/// <summary>
		/// Nothing is saved when the runtime is restricted or no user id is known;
		/// GetValueOrDefault turns a missing id into Guid.Empty.
		/// </summary>
		public override void SaveRoamingSetting(UserRoamingSettingType type, string uuid, string propValue)
		{
			if (AppRuntime.IsRestricted) return;

			Guid userID = CurrentUser2.UserInfoID.GetValueOrDefault();

			if (userID == Guid.Empty) return;

			// An empty value goes to the overload that takes only the user and type, instead of
			// storing an empty string.
			if (string.IsNullOrEmpty(propValue))
			{
				SaveUserRoamingSetting(userID, type);
				return;
			}

			if (string.IsNullOrEmpty(uuid))
			{
				uuid = Guid.NewGuid().ToString();
			}

			// The choice between update and insert checks only the setting type, not the uuid.
			if (HasUserRoamingSetting(type))
			{
				SaveUserRoamingSetting(type, uuid, propValue, userID);
			}
			else
			{
				InsertUserRoamingSetting(type, uuid, propValue, userID);
			}
		}

		/// <summary>
		/// The value is computed inside a BusyScope. The thank-you message appears only when
		/// sending returns true, and errors are logged with their message instead of being
		/// rethrown.
		/// </summary>
		public void DumpSchema(string schemaname = null)
		{
			try
			{
				string schema;

				using (BusyScope mydump = new BusyScope())
				{
					schema = GetCacheKeyPrefix();
				}

				if (OnlineAccountService.SendFormattedSupportMessage(schema, schemaname))
				{
					Diagnostics2.Dialogs.ShowMessage(Messages.YourDatabaseSchemaWasSentToUsForAnalysisThankYou);
				}
			}
			catch (Exception e)
			{
				bool isRetryable = Logger.IsRetryable(e);

				var displayexception = Diagnostics2.Dialogs.LogError(
					string.Format(Messages.SchemaDumpFailedWithErrorXXY, Environment.NewLine, e.Message), false);
			}
		}

		public virtual bool HasLoginUserName()
		{
			return !string.IsNullOrEmpty(DBLoginUserName);
		}

		public virtual bool HasLoginPassword()
		{
			return !string.IsNullOrEmpty(SafeDBLoginPassword);
		}

		public override bool SupportsTransactions()
		{
			return true;
		}

		/// <summary>
		/// Splits the text on semicolons that are outside single or double quotes, keeping the
		/// quote characters. A quote closes only on the same character, so an apostrophe inside
		/// double quotes does not toggle quoting. For example, a='x;y';b gives "a='x;y'" and "b",
		/// and "a;;b" gives "a", "" and "b". A trailing semicolon adds no empty entry because the
		/// buffer is empty at the end, and empty input returns an empty array.
		/// </summary>
		public string[] SplitStatements(string connectionString)
		{
			List<string> cx = new List<string>();

			var isInsideQuote = false;
			var quoteChar = ' ';
			var bufferCameBeBroken = new List<char>();

			for (var i = 0; i < connectionString.Length; i++)
			{
				if (!isInsideQuote && (connectionString[i] == '\'' || connectionString[i] == '"'))
				{
					quoteChar = connectionString[i];
					bufferCameBeBroken.Add(connectionString[i]);
					isInsideQuote = true;

					continue;
				}

				if (isInsideQuote && connectionString[i] == quoteChar)
				{
					quoteChar = ' ';
					isInsideQuote = false;
					bufferCameBeBroken.Add(connectionString[i]);

					continue;
				}

				if (!isInsideQuote && connectionString[i] == ';')
				{
					cx.Add(new string(bufferCameBeBroken.ToArray()));
					bufferCameBeBroken.Clear();

					continue;
				}

				bufferCameBeBroken.Add(connectionString[i]);
			}

			if (bufferCameBeBroken.Count > 0)
			{
				cx.Add(new string(bufferCameBeBroken.ToArray()));
			}

			return cx.ToArray();
		}

		/// <summary>
		/// The table name, parameter count and set section fill format slots 0, 1 and 2 in that
		/// order.
		/// </summary>
		public virtual string FormatMessage(string tableName, int maxParameters, string setSection)
		{
			return string.Format(StringTable.DecodeString(37421), tableName, maxParameters, setSection);
		}

		/// <summary>
		/// Both overloads build the same single version parameter. This one runs on a bare
		/// connection through ExecuteNonQuery with 120, while the transaction overload uses
		/// ExecuteCommand with -1.
		/// </summary>
		public virtual void UpdateVersion(int newVersion, IDbConnection connection)
		{
			string versionStatement = SettingTableName;

			IDbDataParameter[] parameters = new[]
			{
				CreateParameter(StringTable.DecodeString(37466), (object)newVersion)
			};

			ExecuteNonQuery(versionStatement, connection, parameters, 120);
		}

		public virtual void UpdateVersion(int newVersion, IDbTransaction transaction)
		{
			string versionStatement = SettingTableName;

			IDbDataParameter[] parameters = new[]
			{
				CreateParameter(StringTable.DecodeString(37466), (object)newVersion)
			};

			ExecuteCommand(versionStatement, transaction, parameters, -1);
		}

		internal virtual void SaveConnections(IEnumerable<Connection> connections, IDbTransaction transaction)
		{
		}

		/// <summary>
		/// The reader is closed before CollectConnections runs, so the conversion works only on the
		/// buffered records. Each record is disposed once the Connection array has been built.
		/// </summary>
		internal Connection[] LoadConnections(Guid parentID, IDbTransaction transaction)
		{
			using (Profiler.Begin(StringTable.DecodeString(34647), true, ProfilerLevel.FineLevel1))
			{
				List<Connection> connections = new List<Connection>();
				List<ConnectionRecord> records = new List<ConnectionRecord>();

				using (IDbCommand command = BuildCommand(transaction.Connection, parentID))
				{
					command.Transaction = transaction;

					// BuildCommandText returns null unless FineLevel2 profiling is active, so the
					// inner scope's label is formatted only when it will be used.
					using (Profiler.Begin(BuildCommandText(command.CommandText), true, ProfilerLevel.FineLevel2))
					{
						using (IDataReader reader = command.ExecuteReader())
						{
							FillConnectionRecords(reader, records);
						}
					}
				}

				CollectConnections(records, connections);

				foreach (ConnectionRecord record in records)
				{
					record.Dispose();
				}

				return connections.ToArray();
			}
		}

		/// <summary>
		/// The prefix and table name fill slots 0 and 1 of the query, and LoadSettings maps the
		/// returned table.
		/// </summary>
		internal virtual DataSourceSettings LoadDataSourceSettings(IDbTransaction transaction)
		{
			string commandText = string.Format(StringTable.DecodeString(37499), SQLTablePrefix, TableName);

			DataTable table = ExecuteDataTable(commandText, null, transaction);

			return LoadSettings(table);
		}

		internal virtual string ResolveName(string connectionString,
			string currentTextEntryContents = null, int? usageSource = null)
		{
			return connectionString;
		}

		/// <summary>
		/// Tolerates null so callers can pass a possibly missing connection straight through.
		/// </summary>
		internal virtual void OpenConnection(IDbConnection connection)
		{
			if (connection == null) return;

			connection.Open();
		}

		internal virtual string GetDefaultScript(int upgradeNumber = 1)
		{
			return StringTable.DecodeString(1181);
		}

		internal virtual string GetFallbackScript(int upgradeNumber = 1)
		{
			return StringTable.DecodeString(1181);
		}

		/// <summary>
		/// A null or empty array adds nothing; otherwise parameters are added in array order.
		/// </summary>
		protected static void AddParameters(IDbCommand command, IDbDataParameter[] parameters)
		{
			if (ArrayUtils.IsNullOrEmpty(parameters)) return;

			foreach (IDbDataParameter param in parameters)
			{
				int index = command.Parameters.Add(param);
			}
		}

		/// <summary>
		/// Each parameter is folded into the text in collection order through FormatParameter.
		/// </summary>
		protected static string BuildCommandText(IDbCommand command)
		{
			if (!ApplicationHost.ProviderSettings.IsActivated(ProfilerLevel.FineLevel2)) return null;

			string text = StringTable.DecodeString(37624) + command.CommandText;

			return command.Parameters.Cast<IDataParameter>()
				.Aggregate(text, DelegateCache.Instance.FormatParameter);
		}

		protected static string BuildCommandText(string query)
		{
			return StringTable.DecodeString(37624) + query;
		}

		/// <summary>
		/// A database NULL becomes Guid.Empty, so callers cannot tell it apart from a stored empty
		/// GUID.
		/// </summary>
		protected static Guid ReadGuid(IDataReader reader, int column)
		{
			Guid? guid = ReadNullableGuid(reader, column);
			if (guid.HasValue) return guid.Value;

			return Guid.Empty;
		}

		/// <summary>
		/// A null reader or a NULL column both yield 0.
		/// </summary>
		protected static int ReadInt(IDataReader reader, int column)
		{
			if (reader == null) return 0;
			if (reader.IsDBNull(column)) return 0;

			return reader.GetInt32(column);
		}

		/// <summary>
		/// The value is accepted either as a native Guid or as text; text that is not GUID-shaped
		/// makes the Guid constructor throw FormatException.
		/// </summary>
		protected static Guid? ReadNullableGuid(IDataReader reader, int column)
		{
			if (reader == null) return null;
			if (reader.IsDBNull(column)) return null;

			object value = reader.GetValue(column);

			if (value is Guid) return (Guid)value;

			return new Guid(value.ToString());
		}

		protected static string ReadString(IDataReader reader, int column)
		{
			if (reader == null) return null;
			if (reader.IsDBNull(column)) return null;

			return reader.GetString(column);
		}

		/// <summary>
		/// DBNull.Value is the ADO.NET marker for SQL NULL, so a null string is stored as NULL.
		/// </summary>
		protected static object ToDbValue(string value)
		{
			if (value == null) return DBNull.Value;

			return value;
		}

		protected void AddParameter(IDbCommand command, string paramName, object value)
		{
			if (command == null) return;

			IDbDataParameter param = command.CreateParameter();
			param.ParameterName = paramName;
			param.Value = value;
			int i = command.Parameters.Add(param);
		}

		/// <summary>
		/// An empty hook called before a step runs; derived sources override it.
		/// </summary>
		protected virtual void OnScriptExecuting(DatabaseUpgradeStep us)
		{
		}

		protected virtual void OnUpgradeFinished(bool hasSucceeded)
		{
			if (hasSucceeded) return;

			Diagnostics2.Dialogs.ShowMessage(Messages.DatabaseUpgradeSuccessful);
		}

		protected virtual void OnScriptExecuted(DatabaseUpgradeStep us)
		{
		}

		protected virtual void OnUpgradeCompleted(bool hasSucceeded)
		{
		}

		/// <summary>
		/// The connection exists when the scalar count is above zero.
		/// </summary>
		protected virtual bool ConnectionExists(Guid databaseId, IDbTransaction transaction)
		{
			IDbDataParameter[] parameters = new[]
			{
				CreateParameter(StringTable.DecodeString(34640), ToDbValue((object)databaseId, null))
			};

			return (ExecuteScalar(String.Format(StringTable.DecodeString(37633),
				SQLTablePrefix), transaction, parameters) > 0);
		}

		protected override RepositoryBase CreateSchemaUpgrader()
		{
			return new UserRepository();
		}

		/// <summary>
		/// When action logging is enabled, a log row with UTC time, user name, user info id and
		/// connection id is written first. Because it shares the transaction, a rollback removes it
		/// together with the delete.
		/// </summary>
		protected virtual void DeleteConnection(Connection connection, IDbTransaction transaction)
		{
			if (Log.CanRegisterActions)
			{
				string sql = String.Format(StringTable.DecodeString(37726), SQLTablePrefix);

				List<IDbDataParameter> parameters = new List<IDbDataParameter>();
				parameters.Add(CreateParameter(StringTable.DecodeString(37934), (object)DateTime.UtcNow));
				parameters.Add(CreateParameter(StringTable.DecodeString(37961), ToDbValue(CurrentUser2.UserName2)));
				parameters.Add(CreateParameter(StringTable.DecodeString(37996), ToDbValue(CurrentUser2.CurrentUserInfoId)));
				parameters.Add(CreateParameter(StringTable.DecodeString(34640), ToDbValue((object)connection.ID, null)));

				int rowcount = ExecuteCommand(sql, transaction, parameters.ToArray(), -1);
			}

			var parametersConnection = new[]
			{
				CreateParameter(StringTable.DecodeString(34640), ToDbValue((object)connection.ID, null)),
			};

			// The delete itself runs whether or not logging happened, keyed by the same connection
			// id parameter name.
			int rowcountConnection = ExecuteCommand(String.Format(StringTable.DecodeString(38043),
				SQLTablePrefix), transaction, parametersConnection, -1);
		}
	}
}
