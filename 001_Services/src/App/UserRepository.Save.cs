/*
 * Saves repository records, personal connection settings and the current user's protected security
 * settings to tables whose names start with Database.SQLTablePrefix. Repository and role saves run
 * inside a transaction the caller passes in. They first query whether a row exists, then update or
 * insert, and return true when the update path ran. The personal-connection and user-security
 * saves open their own connection and transaction instead. They commit on success; on any
 * exception they roll back, pass the exception to the parent's handler and show an error dialog
 * without rethrowing. Audit columns take the current UTC time and ids from UserSession, with 0 as
 * the fallback.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
	public partial class UserRepository : RepositoryBase
	{
		#region Service Save

		/// <summary>
		/// Inserts a new repository in the database
		/// </summary>
		/// <param name="repository"></param>
		/// <param name="transaction"></param>
		private void InsertRepository(RepositoryEntity repository, IDbTransaction transaction)
		{
			// A null or empty image and null settings are stored as DBNull, so those columns
			// become NULL. CreatedBy and LastChangeUser both take CurrentUserInfoId, while
			// LastChangeUserID takes CurrentUserId.
			var parameters =
				new IDbDataParameter[]
				{
					Database.CreateParameter("ID", Database.ToDbValue(repository.ID, null)),
					Database.CreateParameter("Name", repository.Name),
					Database.CreateParameter("Description", repository.Description),
					Database.CreateParameter("ImageBytes", DbType.Binary, ArrayUtils.IsNullOrEmpty(repository.ImageBytes) ? DBNull.Value : (object)repository.ImageBytes),
					Database.CreateParameter("ImageName", ValueConverter.GetInt(repository.ImageName, 0)),
					Database.CreateParameter("IsAllowedOffline", repository.IsAllowedOffline),
					Database.CreateParameter("RepositorySettings", DbType.String, repository.RepositorySettings == null ? DBNull.Value : (object)repository.RepositorySettings.Serialize()),
					Database.CreateParameter("CreationTime", DateTime.UtcNow),
					Database.CreateParameter("LastChange", DateTime.UtcNow),
					Database.CreateParameter("CreatedBy", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
					Database.CreateParameter("LastChangeUserID", ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
					Database.CreateParameter("LastChangeUser", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0))
				};

			// Only the table prefix is formatted into the SQL text; every value is passed through
			// the parameters built above.
			Database.ExecuteCommand(string.Format("INSERT INTO {0}Entities (ID, Name, Description, ImageBytes, ImageName, IsAllowedOffline, RepositorySettings, CreationTime, LastChange, CreatedBy, LastChangeUserID, LastChangeUser) VALUES (@ID, @Name, @Description, @ImageBytes, @ImageName, @IsAllowedOffline, @RepositorySettings, @CreationTime, @LastChange, @CreatedBy, @LastChangeUserID, @LastChangeUser)", Database.SQLTablePrefix), transaction, parameters, -1);
		}

		/// <summary>
		/// Checks whether a repository with the same identifier exists
		/// </summary>
		private bool RepositoryIdExists(RepositoryEntity repository, IDbTransaction transaction)
		{
			if (repository == null)
			{
				return false;
			}

			var parameters =
				new IDbDataParameter[]
				{
					Database.CreateParameter("ID", Database.ToDbValue(repository.ID, null))
				};

			// ExecuteScalar gives null when the query matches no row, so any non-null result,
			// whatever its value, means the ID is already stored.
			return Database.ExecuteScalar<object>(string.Format("SELECT 1 FROM {0}Entities WHERE ID = @ID", Database.SQLTablePrefix), transaction, parameters) != null;
		}

		/// <summary>
		/// Checks whether another repository already uses the same name
		/// </summary>
		private bool RepositoryNameExists(RepositoryEntity repository, IDbTransaction transaction)
		{
			if (repository == null)
			{
				return false;
			}

			// The ID <> @ID condition leaves out the repository's own row, so keeping the current
			// name is not reported as a clash; only a different repository with the same name
			// makes this return true.
			string sql = string.Format("SELECT 1 FROM {0}Entities WHERE Name = @Name AND ID <> @ID", Database.SQLTablePrefix);
			var parameters =
				new IDbDataParameter[]
				{
					Database.CreateParameter("ID", Database.ToDbValue(repository.ID, null)),
					Database.CreateParameter("Name", repository.Name)
				};

			return Database.ExecuteScalar<object>(sql, transaction, parameters) != null;
		}

		/// <summary>
		/// Updates a repository in the database
		/// </summary>
		/// <param name="repository"></param>
		/// <param name="transaction"></param>
		private void UpdateRepository(RepositoryEntity repository, IDbTransaction transaction)
		{
			// A null repository is ignored, and no command is sent.
			if (repository == null)
			{
				return;
			}

			// CreationTime and CreatedBy are left out, so an update keeps the original creation
			// audit values and changes only the last-change fields. ID is listed last, in the same
			// place it holds in the statement.
			var parameters =
				new IDbDataParameter[]
				{
					Database.CreateParameter("Name", repository.Name),
					Database.CreateParameter("Description", repository.Description),
					Database.CreateParameter("ImageBytes", DbType.Binary, ArrayUtils.IsNullOrEmpty(repository.ImageBytes) ? DBNull.Value : (object)repository.ImageBytes),
					Database.CreateParameter("ImageName", ValueConverter.GetInt(repository.ImageName, 0)),
					Database.CreateParameter("IsAllowedOffline", repository.IsAllowedOffline),
					Database.CreateParameter("RepositorySettings", DbType.String, repository.RepositorySettings == null ? DBNull.Value : (object)repository.RepositorySettings.Serialize()),
					Database.CreateParameter("LastChange", DateTime.UtcNow),
					Database.CreateParameter("LastChangeUserID", ValueConverter.GetInt(UserSession.CurrentUserId, 0)),
					Database.CreateParameter("LastChangeUser", ValueConverter.GetInt(UserSession.CurrentUserInfoId, 0)),
					Database.CreateParameter("ID", Database.ToDbValue(repository.ID, null))
				};

			// The number of affected rows is not examined, so an ID with no matching row goes
			// unreported.
			Database.ExecuteCommand(
				string.Format("UPDATE {0}Entities SET Name = @Name, Description = @Description, ImageBytes = @ImageBytes, ImageName = @ImageName, IsAllowedOffline = @IsAllowedOffline, RepositorySettings = @RepositorySettings, LastChange = @LastChange, LastChangeUserID = @LastChangeUserID, LastChangeUser = @LastChangeUser WHERE ID = @ID", Database.SQLTablePrefix)
				, transaction
				, parameters
				, -1);
		}

		#endregion

		#region Service Save  Repository Settings
		/// <summary>
		/// Each call inserts a new Settings row with a freshly generated Guid as its ID, linked to
		/// the current UserInfoID. No existing row is updated.
		/// </summary>
		private void SavePersonalConnections(string serializedConfig)
		{
			using (IDbConnection existingConnection = this.Database.OpenConnection(null, false))
			{
				this.Database.OpenConnection(existingConnection);

				// The insert and commit both run on this transaction, so a failure before Commit
				// leaves nothing stored once the rollback runs.
				IDbTransaction existingTransaction = existingConnection.BeginTransaction();
				try
				{
					var parameters =
						new IDbDataParameter[]
						{
							Database.CreateParameter("NativeSerializedConfig", serializedConfig),
							Database.CreateParameter("SettingID", Database.ToDbValue(Guid.NewGuid(), null)),
							Database.CreateParameter("ID", Database.ToDbValue(UserSession.UserInfoID, null))
						};

					Database.ExecuteCommand(string.Format("INSERT INTO {0}Settings(NativeSerializedConfig,ID,UserInfoID) values(@NativeSerializedConfig, @SettingID ,@ID)", Database.SQLTablePrefix), existingTransaction, parameters, -1);

					existingTransaction.Commit();
				}
				catch (Exception ex)
				{
					//Log and Rollback
					RollbackQuietly(existingTransaction);
					bool handled = base.Parent.HandleExceptionInSaveRepositorySettingTransations(ex, false);
					// The error is reported only through this dialog and is not rethrown, so the
					// caller carries on as if the save had finished.
					AppHost.Dialogs.ShowError(Messages.UnableToSavePersonalConnectionsCrLfCrLf + ex.Message);
				}
			}
		}
		#endregion

		#region Service Save GlobalSecurity

		/// <summary>
		/// Save the user's security
		/// </summary>
		private void SaveUser()
		{
			using (IDbConnection existingConnection = this.Database.OpenConnection(null, false))
			{
				this.Database.OpenConnection(existingConnection);

				IDbTransaction existingTransaction = existingConnection.BeginTransaction();
				try
				{
					// The custom security is serialized to XML and protected with the user info id
					// string before it is written to CryptedSecurity.
					var parameters =
						new IDbDataParameter[]
						{
							Database.CreateParameter("CryptedSecurity", UserSecurityEntity.ProtectCustomSecurity(UserSession.UserInfoID.ToString(), UserSession.CustomSecurity.ToXml())),
							Database.CreateParameter("ID", Database.ToDbValue(UserSession.UserInfoID, null))
						};

					Database.ExecuteCommand(string.Format("UPDATE {0}UserSecurities SET CryptedSecurity = @CryptedSecurity WHERE UserInfoID = @ID", Database.SQLTablePrefix), existingTransaction, parameters, -1);

					existingTransaction.Commit();
					// The cached user is cleared only after the commit succeeds. If the update
					// fails, the catch block runs instead and the cache is left as it was.
					ClearCachedUser();
				}
				catch (Exception ex)
				{
					//Log and Rollback
					RollbackQuietly(existingTransaction);
					bool handled = base.Parent.HandleExceptionInSaveRepositorySettingTransations(ex, false);
					AppHost.Dialogs.ShowError(Messages.UnableToSaveUser + Environment.NewLine + ex.Message);
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns true when an existing row was updated and false when a new row was inserted.
		/// Both paths use the caller's transaction, so committing is up to the caller.
		/// </summary>
		private bool SaveRepository(RepositoryEntity repository, IDbTransaction transaction)
		{
			if (RepositoryIdExists(repository, transaction))
			{
				UpdateRepository(repository, transaction);
				return true;
			}
			else
			{
				InsertRepository(repository, transaction);
				return false;
			}
		}

		/// <summary>
		/// Runs two separate exist-then-save steps, first for the account row and then for the user
		/// security row. The return value reflects only the second step: true when existing
		/// security was saved and false when it was inserted.
		/// </summary>
		private bool SaveRole(RoleEntity roleEntity, IDbTransaction transaction)
		{
			if (AccountExists(roleEntity, transaction))
			{
				SaveUser2(roleEntity, transaction);
			}
			else
			{
				SaveUserAccount(roleEntity, transaction);
			}

			if (UserIdExists(roleEntity, transaction))
			{
				SaveUserSecurity(roleEntity, transaction);
				return true;
			}
			else
			{
				InsertUserSecurity(roleEntity, transaction);
				return false;
			}
		}
	}
}
