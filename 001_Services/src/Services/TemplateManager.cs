/*
 * Manages connection templates held in two lists: shared templates kept in the current options and
 * an in-memory list of local connections owned by this class. Lookups by id or name search those
 * lists. The LoadTemplate overloads turn a connection type into a string key, read the matching
 * template file from the default templates folder, or build a new connection from the registered
 * handlers and descriptors when no file exists. The edit methods load a connection, show the
 * connection editor and write the file back only when the editor reports changes. The copy and
 * select paths give the new connection fresh ids and store the template's id in TemplateSourceID.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    /// <summary>
    /// Has no instance state: every member reads or changes the same process-wide lists and files.
    /// </summary>
    public static class TemplateManager
    {
        /// <summary>
        /// This class never reads this list from disk or writes it to disk. Persistence happens
        /// only through ConnectionService2 in ShareTemplate and RemoveLocalConnection.
        /// </summary>
        private static readonly ItemList<Connection> localConnections = new ItemList<Connection>();

        /// <summary>
        /// Reads CurrentOption on every access, so once the options object is replaced this returns
        /// the new object's list.
        /// </summary>
        public static ItemList<Connection> SharedTemplates
        {
            get { return OptionManager.CurrentOption.Templates; }
        }

        public static ItemList<Connection> LocalConnections
        {
            get { return localConnections; }
        }

        /// <summary>
        /// Builds a new merged list on every read, so adding to or removing from the result changes
        /// neither source list. Nothing removes duplicates, so a connection held in both lists
        /// appears twice.
        /// </summary>
        public static ItemList<Connection> AllConnections
        {
            get
            {
                ItemList<Connection> result = new ItemList<Connection>();
                result.AddRange(LocalConnections);
                result.AddRange(SharedTemplates);
                // Ordinal comparison is case-sensitive by code point. For example "Web" sorts
                // before "db" because 'W' (87) is below 'd' (100).
                result.Sort((x, y) => string.Compare(StringUtils.NullToEmpty(x.TemplateName), y.TemplateName, StringComparison.Ordinal));
                return result;
            }
        }

        /// <summary>
        /// Removing first means re-adding the same connection leaves one entry instead of two.
        /// RemoveTemplate already saves options, so a non-null connection causes two saves. A null
        /// connection returns after the removal step without adding anything.
        /// </summary>
        public static void AddTemplate(Connection connection)
        {
            RemoveTemplate(connection);
            if (connection == null)
            {
                return;
            }

            // The flags mark the connection as local and not shared, even though it goes into the
            // options template list.
            connection.SharedTemplate = false;
            connection.LocalTemplate = true;
            OptionManager.CurrentOption.Templates.Add(connection);
            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// With save=false, only memory and the connection's flags change, and the data source is
        /// not written. Note that the connection ends up in LocalConnections with SharedTemplate
        /// set to true.
        /// </summary>
        public static void ShareTemplate(Connection connection, bool save = true)
        {
            if (connection == null)
            {
                return;
            }

            connection.SharedTemplate = true;
            connection.LocalTemplate = false;
            // Matches on ID text, not on object identity, so an older object with the same ID is
            // dropped even when it is a different instance. Only the first match is removed.
            Connection existing = FindLocalConnectionById(connection.ID.ToString());
            if (existing != null)
            {
                LocalConnections.Remove(existing);
            }

            if (save)
            {
                ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, true);
            }

            // The add comes after the optional save, so it happens even when the save call does
            // not throw. The new object replaces the removed one at the end of the list.
            LocalConnections.Add(connection);
        }

        /// <summary>
        /// Each flag chooses which field groups move from source to target. VPN and image are off
        /// by default. Name and ID are always copied, whatever the flags say, so target ends up
        /// with source's identity.
        /// </summary>
        public static void CopyConnection(Connection target, Connection source, bool copyHost = true, bool copyUserName = true, bool copyDomain = true, bool copyPassword = true, bool copyDescription = true, bool copyGroup = true, bool copyVpn = false, bool copyMetaInformation = true, bool copyImage = false)
        {
            if (target == null || source == null)
            {
                return;
            }

            target.Name = source.Name;
            // If the target's host contains a placeholder, that host is used as a pattern and
            // filled from source. For example, a target host of "X" + HostVariable + ".lab" and a
            // source host of "srv1" gives "Xsrv1.lab".
            if (copyHost)
            {
                string host = source.Host;
                string targetHost = target.Host;
                if (targetHost != null)
                {
                    if (targetHost.Contains(PathNormalizer.HostVariable))
                    {
                        host = targetHost.Replace(PathNormalizer.HostVariable, host);
                    }

                    // Each branch starts from targetHost again, so when more than one placeholder
                    // is present the later matching branch's result is the one kept. The short
                    // name here is computed from host as it stands after the branch above.
                    if (targetHost.Contains(PathNormalizer.ShortHostVariable))
                    {
                        string shortHost = PathNormalizer.GetShortHostName(host);
                        host = targetHost.Replace(PathNormalizer.ShortHostVariable, shortHost);
                    }

                    if (targetHost.Contains(PathNormalizer.RemoteManagementHostVariable))
                    {
                        Uri uri;
                        // If the management URL is missing or not absolute, TryCreate fails and an
                        // empty string is used, so the placeholder is removed rather than left in
                        // the host.
                        string managementHost = Uri.TryCreate(source.MetaInformation.ServerRemoteManagementUrl, UriKind.Absolute, out uri) ? uri.Host : string.Empty;
                        host = targetHost.Replace(PathNormalizer.RemoteManagementHostVariable, managementHost);
                    }
                }

                // If the target host is null or has no placeholder, the source host is copied
                // unchanged.
                target.Host = host;
            }

            // Credential fields are taken from the connection that PrepareConnection returns for a
            // clone of source, not from source's own fields. This call runs even when all three
            // credential flags are false.
            Connection prepared = ConnectionService2.PrepareConnection(source.Clone(false), true, false, false, true, true, CredentialResolveMode.Default);
            if (copyUserName)
            {
                target.HostUserName = prepared.HostUserName;
            }

            if (copyDomain)
            {
                target.HostDomain = prepared.HostDomain;
            }

            if (copyPassword)
            {
                target.HostPassword = prepared.HostPassword;
            }

            if (copyDescription)
            {
                target.Description = source.Description;
                target.DescriptionRtf = source.DescriptionRtf;
                target.DescriptionUrl = source.DescriptionUrl;
            }

            if (copyGroup)
            {
                target.Group = source.Group;
            }

            if (copyVpn)
            {
                // Target gets the result of VPN.Clone() rather than the source's VPN object
                // itself.
                target.VPN = source.VPN.Clone();
            }

            if (copyMetaInformation)
            {
                // Each custom field is copied as a value, title and hidden set only when source
                // has a non-empty value, so target keeps its own field where source's is blank.
                // The metadata after the five custom fields is copied unconditionally, blanks
                // included.
                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField1Value))
                {
                    target.MetaInformation.CustomField1Value = source.MetaInformation.CustomField1Value;
                    target.MetaInformation.CustomField1Title = source.MetaInformation.CustomField1Title;
                    target.MetaInformation.CustomField1Hidden = source.MetaInformation.CustomField1Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField2Value))
                {
                    target.MetaInformation.CustomField2Value = source.MetaInformation.CustomField2Value;
                    target.MetaInformation.CustomField2Title = source.MetaInformation.CustomField2Title;
                    target.MetaInformation.CustomField2Hidden = source.MetaInformation.CustomField2Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField3Value))
                {
                    target.MetaInformation.CustomField3Value = source.MetaInformation.CustomField3Value;
                    target.MetaInformation.CustomField3Title = source.MetaInformation.CustomField3Title;
                    target.MetaInformation.CustomField3Hidden = source.MetaInformation.CustomField3Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField4Value))
                {
                    target.MetaInformation.CustomField4Value = source.MetaInformation.CustomField4Value;
                    target.MetaInformation.CustomField4Title = source.MetaInformation.CustomField4Title;
                    target.MetaInformation.CustomField4Hidden = source.MetaInformation.CustomField4Hidden;
                }

                if (!string.IsNullOrEmpty(source.MetaInformation.CustomField5Value))
                {
                    target.MetaInformation.CustomField5Value = source.MetaInformation.CustomField5Value;
                    target.MetaInformation.CustomField5Title = source.MetaInformation.CustomField5Title;
                    target.MetaInformation.CustomField5Hidden = source.MetaInformation.CustomField5Hidden;
                }

                target.MetaInformation.SerialNumber = source.MetaInformation.SerialNumber;
                target.MetaInformation.ServiceTag = source.MetaInformation.ServiceTag;
                target.MetaInformation.Site = source.MetaInformation.Site;
                target.MetaInformation.SupportServiceLevel = source.MetaInformation.SupportServiceLevel;
                target.MetaInformation.Architecture = source.MetaInformation.Architecture;
                target.MetaInformation.Cpu = source.MetaInformation.Cpu;
                target.MetaInformation.Memory = source.MetaInformation.Memory;
                target.MetaInformation.Monitors = source.MetaInformation.Monitors;
                target.MetaInformation.AssetTag = source.MetaInformation.AssetTag;
                target.MetaInformation.IsHyperVServer = source.MetaInformation.IsHyperVServer;
                target.MetaInformation.IsJumpHost = source.MetaInformation.IsJumpHost;
                target.MetaInformation.IsTerminalServer = source.MetaInformation.IsTerminalServer;
                target.MetaInformation.IsVMwareServer = source.MetaInformation.IsVMwareServer;
                target.MetaInformation.IsXenServer = source.MetaInformation.IsXenServer;
                target.MetaInformation.IsVirtualMachine = source.MetaInformation.IsVirtualMachine;
                target.MetaInformation.VirtualMachineName = source.MetaInformation.VirtualMachineName;
            }

            if (copyImage)
            {
                target.Image = source.Image;
            }

            // The ID is copied last and unconditionally. Callers that need the target to have its
            // own identity must assign a new ID afterwards, as ResetTemplateIdentity does.
            target.ID = source.ID;
        }

        /// <summary>
        /// Goes through the ConnectionType overload, which passes asNewConnection=true, so the
        /// result has an empty TemplateName and regenerated ids. With nullIfMissing false, a
        /// missing file still yields a connection.
        /// </summary>
        public static Connection CreateDefaultTemplate()
        {
            return LoadTemplate(ConnectionType.RDPConfigured, string.Empty, false, string.Empty);
        }

        public static Connection LoadTemplate(string typeId, bool nullIfMissing, string defaultGroup, bool asNewConnection = false)
        {
            return LoadTemplate(typeId, (string)null, nullIfMissing, defaultGroup, asNewConnection);
        }

        /// <summary>
        /// asNewConnection turns a stored template into a new connection: TemplateName is blanked
        /// and Connection.RegenerateIds is applied. Without it, the template's own ids and name are
        /// returned as stored.
        /// </summary>
        public static Connection LoadTemplate(string typeId, string templateSuffix, bool nullIfMissing, string defaultGroup, bool asNewConnection = false)
        {
            Connection connection = LoadTemplateFile(typeId, templateSuffix, nullIfMissing, defaultGroup);
            if (asNewConnection && connection != null)
            {
                connection.TemplateName = string.Empty;
                Connection.RegenerateIds(connection);
            }

            return connection;
        }

        /// <summary>
        /// Each typed overload builds the key with its own registry's builder and always asks for a
        /// new connection. The key becomes both the file name stem and the TypeID compared in the
        /// fallback searches of LoadTemplateFile.
        /// </summary>
        public static Connection LoadTemplate(ConnectionType connectionType, string subType, bool nullIfMissing, string defaultGroup)
        {
            return LoadTemplate(ConnectionHandlerRegistry.BuildHandlerKey(connectionType, subType), nullIfMissing, defaultGroup, true);
        }

        public static Connection LoadTemplate(GroupConnectionType groupType, string subType, bool nullIfMissing, string defaultGroup)
        {
            return LoadTemplate(ConnectionTracker.BuildTypeKey(groupType, subType), nullIfMissing, defaultGroup, true);
        }

        public static Connection LoadTemplate(DataEntryConnectionType dataEntryType, string subType, bool nullIfMissing, string defaultGroup)
        {
            return LoadTemplate(DataEntryRegistry.BuildDescriptorKey(dataEntryType, subType), nullIfMissing, defaultGroup, true);
        }

        public static Connection LoadTemplate(CredentialResolverConnectionType credentialType, string subType, bool nullIfMissing, string defaultGroup)
        {
            return LoadTemplate(CredentialHelper.BuildTypeKey(credentialType, subType), nullIfMissing, defaultGroup, true);
        }

        public static Connection LoadTemplate(DocumentConnectionType documentType, string subType, bool nullIfMissing, string defaultGroup)
        {
            return LoadTemplate(DocumentConnections.BuildHandlerKey(documentType, subType), nullIfMissing, defaultGroup, true);
        }

        /// <summary>
        /// Searches shared templates first, then local connections. On a miss it returns null or,
        /// with returnNullIfMissing false, a new RDP connection. On a hit, ResetTemplateIdentity
        /// acts on the copy, not on the stored entry.
        /// </summary>
        public static Connection CloneConnectionById(string id, bool returnNullIfMissing = true)
        {
            Connection connection = FindConnectionById(id);
            if (connection == null)
            {
                if (!returnNullIfMissing)
                {
                    return ConnectionService2.CreateConnection(ConnectionType.RDPConfigured, true);
                }

                return null;
            }

            Connection copy = connection.CreateCopy((ConnectionMergeOptions)null);
            ResetTemplateIdentity(copy);
            return copy;
        }

        /// <summary>
        /// A name in GUID form is treated as an id, with shared templates searched first. Any other
        /// name is matched against TemplateName with local connections searched first. So a
        /// template whose name is itself a GUID can only be found by id.
        /// </summary>
        public static Connection FindConnection(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (StringUtils.IsGuid(name))
            {
                return FindConnectionById(name);
            }

            return FindLocalConnectionByName(name) ?? FindTemplateByName(name);
        }

        public static Connection FindTemplateByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Both sides are upper-cased with the current culture, so matching follows that
            // culture's casing rules rather than ordinal case folding.
            return SharedTemplates.FirstOrDefault(c => c.TemplateName.ToUpper() == name.ToUpper());
        }

        public static Connection FindLocalConnectionByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return LocalConnections.FirstOrDefault(c => c.TemplateName.ToUpper() == name.ToUpper());
        }

        /// <summary>
        /// Reads an array of connections from a fixed file in the data directory and uses only the
        /// first element. A missing file, content that is not a Connection array, or an empty array
        /// gives null or a new Credential connection, depending on nullIfMissing.
        /// </summary>
        public static Connection LoadMyDefaultConnection(bool nullIfMissing = false)
        {
            string fileName = GetMyDefaultConnectionFilePath();
            Connection[] connections = File.Exists(fileName) ? ObjectSerializer.DeserializeFile(fileName, typeof(Connection[])) as Connection[] : null;
            if (connections == null || connections.Length == 0)
            {
                if (nullIfMissing)
                {
                    return null;
                }

                Connection connection = ConnectionService2.CreateConnection(ConnectionType.Credential, false);
                connection.Name = ApplicationLabels.CredentialSourceMode_MyDefault;
                return connection;
            }

            // The name is replaced with the localized label on every load, so a name stored in the
            // file is never shown.
            connections[0].Name = ApplicationLabels.CredentialSourceMode_MyDefault;
            return connections[0];
        }

        /// <summary>
        /// Follows the same pattern as LoadMyDefaultConnection, with its own file and its own label
        /// written over the name.
        /// </summary>
        public static Connection LoadMyDefaultPrivateKey(bool nullIfMissing = false)
        {
            string fileName = GetMyDefaultPrivateKeyFilePath();
            Connection[] connections = File.Exists(fileName) ? ObjectSerializer.DeserializeFile(fileName, typeof(Connection[])) as Connection[] : null;
            if (connections == null || connections.Length == 0)
            {
                if (nullIfMissing)
                {
                    return null;
                }

                Connection connection = ConnectionService2.CreateConnection(ConnectionType.Credential, false);
                connection.Name = ApplicationLabels.CreateMyDefaultPrivateKey_MyDefaultPrivateKey;
                return connection;
            }

            connections[0].Name = ApplicationLabels.CreateMyDefaultPrivateKey_MyDefaultPrivateKey;
            return connections[0];
        }

        /// <summary>
        /// Loads the template as stored, keeping its ids and TemplateName, or builds a new one when
        /// no file exists. Changes are written back under the same type key and suffix only when
        /// the editor reports edits. A result that is not an EditTrackingState counts as unedited.
        /// </summary>
        public static bool EditConnection(string typeId, string templateSuffix)
        {
            Connection connection = LoadTemplate(typeId, templateSuffix, false, string.Empty, false);
            // The editor works on this clone, and the clone is what gets saved. The object
            // returned by LoadTemplate is not used after this line.
            connection = connection.Clone(false, true);
            ConnectionEditorState state = new ConnectionEditorState();
            state.Connection = connection;
            state.IsNew = false;
            state.ShowSidebar = true;
            state.ConnectionEditMode = ConnectionEditMode.Template;
            EditTrackingState tracking = Diagnostics2.Dialogs.ShowConnectionEditor(state) as EditTrackingState;
            if (tracking == null)
            {
                return false;
            }

            if (tracking.Edited)
            {
                SaveTemplateFile(typeId, templateSuffix, connection);
                return true;
            }

            return false;
        }

        public static bool EditDefaultCredentials()
        {
            Connection connection = LoadMyDefaultConnection(false);
            // A default-type credential with no user name first prompts for a credential type.
            // Cancelling that prompt returns false without opening the editor, and the chosen type
            // is kept only if the editor later saves.
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.Default)
            {
                if (string.IsNullOrEmpty(connection.Credentials.UserName))
                {
                    CredentialPromptResult prompt = Diagnostics2.Dialogs.PromptCredentialType();
                    if (prompt.Canceled)
                    {
                        return false;
                    }

                    connection.Credentials.CredentialType = prompt.CredentialType;
                    connection.Credentials.ConnectionSubType = prompt.ConnectionSubType;
                }
            }

            ConnectionEditorState state = new ConnectionEditorState();
            state.Connection = connection;
            state.IsNew = false;
            state.ShowSidebar = true;
            state.ConnectionEditMode = ConnectionEditMode.Template;
            // Unlike EditConnection, the general tab is hidden and the credential type can still
            // be changed inside the editor.
            state.ShowGeneralTab = false;
            state.CanChangeType = true;
            EditTrackingState tracking = Diagnostics2.Dialogs.ShowConnectionEditor(state) as EditTrackingState;
            if (tracking == null)
            {
                return false;
            }

            if (tracking.Edited)
            {
                SaveMyDefaultConnection(connection);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the credential type to PrivateKey on every load before editing, so a stored entry
        /// of another type is edited as a private key. That forced type reaches the file only if
        /// the editor reports edits.
        /// </summary>
        public static bool EditMyDefaultPrivateKey()
        {
            Connection connection = LoadMyDefaultPrivateKey(false);
            connection.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            ConnectionEditorState state = new ConnectionEditorState();
            state.Connection = connection;
            state.IsNew = false;
            state.ShowSidebar = true;
            state.ConnectionEditMode = ConnectionEditMode.Template;
            state.ShowGeneralTab = false;
            state.CanChangeType = false;
            state.IsMyDefaultPrivateKeyMode = true;
            EditTrackingState tracking = Diagnostics2.Dialogs.ShowConnectionEditor(state) as EditTrackingState;
            if (tracking == null)
            {
                return false;
            }

            if (tracking.Edited)
            {
                SaveMyDefaultPrivateKey(connection);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both sides are upper-cased, so a GUID string in either letter case matches.
        /// Guid.ToString() gives the plain hyphenated form, so an id written with braces does not
        /// match. id must be non-null because it is upper-cased unconditionally.
        /// </summary>
        public static Connection FindTemplateById(string id)
        {
            return SharedTemplates.FirstOrDefault(c => c.ID.ToString().ToUpper() == id.ToUpper());
        }

        public static Connection FindLocalConnectionById(string id)
        {
            return LocalConnections.FirstOrDefault(c => c.ID.ToString().ToUpper() == id.ToUpper());
        }

        /// <summary>
        /// If the same ID is in both lists, the shared template is returned.
        /// </summary>
        public static Connection FindConnectionById(string id)
        {
            Connection connection = FindTemplateById(id);
            if (connection == null)
            {
                connection = FindLocalConnectionById(id);
            }

            return connection;
        }

        /// <summary>
        /// Falls back in order: TemplateName, then Name, then the default-template label. So the
        /// result is empty only for a null connection.
        /// </summary>
        public static string GetTemplateDisplayName(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            string templateName = connection.TemplateName;
            if (!string.IsNullOrEmpty(templateName))
            {
                return templateName;
            }

            if (!string.IsNullOrEmpty(connection.Name))
            {
                return connection.Name;
            }

            return LabelSource.lblDefaultTemplate;
        }

        /// <summary>
        /// Uses the same path rule as loading, but checks only that the file exists, not that it
        /// holds a usable connection.
        /// </summary>
        public static bool ConnectionFileExists(string typeId, string templateSuffix)
        {
            return File.Exists(GetTemplateFilePath(typeId, templateSuffix));
        }

        /// <summary>
        /// TemplateSourceID is recorded, and ids regenerated, for the connection and its direct
        /// children before anything else. A template security group is resolved into SecurityGroup
        /// and then cleared, so running this again does not resolve it a second time. The shared
        /// flag is cleared and the top-level ID gets a fresh Guid.
        /// </summary>
        public static void ResetTemplateIdentity(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            UpdateTemplateSourceIds(connection, true);
            if (!string.IsNullOrEmpty(connection.TemplateSecurityGroup))
            {
                connection.SecurityGroup = CurrentUser2.ResolveSecurityGroup(connection.TemplateSecurityGroup);
                connection.TemplateSecurityGroup = string.Empty;
            }

            connection.SharedTemplate = false;
            connection.ID = Guid.NewGuid();
        }

        /// <summary>
        /// Options are saved even when the connection was not in the list.
        /// </summary>
        public static void RemoveTemplate(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            OptionManager.CurrentOption.Templates.Remove(connection);
            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// The clone is taken before the connection leaves the list. Then the deletion is logged
        /// and the clone, not the removed object, is saved to the current data source with the
        /// default destination.
        /// </summary>
        public static void RemoveLocalConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Connection copy = connection.Clone(true, false);
            LocalConnections.Remove(connection);
            AppRuntime.LogConnectionDeleted(ConnectionService2.CurrentDataSource, connection);
            ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, copy, ConnectionDataSourceDestination.Default);
        }

        /// <summary>
        /// Only the file with no suffix is deleted. Files saved with a template suffix for the same
        /// type remain.
        /// </summary>
        public static void DeleteConnectionFile(string typeId)
        {
            string fileName = GetTemplateFilePath(typeId, null);
            if (!File.Exists(fileName))
            {
                return;
            }

            File.Delete(fileName);
        }

        public static Connection SelectTemplate()
        {
            return SelectTemplate(false, (Connection[])null);
        }

        /// <summary>
        /// Ids that match no template are skipped silently. If none match, the dialog gets an empty
        /// array, not the null passed for null or empty input. Sorting uses the same ordinal
        /// TemplateName order as AllConnections.
        /// </summary>
        public static Connection SelectTemplate(Guid[] templateIds)
        {
            if (templateIds == null || templateIds.Length == 0)
            {
                return SelectTemplate(false, (Connection[])null);
            }

            ItemList<Connection> templates = new ItemList<Connection>();
            foreach (Guid templateId in templateIds)
            {
                Connection template = FindConnectionById(templateId.ToString());
                if (template != null)
                {
                    templates.Add(template);
                }
            }

            templates.Sort((x, y) => string.Compare(StringUtils.NullToEmpty(x.TemplateName), y.TemplateName, StringComparison.Ordinal));
            return SelectTemplate(false, templates.ToArray());
        }

        /// <summary>
        /// The dialog has three outcomes. OK returns a copy of the chosen template with
        /// TemplateSourceID set and, unless keepIds is true, regenerated ids. Cancel returns null.
        /// Any other result returns a new RDP connection. Unlike ResetTemplateIdentity, this path
        /// leaves the shared flag and security group unchanged.
        /// </summary>
        public static Connection SelectTemplate(bool keepIds, Connection[] templates)
        {
            TemplateSelectionResult selection = Diagnostics2.Dialogs.SelectTemplate(templates, true, false);
            DialogResult result = selection.Result;
            if (result == DialogResult.OK)
            {
                Connection copy = FindConnectionById(selection.TemplateId).CreateCopy((ConnectionMergeOptions)null);
                UpdateTemplateSourceIds(copy, !keepIds);
                return copy;
            }

            if (result == DialogResult.Cancel)
            {
                return null;
            }

            return ConnectionService2.CreateConnection(ConnectionType.RDPConfigured, true);
        }

        /// <summary>
        /// Opens the dialog over all templates in multi-select mode. Any result other than OK gives
        /// null, not an empty array.
        /// </summary>
        public static Guid[] SelectTemplateIds()
        {
            TemplateSelectionResult selection = Diagnostics2.Dialogs.SelectTemplate((Connection[])null, false, true);
            if (selection.Result == DialogResult.OK)
            {
                return selection.TemplateIds;
            }

            return null;
        }

        /// <summary>
        /// TemplateSourceID must be captured before RegenerateIds, or it would record the new id
        /// instead of the template's. The loop visits direct Children only, and connection must be
        /// non-null.
        /// </summary>
        public static void UpdateTemplateSourceIds(Connection connection, bool regenerateIds)
        {
            connection.TemplateSourceID = connection.ID.ToString();
            if (regenerateIds)
            {
                Connection.RegenerateIds(connection);
            }

            foreach (Connection child in connection.Children)
            {
                child.TemplateSourceID = child.ID.ToString();
                if (regenerateIds)
                {
                    Connection.RegenerateIds(child);
                }
            }
        }

        /// <summary>
        /// Fills Group only when it is empty and returns the same instance, so existing groups
        /// always win. A null connection or an empty defaultGroup passes through unchanged.
        /// </summary>
        private static Connection ApplyDefaultGroup(Connection connection, string defaultGroup)
        {
            if (connection == null || string.IsNullOrEmpty(defaultGroup))
            {
                return connection;
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = defaultGroup;
            }

            return connection;
        }

        /// <summary>
        /// When the file is missing, registries are tried in order: connection handlers, credential
        /// descriptors, document descriptors, group descriptors, then a plain RDP connection. The
        /// first TypeID match wins. An existing file yields its first connection, or null if it is
        /// empty or not a Connection array.
        /// </summary>
        private static Connection LoadTemplateFile(string typeId, string templateSuffix, bool nullIfMissing, string defaultGroup)
        {
            string fileName = GetTemplateFilePath(typeId, templateSuffix);
            if (!File.Exists(fileName))
            {
                if (nullIfMissing)
                {
                    return null;
                }

                ConnectionHandler handler = FindConnectionHandler(typeId);
                if (handler != null)
                {
                    Connection connection = ConnectionService2.CreateConnection(handler.ConnectionType, false);
                    connection.ConnectionSubType = handler.ConnectionSubType;
                    // The handler initializes the connection after the type and subtype are set,
                    // and it also receives the template suffix.
                    handler.InitializeConnection(connection, templateSuffix);
                    return ApplyDefaultGroup(connection, defaultGroup);
                }

                CredentialItem credentialItem = FindCredentialItem(typeId);
                if (credentialItem != null)
                {
                    Connection connection = ConnectionService2.CreateConnection(ConnectionType.Credential, false);
                    connection.Credentials.CredentialType = credentialItem.Type;
                    connection.Credentials.ConnectionSubType = credentialItem.ConnectionSubType;
                    return ApplyDefaultGroup(connection, defaultGroup);
                }

                DocumentConnectionTypeDescriptor documentDescriptor = FindDocumentDescriptor(typeId);
                if (documentDescriptor != null)
                {
                    Connection connection = ConnectionService2.CreateConnection(ConnectionType.Document, false);
                    connection.Document.DocumentType = documentDescriptor.Type;
                    connection.Document.ConnectionSubType = documentDescriptor.ConnectionSubType;
                    return ApplyDefaultGroup(connection, defaultGroup);
                }

                GroupConnectionTypeDescriptor groupDescriptor = FindGroupDescriptor(typeId);
                if (groupDescriptor != null)
                {
                    Connection connection = ConnectionService2.CreateConnection(ConnectionType.Group, false);
                    connection.GroupDetails.GroupType = groupDescriptor.Type;
                    connection.GroupDetails.ConnectionSubType = groupDescriptor.ConnectionSubType;
                    return ApplyDefaultGroup(connection, defaultGroup);
                }

                // An unknown type key still yields a connection, a plain RDP one, rather than
                // null.
                return ApplyDefaultGroup(ConnectionService2.CreateConnection(ConnectionType.RDPConfigured, false), defaultGroup);
            }

            Connection[] connections = ObjectSerializer.DeserializeFile(fileName, typeof(Connection[])) as Connection[];
            if (connections == null)
            {
                return null;
            }

            if (connections.Length == 0)
            {
                return null;
            }

            return ApplyDefaultGroup(connections[0], defaultGroup);
        }

        /// <summary>
        /// Each finder does a linear scan with ==, an exact ordinal and case-sensitive match,
        /// unlike the case-insensitive id lookups above.
        /// </summary>
        private static ConnectionHandler FindConnectionHandler(string typeId)
        {
            foreach (ConnectionHandler handler in ConnectionHandlerRegistry.Handlers)
            {
                if (handler.TypeID == typeId)
                {
                    return handler;
                }
            }

            return null;
        }

        private static CredentialItem FindCredentialItem(string typeId)
        {
            foreach (CredentialItem item in CredentialHelper.Descriptors)
            {
                if (item.TypeID == typeId)
                {
                    return item;
                }
            }

            return null;
        }

        private static DocumentConnectionTypeDescriptor FindDocumentDescriptor(string typeId)
        {
            foreach (DocumentConnectionTypeDescriptor descriptor in DocumentConnections.Handlers)
            {
                if (descriptor.TypeID == typeId)
                {
                    return descriptor;
                }
            }

            return null;
        }

        private static GroupConnectionTypeDescriptor FindGroupDescriptor(string typeId)
        {
            foreach (GroupConnectionTypeDescriptor descriptor in ConnectionTracker.Descriptors)
            {
                if (descriptor.TypeID == typeId)
                {
                    return descriptor;
                }
            }

            return null;
        }

        /// <summary>
        /// The file name is typeId, then a fixed separator and the suffix when a suffix is given,
        /// then a fixed trailing string, all in the default templates folder. So ("X", null) and
        /// ("X", "") map to the same file.
        /// </summary>
        private static string GetTemplateFilePath(string typeId, string templateSuffix)
        {
            if (!string.IsNullOrEmpty(templateSuffix))
            {
                templateSuffix = StringTable.DecodeString(1184) + templateSuffix;
            }

            return Path.Combine(AppDirectories.DefaultTemplatesFolder, typeId + templateSuffix + StringTable.DecodeString(881534));
        }

        /// <summary>
        /// The file name is fixed and lives in the data directory, not in the templates folder.
        /// </summary>
        private static string GetMyDefaultConnectionFilePath()
        {
            return Path.Combine(AppDirectories.DataDirectory, StringTable.DecodeString(881543));
        }

        private static string GetMyDefaultPrivateKeyFilePath()
        {
            return Path.Combine(AppDirectories.DataDirectory, StringTable.DecodeString(881574));
        }

        /// <summary>
        /// Wraps the single connection in an array, matching the array format that LoadTemplateFile
        /// reads back before taking element zero.
        /// </summary>
        private static void SaveTemplateFile(string typeId, string templateSuffix, Connection connection)
        {
            Connection[] connections = new Connection[] { connection };
            ConnectionFileIO.SaveConnectionsFile(GetTemplateFilePath(typeId, templateSuffix), connections, true, true, false, null, false);
        }

        /// <summary>
        /// Writes the same one-element array format that LoadMyDefaultConnection reads back.
        /// </summary>
        private static void SaveMyDefaultConnection(Connection connection)
        {
            Connection[] connections = new Connection[] { connection };
            ConnectionFileIO.SaveConnectionsFile(GetMyDefaultConnectionFilePath(), connections, true, true, false, null, false);
        }

        /// <summary>
        /// Writes the same one-element array format that LoadMyDefaultPrivateKey reads back.
        /// </summary>
        private static void SaveMyDefaultPrivateKey(Connection connection)
        {
            Connection[] connections = new Connection[] { connection };
            ConnectionFileIO.SaveConnectionsFile(GetMyDefaultPrivateKeyFilePath(), connections, true, true, false, null, false);
        }
    }
}
