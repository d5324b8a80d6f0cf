/*
 * Keeps an offline, per-user copy of the connection list, stored encrypted through
 * ConnectionRegistry and keyed by the current user's ID. Writes serialize the connections with the
 * base file format, encrypt them, save them to the registry and reload it. Reads resolve the
 * stored key, decrypt the content and parse it with the base loader. Offline and caching settings
 * are taken from the current data source. Without a user ID, reads return an empty array, writes
 * fail and IsCacheStale reports false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class CachedXmlConnectionDataSource : XmlConnectionDataSource
    {
        /// <summary>
        /// Set by IsCacheStale and used once by the next ReadConnections, which then clears it.
        /// </summary>
        protected string LastCacheID { get; private set; }

        public CachedXmlConnectionDataSource()
        {

        }

        public override Boolean IsCustomOffline
        {
            get { return true; }
        }

        public override Boolean IsReadOnly
        {
            get
            {
                if (base.IsReadOnly == true)
                {
                    return true;
                }
                else
                {
                    // Even when the base allows writes, the cache stays read-only until the
                    // runtime holds an allowable offline session ID.
                    return !AppRuntime.HasAllowableOfflineSessionID;
                }
            }
            set
            {
                base.IsReadOnly = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override OfflineMode OfflineMode
        {
            get
            {
                return ConnectionService2.CurrentDataSource.OfflineMode;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override SessionCachingType CachingMode
        {
            get
            {
                return ConnectionService2.CurrentDataSource.CachingMode;
            }
        }

        public override Boolean SupportOfflineMode
        {
            get
            {
                return ConnectionService2.CurrentDataSource.SupportOfflineMode;
            }
        }

        public override Connection[] GetConnections()
        {
            return ReadConnections();
        }

        public string ComputeCacheKey(IEnumerable<Connection> connections)
        {
            // The result is the whole serialized file encrypted, not a short hash; it is null when
            // serialization gives nothing or there is no user ID.
            string fileContent = base.CreateFile(connections.ToArray());

            if (string.IsNullOrEmpty(fileContent))
            {
                return null;
            }

            if (!CurrentUser2.UserInfoID.HasValue)
            { return null;} 

            // The lowercased user ID is passed as both cipher arguments, and LoadFileContent tries
            // this casing first.
            fileContent = StringCipher.Encrypt(fileContent, CurrentUser2.UserInfoID.Value.ToString().ToLowerInvariant(), CurrentUser2.UserInfoID.Value.ToString().ToLowerInvariant());

            return fileContent;
        }


        public override Boolean IsCacheStale()
        {
            if (!CurrentUser2.UserInfoID.HasValue)
            {
                return false;
            }
            // With no session created, the cache is always reported stale, and the key lookup
            // below is skipped.
            if (CachingMode == SessionCachingType.NoSessionCreated)
            {
                return true;
            }

            this.LastCacheID = ConnectionRegistry.GetCurrentUserKey();

            // FilePath holds the key recorded by the last ReadConnections, so the cache is stale
            // once the registry's current key differs from it.
            return this.LastCacheID != base.FilePath;
        }

        public override IEnumerable<Connection> EnumerateConnections()
        {
            return ReadConnections();
        }

        public override bool? CanCacheConnection(Connection pConnection)
        {
            // Caching a connection saves it straight away and passes the save result back as the
            // answer.
            return SaveConnection(pConnection);
        }

        protected override Connection[] ReadConnections()
        {
            if (!CurrentUser2.UserInfoID.HasValue)
            {
                return new Connection[] { };
            }

            // Reuses the key already looked up by IsCacheStale, and only queries the registry when
            // none is pending.
            string pAllowableId = this.LastCacheID;

            if (string.IsNullOrEmpty(pAllowableId))
            {
                pAllowableId = ConnectionRegistry.GetCurrentUserKey();
            }

            string fileContent = ConnectionRegistry.ResolveUserKey(pAllowableId, false);

            fileContent = LoadFileContent(fileContent);

            Connection[] connections = base.FileLoadManager(fileContent);

            // Records the key just read so that IsCacheStale has something to compare against.
            base.FilePath = pAllowableId;

            // Force to get the real value
            this.LastCacheID = string.Empty;

            return connections;
        }

        protected override bool WriteConnections(List<Connection> connections)
        {
            if (base.IsSavingDisabled)
            {
                // When saving is disabled, nothing is written but success is still reported.
                return true;
            }

            if (!CurrentUser2.UserInfoID.HasValue)
            {
                Logger.HandleError(StringTable.DecodeString(863718), DebugLevel.Warning, false);
                return false;
            }

            string fileContent = ComputeCacheKey(connections);

            if (string.IsNullOrEmpty(fileContent))
            {
                return false;
            }

            ConnectionRegistry.SaveUserKey(fileContent);
            // Reloads after saving so that the registry reflects the new content.
            ConnectionRegistry.LoadConnections();

            return true;
        }

        private static string LoadFileContent(string pFileContent)
        {
            if (!CurrentUser2.UserInfoID.HasValue)
            {
                return string.Empty;
            }

            Guid sessionId = CurrentUser2.UserInfoID.Value;

            try
            {
                // Tries the lowercase ID first, then retries with uppercase on a
                // CryptographicException; if both fail, an empty string goes on to the loader.
                string pass = sessionId.ToString().ToLowerInvariant();
                return StringCipher.Decrypt(pFileContent, pass, pass);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                try
                {
                    string pass = sessionId.ToString().ToUpperInvariant();
                    return StringCipher.Decrypt(pFileContent, pass, pass);
                }
                catch
                {
                    // Logs the first exception, not the one thrown by the uppercase retry.
                    Logger.HandleError(ex);
                    return string.Empty;
                }
                    
            }
        }

        
    }




}
