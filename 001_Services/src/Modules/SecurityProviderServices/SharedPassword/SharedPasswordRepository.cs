/*
 * Looks up and updates shared-password entries held in the inherited temporaryStorage. A
 * connection is matched to an entry by its ID text, and each change clears cached data in
 * temporaryStorage before saving it.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class SharedPasswordRepository : SharedPasswordStoreBase
    {
        public SharedPasswordRepository()
        {
        }

        public override SecurityProviderRecord[] Entries => temporaryStorage.ProtectedConnections;

        /// <summary>
        /// Returns the first entry whose IDs contain the connection's ID as text, compared
        /// case-insensitively under the current culture; a null connection or no match gives null.
        /// </summary>
        public override SecurityProviderRecord FindEntryForConnection(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var temporaryConnection = temporaryStorage.ProtectedConnections;

            string id = connection.ID.ToString();
            foreach (var entry in temporaryConnection)
            {
                if (entry.IDs.Contains(id, StringComparer.CurrentCultureIgnoreCase))
                {
                    return entry;
                }
            }

            return null;
        }

        public void SaveEntry(string connectionString, string mandatoryIdentifier)
        {
            temporaryStorage.ClearCache(connectionString, mandatoryIdentifier);
            temporaryStorage.Save();
        }

        public void DeleteEntry(string connectionString)
        {
            temporaryStorage.ClearCache(connectionString);
            temporaryStorage.Save();
        }
    }
}
