/*
 * Reads and writes connection rows for an abstract SQL data source through parameterized commands,
 * putting SQLTablePrefix and optional clauses into SQL templates with string.Format. When Security
 * is set and EnforceRetroCompatibility is true, several methods add an authority-source clause and
 * the parameters it uses, so the SQL text and the parameter list have to change together. Commands
 * run either on a transaction passed in by the caller or on a connection opened for that one call.
 * Reader results become Connection objects or hash byte arrays, and filter text for advanced
 * sources is spliced into command text by replacing a marker string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public abstract partial class SqlDataSource2 : DataSourceBase
    {
        /// <summary>
        /// Needs both a connection and a transaction; if either is null the method returns
        /// silently. The first statement runs as a scalar. A null or DBNull result ends the method,
        /// and any other result throws unless update is true, in which case a second statement from
        /// the string table runs with a freshly built parameter set.
        /// </summary>
        protected virtual void WriteConnectionRecord(Connection con, IDbTransaction trans, string LastDSUpdate, bool update)
        {
            if (con == null)
                return;

            if (trans == null)
                return;

            string sql = "UPDATE {0}Connection SET DiffHash = @DiffHash, LastSrvUpdate = @LastSrvUpdate {1} WHERE ID = @ID";
            bool retroCompatibility = Security != null && Security.EnforceRetroCompatibility;
            // The {1} slot gets either this clause or nothing, and the matching parameters below
            // are added under the same retroCompatibility check, so the two stay in step.
            string authorityClause = retroCompatibility ? string.Format(",LastAuthoritySource = {0}(null, @LastAuthoritySource)", SQLIsNullSyntax) : string.Empty;
            sql = string.Format(sql, SQLTablePrefix, authorityClause);

            List<IDbDataParameter> p = new List<IDbDataParameter>();

            p.Add(CreateParameter("@ID", ToDbValue(con.ID, null)));
            p.Add(CreateParameter("@DiffHash", 92));
            if (retroCompatibility)
            {
                p.Add(CreateParameter("@LastAuthoritySource", ToDbValue(ConnectionClassifier.DefaultRepositoryId, null)));
                p.Add(CreateParameter(StringTable.DecodeString(35679), ToDbValue(LastDSUpdate, ConnectionClassifier.DefaultRepositoryId)));
            }

            object ret = ExecuteScalar<object>(sql, trans, p.ToArray());

            if (ret == null || ret == DBNull.Value)
                return;

            if (!update)
                throw new RequiredValueException("Could not reset hash");

            sql = StringTable.DecodeString(38433);
            // The SQL text and the parameter list are rebuilt from scratch for the second
            // statement instead of reusing the first list.
            authorityClause = retroCompatibility ? string.Format(",LastAuthoritySource = {0}(null, @LastAuthoritySource)", SQLIsNullSyntax) : string.Empty;
            sql = string.Format(sql, SQLTablePrefix, authorityClause);

            p = new List<IDbDataParameter>();
            p.Add(CreateParameter("@ID", ToDbValue(con.ID, null)));
            p.Add(CreateParameter("@DiffHash", 92));
            if (retroCompatibility)
            {
                p.Add(CreateParameter("@LastAuthoritySource", ToDbValue(ConnectionClassifier.DefaultRepositoryId, null)));
                p.Add(CreateParameter(StringTable.DecodeString(35679), ToDbValue(LastDSUpdate, ConnectionClassifier.DefaultRepositoryId)));
            }

            int ex = ExecuteCommand(sql, trans, p.ToArray(), -1);
        }

        protected virtual string BuildSelectQuery()
        {
            // Formats a string-table query with the table prefix and TableName, runs it without
            // parameters and returns its scalar result as a string.
            return ExecuteScalar<string>(string.Format(StringTable.DecodeString(38583), SQLTablePrefix, TableName), (IDbDataParameter[])null);
        }

        /// <summary>
        /// Uses its own connection built from conStr instead of a transaction. Returns null if no
        /// connection can be created or if no row turns into a Connection; otherwise it returns the
        /// first Connection collected.
        /// </summary>
        protected Connection LoadConnection(string conStr)
        {
            using (Profiler.Begin("IntGetConnectionForPassword", true, ProfilerLevel.TooDetailed))
            {
                List<ConnectionRecord> allSources = new List<ConnectionRecord>();
                
                using (IDbConnection connection = CreateConnection(conStr))
                {
                    if (connection == null)
                        return null;
                    
                    using (IDbCommand cmd = CreateDbCommand(StringTable.DecodeString(38737), connection))
                    {
                        OpenConnection(connection);

                        // The parameter is added first and ReplaceParameters then runs on the
                        // command before it executes.
                        AddParameter(cmd, "@DiffHash", 92);
                        ReplaceParameters(cmd);

                        using (Profiler.Begin(BuildCommandText(cmd.CommandText), true, ProfilerLevel.Detailed))
                        using (IDataReader dataReader = cmd.ExecuteReader())
                            FillConnectionRecords(dataReader, allSources);
                    }
                }

                List<Connection> cons = new List<Connection>();

                CollectConnections(allSources, cons);

                if (cons.Count > 0)
                    return cons[0];
            }

            return null;
        }

        /// <summary>
        /// Only the first row counts. A null first column returns SwappedByteArray. If the second
        /// column sorts below the first, an InconsistentDataException is thrown, with its message
        /// chosen by SupportResetConnectionHistorySQL. Otherwise the first column's bytes are
        /// returned, and an empty result also gives SwappedByteArray.
        /// </summary>
        protected virtual byte[] GetLatestVersion()
        {
            IDbDataParameter[] param = { CreateParameter(StringTable.DecodeString(35679), ToDbValue(PersistenceLayerID, ConnectionClassifier.DefaultRepositoryId)), CreateParameter("@LastAuthoritySource", ToDbValue(ConnectionClassifier.DefaultRepositoryId, null)), CreateParameter(StringTable.DecodeString(39059), ToDbValue(ConnectionIdentity.EmptyGuid, null)) };

            using (IDbConnection connection = OpenConnection(null, false))
            {
                OpenConnection(connection);
                IDataReader reader = ExecuteReader3(SQLSeparatorSyntax, connection, param);
                while (reader.Read())
                {
                    byte[] hash0 = ToByteArray(reader[0]);
                    byte[] hash1 = ToByteArray(reader[1]);

                    if (hash0 == null)
                        return SwappedByteArray;

                    if (ByteArrayComparer.CompareArray(hash1, hash0) < 0)
                        throw new InconsistentDataException(SupportResetConnectionHistorySQL ? Messages.YourUnderlyingDatabaseHasInconsistencyIssuesFixIT : Messages.YourUnderlyingDatabaseHasInconsistencyIssues, this);

                    return hash0;
                }
            }

            return SwappedByteArray;
        }

        /// <summary>
        /// A template always maps to the empty GUID, whatever currentPersistenceId holds. After
        /// that an explicit persistence id wins, and PersistenceLayerID, with DefaultRepositoryId
        /// as its fallback, comes last.
        /// </summary>
        protected object ToIdValue(Connection con, Guid ? currentPersistenceId)
        {
            if (con.IsTemplate)
                return ToDbValue(ConnectionIdentity.EmptyGuid, null);

            if (currentPersistenceId.HasValue)
                return ToDbValue(currentPersistenceId, null);

            return ToDbValue(PersistenceLayerID, ConnectionClassifier.DefaultRepositoryId);
        }

        /// <summary>
        /// The key is the text before the first '=', and the value is the whole entry. Entries
        /// without '=' or ending in '=' are dropped. For example, if SplitStatements gives a=1, b=
        /// and a=2, only a=1 survives, and with no data source entries the result is "a=1;".
        /// </summary>
        protected virtual string NormalizeTagList(string equalString)
        {
            equalString = StringUtils.EnsureTraillingString(equalString, ";");

            string[] arrSkip = SplitStatements(equalString);

            List<Pair<string, string>> arrNew = arrSkip.Where((x) => { return (x.Contains("=") && !string.IsNullOrEmpty(x)); }).Select((x) =>
            {
                string[] pair = x.Split('=');

                return new Pair<string, string>(pair[0], x);
            }).Where(x => !x.Value.EndsWith("=")).ToList();

            // Starts from an empty list of the same element type. The loop keeps only the first
            // entry for each key, so an earlier setting beats a later duplicate.
            List<Pair<string, string>> pairs = arrNew.Where((x) => false).ToList();
            arrNew.ForEach((x) =>
            {
                if (!pairs.Any((y) => y.Key == x.Key))
                    pairs.Add(x);
            });

            string[] sources = (DataSource ?? string.Empty).Split(new string[] { StringTable.DecodeString(28762) }, StringSplitOptions.RemoveEmptyEntries).Select((x) => x.Trim()).ToArray();

            if (ArrayUtils.IsNullOrEmpty(sources))
                return StringUtils.EnsureTraillingString(string.Join(";", pairs.Select((x) => x.Value)), ";");

            // Data source entries only fill keys that are not already present. An entry with no
            // '=' keeps its key but adds an empty string, which still joins as an empty segment
            // between separators.
            sources.Select((x) =>
            {
                string[] pair = x.Split('=');

                return new Pair<string, string>(pair[0], pair.Length > 1 ? x : string.Empty);
            }).Where((x) => !string.IsNullOrEmpty(x.Key)).Where((x) => x.Value == null || !x.Value.EndsWith("=")).ToList().ForEach((x) =>
            {
                if (!pairs.Any((y) => y.Key == x.Key))
                    pairs.Add(x);
            });

            return StringUtils.EnsureTraillingString(pairs.Select((x) => x.Value).Aggregate((x, y) => x + ";" + y), ";");
        }

        /// <summary>
        /// Does nothing for a null command or a source that is not advanced. If Security is null,
        /// retro compatibility is off or skipFilter is set, the marker is simply removed from the
        /// command text. Otherwise the marker is replaced with a clause built from filter, the
        /// null-check syntax, alias and the optional extended clause, the matching parameters are
        /// added, and filter is overwritten through the ref argument.
        /// </summary>
        protected virtual void ApplyAdvancedFilter(IDbCommand cmd, ref string filter, bool skipFilter = false, string alias = "c", bool extendedFilter = false)
        {
            if (cmd == null)
                return;

            if (!IsAdvancedDataSource)
                return;

            if (Security == null || !Security.EnforceRetroCompatibility || skipFilter)
            {
                cmd.CommandText = cmd.CommandText.Replace(StringTable.DecodeString(39098), string.Empty);
                return;
            }

            string extendedClause = string.Empty;
            if (extendedFilter)
                extendedClause = string.Format(StringTable.DecodeString(39123), alias, SQLIsNullSyntax);

            cmd.CommandText = cmd.CommandText.Replace(StringTable.DecodeString(39098), string.Format(StringTable.DecodeString(39265), filter, SQLIsNullSyntax, alias, extendedClause));

            // Parameter names get alias appended as a suffix, except that one specific alias value
            // maps to no suffix at all.
            alias = alias == StringTable.DecodeString(39346) ? string.Empty : alias;

            AddParameter(cmd, "@LastAuthoritySource" + alias, ConnectionClassifier.DefaultRepositoryId);
            // A PersistenceLayerID that is not a GUID falls back to DefaultRepositoryId.
            Guid repositoryId = StringUtils.IsGuid(PersistenceLayerID) ? new Guid(PersistenceLayerID) : ConnectionClassifier.DefaultRepositoryId;
            AddParameter(cmd, StringTable.DecodeString(35679) + alias, ToDbValue(repositoryId, ConnectionClassifier.DefaultRepositoryId));
            AddParameter(cmd, StringTable.DecodeString(39059) + alias, ToDbValue(ConnectionIdentity.EmptyGuid, null));

            // These three parameters are added only with extendedFilter, which is also the only
            // case where the extended clause goes into the command text.
            if (extendedFilter)
            {
                AddParameter(cmd, StringTable.DecodeString(39349) + alias, ConnectionClassifier.DefaultRepositoryId);
                AddParameter(cmd, StringTable.DecodeString(39392) + alias, ToDbValue(repositoryId, ConnectionClassifier.DefaultRepositoryId));
                AddParameter(cmd, StringTable.DecodeString(39421) + alias, ToDbValue(ConnectionIdentity.EmptyGuid, null));
            }

            filter = StringTable.DecodeString(39462);
        }
    }
}
