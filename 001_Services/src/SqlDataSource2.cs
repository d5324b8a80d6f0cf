/*
 * Part of an abstract OLE DB data source that reads cached connection rows, writes user settings
 * and overrides, checks a record's security, decides whether its stored state must be resolved
 * again, and runs database upgrade steps. ReadConnections turns a later result set of an already
 * open reader into Connection entries marked for a list update. The save methods build named
 * parameters, and only the override save uses a transaction. UpgradeDatabase walks the upgrade
 * scripts from the current DatabaseVersion, raising hooks around each step and advancing
 * DatabaseVersion as each step finishes. The virtual factory methods create OLE DB objects, so a
 * subclass can swap the provider.
 */
namespace App
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using System.Data.Common;
    using Daldevel.Application.Context;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Business.Forms;
    using Daldevel.RemoteDesktopManager.Business.Logging;
    using Daldevel.RemoteDesktopManager.Business.Network;
    using Daldevel.RemoteDesktopManager.Data.Models;
    using Daldevel.RemoteDesktopManager.Language;
    using Daldevel.RemoteDesktopManager.Methods;
    using Daldevel.RemoteDesktopManager.Utils;
    using Daldevel.RemoteDesktopManager.Utils.Extensions;
    using Daldevel.Utils;

    #endregion

    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        #region Internal

        /// <summary>
        /// Try to retrieve and enable data intelligent caching
        /// </summary>
        private void ReadConnections(IDataReader dr, List<Connection> connections)
        {
            // Returns without adding anything when the reader or the list is null or caching is
            // off, so the caller's list stays as it was.
            if (dr == null)
                return;
            if (connections == null)
                return;
            if (!CachingEnabled)
                return;

            // NextResult moves the reader past the result set it is on; if no further result set
            // exists, the list is left unchanged.
            if (!dr.NextResult())//Next is the security groups
                return;

            // Load columns indexes
            var col_ConnectionId = dr.GetOrdinal("ConnectionId");
            // Required columns are resolved once before the loop with GetOrdinal, which in the
            // standard ADO.NET readers throws when a name is absent.
            var col_SecurityGroupId = dr.GetOrdinal("SecurityGroupId");
            var col_ConnectionType = dr.GetOrdinal("ConnectionType");
            var col_HostGroupTypeHostGroupContainerId = dr.GetOrdinal("HostGroupTypeHostGroupContainerId");
            // This column is optional. TryGetOrdinal gives a negative index when it is missing,
            // and the check below lets the method read result sets without it.
            var col_SharedTemplateId = dr.TryGetOrdinal("SharedTemplateId");

            while (dr.Read())
            {
                // A null security group is only read here; the property is assigned below just
                // when a value exists, otherwise the Connection keeps its default.
                var securityGroupId = ReadNullableGuid(dr, col_SecurityGroupId);
                // Each row yields a light Connection carrying only ID, type (cast from the stored
                // int), group and the UpdateConnectionList action.
                var c = new Connection()
                {
                    ID = ReadGuid(dr, col_ConnectionId),
                    IntelligentCacheAction = IntelligentCacheAction.UpdateConnectionList,
                    ConnectionType = (ConnectionType)ReadInt(dr, col_ConnectionType),
                    Group = ReadString(dr, col_HostGroupTypeHostGroupContainerId),
                };

                if (securityGroupId.HasValue)
                    c.SecurityGroup = securityGroupId.Value;

                if (col_SharedTemplateId >= 0)
                {
                    var sharedTemplateId = ReadNullableGuid(dr, col_SharedTemplateId);
                    if (sharedTemplateId.HasValue)
                    {
                        // SharedTemplate becomes true only when the id equals
                        // ConnectionIdentity.Shared; a null or any other guid leaves it at its
                        // default.
                        if (sharedTemplateId.Value == ConnectionIdentity.Shared)
                            c.SharedTemplate = true;
                    }
                }

                connections.Add(c);
            }
        }


        private void SaveConnectionOverrides(string userName)
        {
            // The connection comes from OpenConnection(null, false), and the overload taking it is
            // called before BeginTransaction is used.
            using (var conn = OpenConnection(null, false))
            {
                OpenConnection(conn);

                var trans = conn.BeginTransaction();
                try
                {
                    // The table prefix is put into the query text through its String.Format
                    // placeholder.
                    var sql = String.Format(AddOverride.Query, SQLTablePrefix);
                    var stringValue = userName;
                    // Example: for a null or empty user name, both pUser and pUserHash are sent as
                    // DBNull; otherwise pUserHash is the 32-bit hash written as a decimal string.
                    var userNameHash = !String.IsNullOrEmpty(stringValue)
                        ? stringValue.GetHashCode32().ToString()
                        : null;

                    var ps = new List<IDbDataParameter>()
                    {
                        CreateParameter("pUser", String.IsNullOrEmpty(stringValue) ? (object)DBNull.Value : stringValue),
                        CreateParameter("pUserHash", !String.IsNullOrEmpty(userNameHash) ? (object)userNameHash : DBNull.Value),
                        CreateParameter("pUserInfoId", ToDbValue(CurrentUser2.UserInfoID, null)),
                    };

                    ExecuteCommand(sql, trans, ps.ToArray(), -1);

                    // The commit runs only after the command succeeds. Any exception rolls back,
                    // is logged and shown to the user, and is not rethrown, so callers get no
                    // failure signal.
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    RollbackQuietly(trans);

                    var captured = Logger.ExceptionCaptured(ex);

                    Diagnostics2.Dialogs.ShowMessage(Messages.UnableToSaveConnectionOverridesCrLfCrLf + ex.Message);
                }
            }
        }
        
        private void SaveUserRoamingSetting(UserRoamingSettingType type, string sectionName, string propertyName, Guid securityLevel)
        {
            // Unlike the override save, this runs a single command without a transaction.
            using (var conn = OpenConnection(null, false))
            {
                OpenConnection(conn);

                var ps = new List<IDbDataParameter>();
                ps.Add(CreateParameter("pPropertyName", propertyName));
                ps.Add(CreateParameter("pSectionName", sectionName));
                ps.Add(CreateParameter("pUserInfoId", ToDbValue(CurrentUser2.UserInfoID, null)));
                // The context id is passed as it stands, while the user info id and security level
                // go through ToDbValue.
                ps.Add(CreateParameter("pContextId", CurrentUser2.UserInfoContext));
                ps.Add(CreateParameter("pSecurity", ToDbValue(securityLevel, null)));
#pragma warning disable 612
                // Warning 612 reports use of an obsolete member, and it is suppressed only around
                // this parameter.
                ps.Add(CreateParameter("pUserSettingType", (int)type));
#pragma warning restore 612

                int NumRowsAffected = ExecuteCommand(AddUserSetting.Query, ps.ToArray());
            }
        }
        
        /// <returns>True if the security is valid, otherwise false</returns>
        private bool EnsureConnectionLoaded(ConnectionRecord record)
        {
            // With checks enabled and an offline hash present, the method returns true at once
            // without touching the record. Otherwise the record is decrypted and checked.
            if (!IsCheckEnabled || record.OfflineHash == null)
            {
                // Computed before OpenSecurityAndDecrypt, because that call can set OfflineHash;
                // the second log line then reports whether it was set.
                bool blockAndAsk = record.OfflineHash == null
                    && OptionManager.CurrentOption.IsDebugEnabled(DebugLevel.CloudCache);

                record.OpenSecurityAndDecrypt(this, true);

                if (blockAndAsk)
                    Logger.HandleError(String.Format("Cloud cache need to unlock the secure store, it's {0} blocking method",
                        String.IsNullOrEmpty(record.Data) ? "non" : String.Empty), DebugLevel.CloudCache, false);

                // An empty Data after decryption means nothing usable was unlocked, so false is
                // returned.
                if (String.IsNullOrEmpty(record.Data))
                    return false;

                record.SetSecureFieldsEncrypted(false);

                if (blockAndAsk)
                    Logger.HandleError(String.Format("Cloud cache blocking method {0}", record.OfflineHash == null ? "canceled" : "executed"), DebugLevel.CloudCache, false);

                // Even with data present, a hash that is still null gives false. Example: checks
                // disabled, hash present and Data non-empty gives true.
                if (record.OfflineHash == null)
                    return false;
            }
            return true;
        }

        private static bool IsUnattendedMode()
        {
            return Diagnostics2.Dialogs.IsUnattended;
        }

        private void LogUpgradeFailure(Exception ex, DatabaseUpgradeStep script)
        {
        }

        /// <summary>
        /// A null or empty name yields null instead of an exception; otherwise the name is used as
        /// the OLE DB connection string.
        /// </summary>
        public virtual IDbConnection CreateConnection(string dataSourceName)
        {
            if (String.IsNullOrEmpty(dataSourceName))
                return null;

            return new OleDbConnection(dataSourceName);
        }

        public override bool ResolveDataSourceState()
        {
            // Returns true as soon as any condition below holds, and false only when Version is
            // set, matches, and the user matches. An empty Version is filled from DatabaseInfo
            // unless the info is missing, its id is empty, or it is new.
            if (String.IsNullOrEmpty(this.Version))
            {
                if (this.DatabaseInfo == null)
                    return true;

                if (this.DatabaseInfo.DatabaseUniqueId == Guid.Empty)
                    return true;

                if (this.DatabaseInfo.IsNew)
                    return true;

                this.Version = this.DatabaseInfo.DatabaseUniqueId.ToString();
                this.VersionHash = this.DatabaseInfo.Hash;
            }

            if (String.IsNullOrEmpty(this.Version))
                return true;

            // Compared case-insensitively with the value from BuildSelectQuery; any difference
            // returns true.
            string hashCode = BuildSelectQuery();

            if (!this.Version.AreCaseInsensitiveEquals(hashCode))
                return true;

            if (this.DatabaseInfo != null)
            {
                var securityInfo = this.DatabaseInfo.SecurityInfo;
                if (securityInfo != null)
                {
                    // On a user mismatch the offline hash, user and entity are cleared, and the
                    // object is written back through the SecurityInfo property before returning
                    // true.
                    if (!this.ConnectionUserName.AreCaseInsensitiveEquals(securityInfo.OfflineUser))
                    {
                        securityInfo.OfflineHash = null;
                        securityInfo.OfflineUser = null;
                        securityInfo.OfflineUserEntity = null;
                        this.DatabaseInfo.SecurityInfo = securityInfo;
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool UpgradeDatabase(bool setProperties, Logger.ProgressHandler progressHandler = null)
        {
            // With no upgrade required the method returns true early, but only when not
            // unattended; unattended runs go on into the step loop.
            bool silent = IsUnattendedMode();

            if (!this.IsUpgradeRequired)
            {
                if (!silent)
                    return true;
            }

            // From here, setProperties or SilentUpdate also suppress the prompt and the logging
            // check.
            silent = silent || setProperties || this.SilentUpdate;

            if (!silent)
            {
                // If the user declines, AllowNonUpgradedDataSource alone decides between true and
                // false.
                if (!Diagnostics2.Dialogs.ShowConfirmation(
                        $"{Messages.ADatabaseUpgradeIsRequiredIfYouDontUpgradeTheDataSourceWillNotBeAvailableUpgradeNow} {Environment.NewLine}{LabelSource.lblDataSourceName}: {Name}, {LabelSource.lblCurrentVersion} {this.DatabaseVersion}, {LabelSource.lblTargetVersion} {UpgradeScriptCount}",
                        false, System.Windows.Forms.MessageBoxIcon.Warning))
                {
                    if (OptionManager.CurrentOption.AllowNonUpgradedDataSource)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (!silent)
            {
                // Interactive runs also need IsLoggingEnabled to pass for the given handler before
                // any step runs.
                if (!IsLoggingEnabled(progressHandler))
                {
                    return false;
                }
            }

            // Declared outside the try so the catch can hand the failing step to
            // LogUpgradeFailure; it is reset to null once the regular loop ends.
            DatabaseUpgradeStep script = null;

            try
            {
                var message = silent ? Messages.InitializingDataSource : Messages.UpgradingDatabase;
                Diagnostics2.Dialogs.ShowProgressWindow(message, 500);

                OnUpgradeCompleted(silent);

                int stopAt;

                // StopAtStep applies only when non-zero on a development computer. Example:
                // DatabaseVersion 5 and UpgradeScriptCount 8 run indexes 5, 6 and 7, logged as
                // steps 6 to 8, and leave DatabaseVersion at 8.
                if (this.StopAtStep != 0 && AppInfo.IsDevelopmentComputer)
                    stopAt = this.StopAtStep;
                else
                    stopAt = UpgradeScriptCount;

                for (int i = this.DatabaseVersion; i < stopAt; i++)
                {
                    script = this.upgradeScripts[i];
                    // A disabled script ends the loop unless AllowBetaDatabaseUpgrade is set;
                    // DatabaseVersion then stays at that script's index.
                    if (!script.Enabled && !this.AllowBetaDatabaseUpgrade)
                        break;

                    var automaticMessage = String.Format("Database upgrade step {0} on Version:{1} ", i + 1, this.Name);
                    Logger.Message(automaticMessage, progressHandler);

                    Logger.Info(automaticMessage);

                    if (OptionManager.CurrentOption.IsDebugEnabled(DebugLevel.DebugDB))
                    {
                        Logger.HandleError("Database Upgrade statement: " + script.Statement, DebugLevel.DebugDB, false);
                    }

                    // Hook exceptions are logged and ignored. An exception from script.Execute is
                    // not caught here, so it reaches the outer catch with DatabaseVersion still at
                    // the last completed step.
                    try
                    {
                        OnScriptExecuted(script);
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable("Ignoring " +
                                 "\nException:{0}");
                        bool captured = Logger.IsRetryable(ex);
                        Logger.Message("Ignoring " +
                                    "\nException:" + ex, progressHandler);
                    }

                    script.Execute(this);

                    Logger.HandleError("Database upgrade step ok", DebugLevel.DebugDB, false);

                    try
                    {
                        OnScriptExecuting(script);
                    }
                    catch (Exception ex)
                    {
                        Logger.IsRetryable("Ignoring  on Version Upgrade " +
                                 "\nException:{0}");
                        bool captured = Logger.IsRetryable(ex);
                        Logger.Message("Ignoring " +
                                    "\nException:" + ex, progressHandler);
                    }

                    // Advanced after each step, so an upgrade that stops keeps the progress of the
                    // steps that finished.
                    DatabaseVersion = i + 1;
                }

                script = null;

                // Breaking-change scripts run only after a further confirmation. Here a failing
                // Execute is logged and skipped, so later scripts still run.
                if (AllowBetaDatabaseUpgrade)
                {
                    if (Diagnostics2.Dialogs.ShowConfirmation(Messages.RunDatabaseBreakingChangeScripts, false, System.Windows.Forms.MessageBoxIcon.Question))
                    {
                        foreach (var s in betaUpgradeScripts)
                        {
                            script = s;

                            var automaticMessage = String.Format("Database upgrade breaking change script {0}", this.Name);
                            Logger.Message(automaticMessage, progressHandler);

                            Logger.Info(automaticMessage);

                            if (OptionManager.CurrentOption.IsDebugEnabled(DebugLevel.DebugDB))
                            {
                                Logger.HandleError("Database Upgrade statement: " + script.Statement, DebugLevel.DebugDB, false);
                            }

                            try
                            {
                                OnScriptExecuted(script);
                            }
                            catch (Exception ex)
                            {
                                Logger.IsRetryable("Ignoring " +
                                         "\nException:{0}");
                                bool captured = Logger.IsRetryable(ex);
                                Logger.Message("Ignoring " +
                                            "\nException:" + ex, progressHandler);
                            }

                            try
                            {
                                script.Execute(this);
                                Logger.HandleError("Database upgrade step ok", DebugLevel.DebugDB, false);
                            }
                            catch (Exception ex)
                            {
                                Logger.HandleError("Ignoring Database after script upgrade failure " +
                                         "\nException:{0}", DebugLevel.DebugDB, false);
                                Logger.HandleError(ex);
                                Logger.Message("Ignoring " +
                                            "\nException:" + ex, progressHandler);
                            }

                            try
                            {
                                OnScriptExecuting(script);
                            }
                            catch (Exception ex)
                            {
                                Logger.IsRetryable("Ignoring  on Version Upgrade " +
                                         "\nException:{0}");
                                bool captured = Logger.IsRetryable(ex);
                                Logger.Message("Ignoring " +
                                            "\nException:" + ex, progressHandler);
                            }
                        }
                    }
                }

                // Reached after the regular steps and any confirmed breaking-change scripts; true
                // is returned even if some of them were skipped.
                OnUpgradeFinished(silent);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception not caught inside the loop ends the upgrade with a message and
                // false.
                bool captured = Logger.IsRetryable(ex);
                Logger.Message("Ignoring " +
                            "\nException:" + ex, progressHandler);
                LogUpgradeFailure(ex, script);
                Diagnostics2.Dialogs.ShowMessage(Messages.ADatabaseUpgradeIsRequiredConnectTo + ex.Message);
                return false;
            }
            finally
            {
                // Hides the window shown at the start of the try on every exit; the early returns
                // before the try never showed it.
                Diagnostics2.Dialogs.HideProgressWindow();
            }
        }

        protected virtual IDbDataAdapter CreateDataAdapter(IDbCommand cmd)
        {
            // The adapter gets only a SelectCommand set to the given command; subclasses can
            // override this for another provider.
            OleDbDataAdapter da = new OleDbDataAdapter();
            ((IDbDataAdapter)da).SelectCommand = cmd;

            return da;
        }

        protected virtual IDbDataParameter CreateParameter()
        {
            // Name and value are left for the caller to set.
            return new OleDbParameter();
        }

        private void ScheduleConnectionRefresh(RepositoryEntity currentConnection)
        {
            // The current connection id and data source id are read now and kept in the
            // SessionUpdater, and ApplyUpdate runs later through ExecuteDelayed with a delay of
            // 100.
            Dispatcher.ExecuteDelayed(new Action(new SessionUpdater()
            {
                TargetId = currentConnection.ID,
                SourceId = DataSourceManager.CurrentDataSource.ID,
            }.ApplyUpdate), 100);
        }

        #endregion
    }
}
