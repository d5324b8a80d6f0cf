/*
 * Converts connection entries to and from files: password-protected CSV and XML archives, HTML
 * documents, encrypted data-source files, host lists, serialized connection files and RDP files.
 * Each export method follows the same path: check export rights and password, collect or resolve
 * the entries, build the text, hand it to a file or archive writer, then log every exported entry.
 * Imports run either from file paths through SplitImportFiles and the two file-to-connection
 * builders, or from serialized content through PrepareConnectionsForImport.
 * PrepareConnectionsForImport filters by group rights and duplicate policy and can save the
 * accepted entries into the current data source. The only state the methods share is the static
 * list of registered session import add-ons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Foundation;
using RemoteDesktopManager.AddOn;

namespace App
{
    /// <summary>
    /// Every member is static, so callers reach these helpers without an instance. The only mutable
    /// state is MSessionImportList.
    /// </summary>
    public static class ConnectionFileIO
    {
        /// <summary>
        /// Filled only by RegisterSessionImportAddOn. Nothing in this class removes entries, so the
        /// list keeps growing for the lifetime of the process.
        /// </summary>
        private static readonly List<ISessionImportAddOn> MSessionImportList = new List<ISessionImportAddOn>();

        /// <summary>
        /// Returns a fresh array on each read. Callers can enumerate or keep it without affecting
        /// the backing list, and later registrations do not show up in arrays that were already
        /// returned.
        /// </summary>
        public static ISessionImportAddOn[] SessionImportAddOns
        {
            get { return MSessionImportList.ToArray(); }
        }

        /// <summary>
        /// Writes one element followed by a line break. When onlyifvalue is true, a null or empty
        /// value writes nothing, so optional fields are left out of the XML instead of appearing as
        /// empty elements. SaveXmlConnections uses this for the group and data-entry URL.
        /// </summary>
        public static void AppendXmlElement(StringBuilder buffer, string tagname, string tagvalue, bool onlyifvalue = false)
        {
            if (onlyifvalue)
            {
                if (string.IsNullOrEmpty(tagvalue))
                {
                    return;
                }
            }
            buffer.AppendLine(FormatXmlElement(tagname, tagvalue));
        }

        /// <summary>
        /// Scans every loaded connection and collects the names whose Host equals hostname or host,
        /// ignoring case. Hostname is tested first, and the continue stops the same entry being
        /// added twice when both arguments match it. For example, entries A (host "srv1") and B
        /// (host "SRV1") with hostname "srv1" give A and B joined by the table separator.
        /// </summary>
        public static string FindConnectionNamesByHost(string host, string hostname)
        {
            List<string> match = new List<string>();
            foreach (var info in ConnectionService2.AllConnections)
            {
                if (!string.IsNullOrEmpty(hostname))
                {
                    if (StringUtils.AreCaseInsensitiveEquals(info.Host, hostname))
                    {
                        match.Add(info.Name);
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(host))
                {
                    if (StringUtils.AreCaseInsensitiveEquals(info.Host, host))
                        match.Add(info.Name);
                }
            }

            // No match yields an empty string rather than null, so callers can test the result
            // with IsNullOrEmpty.
            if (match.Count == 0)
                return string.Empty;

            return string.Join(StringTable.DecodeString(29328), match.ToArray());
        }

        /// <summary>
        /// Writes the given entries as one CSV file inside a password-protected zip at savePath. A
        /// first pass over the entries finds every column that any handler or descriptor
        /// contributes. A second pass writes one row per entry, or one row per factor for
        /// credentials. Headers are set last, once the column list is complete.
        /// </summary>
        public static void ExportEncryptedDataSource(IEnumerable<Connection> listConnections, string savePath, string password)
        {
            // A user without export rights gets no message; the method simply returns and no file
            // is written.
            if (!CurrentUser2.CanExport)
                return;

            // The zip password is mandatory. An empty one shows an error and stops before any work
            // is done.
            if (string.IsNullOrEmpty(password))
            {
                Diagnostics2.Dialogs.ShowError(Messages.ThePasswordIsRequired);
                return;
            }

            // The first eight header columns are fixed. Their positions 0 to 7 are the indexes
            // hard-coded in the row loop's SetValue calls, so the order of these Add calls must
            // stay in step with those indexes.
            var csvWriter = new CsvWriter();
            var connectionNodes = new List<string>();
            connectionNodes.Add(StringTable.DecodeString(46957));
            connectionNodes.Add(StringTable.DecodeString(894405));
            connectionNodes.Add(StringTable.DecodeString(894440));
            connectionNodes.Add(StringTable.DecodeString(1115));
            connectionNodes.Add(StringTable.DecodeString(894455));
            connectionNodes.Add(StringTable.DecodeString(741));
            connectionNodes.Add(StringTable.DecodeString(894466));
            connectionNodes.Add(StringTable.DecodeString(894487));

            // Each dictionary maps a descriptor or handler to the longest column list seen for it
            // across all entries. FillCsvRow later uses that list to place a row's values under
            // the right headers.
            var customConnections = new Dictionary<DataEntryConnectionTypeDescriptor, string[]>();
            var customCredentials = new Dictionary<CredentialItem, string[]>();
            var connectionProtocols = new Dictionary<ConnectionHandler, string[]>();

            // Shortcut entries are dropped before flattening. They get no row and are not logged
            // as exported.
            listConnections = listConnections.Where(x => x.ConnectionType != ConnectionType.Shortcut).ToList();

            var connectionExportList = new List<Connection>();

            // Flattens one level only: each entry is followed by its direct children, and
            // grandchildren are not walked. A child that is also in the input list ends up in the
            // export list twice.
            listConnections.ForEach(item =>
            {
                connectionExportList.Add(item);

                if (item.Children != null)
                    foreach (var child in item.Children)
                        connectionExportList.Add(child);
            });

            // Replaces the input with the flattened list, so both passes and the final logging all
            // see the children as well.
            listConnections = connectionExportList.ToList();

            // First pass: builds the header list and the per-descriptor column maps. No rows are
            // written here.
            listConnections.ForEach(info =>
            {
                // A data entry adds the shared URL column once, then lets each of its sub
                // connection types contribute columns. The return at the end leaves the lambda, so
                // data entries never reach the credential or protocol branches.
                if (info.ConnectionType == ConnectionType.DataEntry)
                {
                    if (!connectionNodes.Contains(StringTable.DecodeString(971788)))
                        connectionNodes.Add(StringTable.DecodeString(971788));

                    info.DataEntry.ConnectionTypes.ForEach(ct =>
                    {
                        var connectionType = DataEntryRegistry.FindDescriptor(ct.DataEntryConnectionType, ct.SubConnectionType);

                        // This return leaves only the inner lambda, so an unknown sub type is
                        // skipped and the remaining sub types are still processed.
                        if (connectionType == null)
                            return;

                        var connectionKeys = connectionType.GetCsvColumnns(info);

                        // The first sighting of a descriptor stores its keys even when they are
                        // null. Later sightings replace them only with a longer non-null list. For
                        // example, lists of 3, 5 and 4 columns leave 5 stored. Every list is still
                        // merged into connectionNodes, so the header is the union of all columns.
                        if (!customConnections.Keys.Contains(connectionType))
                        {
                            customConnections.Add(connectionType, connectionKeys);
                        }
                        else if (connectionKeys != null)
                        {
                            if (customConnections[connectionType] == null || connectionKeys.Length > customConnections[connectionType].Length)
                                customConnections[connectionType] = connectionKeys;
                        }

                        RegisterConnectionNode(connectionKeys, connectionNodes);
                    });
                    return;
                }

                if (info.ConnectionType == ConnectionType.Credential)
                {
                    // Credentials take their extra columns from the credential descriptor. Without
                    // a descriptor the entry adds no columns beyond the fixed ones.
                    var credential = CredentialHelper.FindDescriptor(info);

                    if (credential != null)
                    {
                        var credentialKeys = credential.GetCsvColumns(info);

                        if (!customCredentials.Keys.Contains(credential))
                        {
                            customCredentials.Add(credential, credentialKeys);
                        }
                        else if (credentialKeys != null)
                        {
                            if (customCredentials[credential] == null || credentialKeys.Length > customCredentials[credential].Length)
                                customCredentials[credential] = credentialKeys;
                        }

                        RegisterConnectionNode(credentialKeys, connectionNodes);
                    }
                }
                else
                {
                    // Every other type is looked up by type and subtype in the handler registry. A
                    // null handler means the entry contributes only the fixed columns.
                    var protocol = ConnectionHandlerRegistry.FindHandler(info.ConnectionType, info.ConnectionSubType);
                    if (protocol != null)
                    {
                        var protocolKeys = protocol.GetCsvColumns(info);

                        if (!connectionProtocols.Keys.Contains(protocol))
                        {
                            connectionProtocols.Add(protocol, protocolKeys);
                        }
                        else if (protocolKeys != null)
                        {
                            if (connectionProtocols[protocol] == null || protocolKeys.Length > connectionProtocols[protocol].Length)
                                connectionProtocols[protocol] = protocolKeys;
                        }

                        RegisterConnectionNode(protocolKeys, connectionNodes);
                    }
                }
            });

            // This column is added after all dynamic columns, so it is always the last header. The
            // row loop relies on that when it writes the protocol URI at row.Values.Length - 1.
            connectionNodes.Add(StringTable.DecodeString(894500));

            // Second pass: runs after the header list is final, so each CsvRow is sized to the
            // full column count and every looked-up index fits.
            listConnections.ForEach(info =>
            {
                // The row count comes from TryGetNumberOfFactor. It is 1 for non-credentials, the
                // descriptor's factor count for credentials, and 0 when no descriptor exists, in
                // which case the entry gets no row. For example, a credential with two factors
                // produces two rows, with index 0 and then 1 passed to GetCsvValues.
                for (int count = TryGetNumberOfFactor(info), index = 0; index < count; index++)
                {
                    // Variables are resolved before any value is read, so the row holds resolved
                    // text. The lambda parameter is overwritten; the logging at the end iterates
                    // listConnections, not this variable.
                    info = PathNormalizer.ResolveConnection(false, false, info, 0);

                    // The row is added to the writer first and filled afterwards. Its width is the
                    // final header count.
                    var row = new CsvRow(connectionNodes.Count);
                    csvWriter.AddRow(row);
                    row.SetValue(0, ConnectionHandlerRegistry.GetTypeName(info));
                    row.SetValue(1, info.ConnectionSubType);
                    row.SetValue(2, info.SubMode.ToString(CultureInfo.InvariantCulture));
                    row.SetValue(3, info.Name);
                    row.SetValue(4, info.Group);

                    // The protocol URI is written only in the paid edition and never for
                    // containers or credentials. Otherwise the last column stays unset.
                    if (LicenseManager.IsPaidEdition)
                    {
                        if (!AuditConstants.IsContainer(info, false) && !AuditConstants.IsCredential(info, false))
                            row.SetValue(row.Values.Length - 1, ConnectionUriParser.BuildProtocolUri(info, ProtocolHandlerAction.Open));
                    }

                    // Column 5 holds the description as plain text: raw text, text extracted from
                    // the RTF, or the formatted URL. Any other mode leaves the column unset.
                    switch (info.DescriptionMode)
                    {
                        case DescriptionMode.Text:
                            row.SetValue(5, info.Description);
                            break;
                        case DescriptionMode.Rtf:
                            row.SetValue(5, RtfTextExtractor.ExtractPlainText(info.DescriptionRtf));
                            break;
                        case DescriptionMode.Url:
                            row.SetValue(5, info.DescriptionUrlFormatted);
                            break;
                    }

                    // The expiration uses the application's date-time format, and an empty string
                    // is written when there is none, so the column is always set.
                    if (info.MetaInformation.Expiration.HasValue)
                        row.SetValue(6, info.MetaInformation.Expiration.GetValueOrDefault().ToString(DateFormats.GetDateTimeFormat(false)));
                    else
                        row.SetValue(6, string.Empty);

                    if (info.Parent != null)
                        row.SetValue(7, info.Parent.Name);
                    else
                        row.SetValue(7, string.Empty);

                    // For data entries the URL column is located by name rather than by fixed
                    // index, because its position depends on when it was first registered.
                    if (info.ConnectionType == ConnectionType.DataEntry)
                    {
                        info.DataEntry.ConnectionTypes.ForEach(ct =>
                        {
                            row.SetValue(connectionNodes.IndexOf(StringTable.DecodeString(971788)), info.DataEntry.Url);
                            var connectionType = DataEntryRegistry.FindDescriptor(ct.DataEntryConnectionType, ct.SubConnectionType);
                            if (connectionType == null)
                                return;

                            var values = connectionType.GetCsvValues(info);
                            if (values == null)
                                return;

                            // FillCsvRow uses the longest column list stored for this descriptor,
                            // while values come from this entry. Missing trailing values are
                            // skipped.
                            FillCsvRow(customConnections[connectionType], connectionNodes, values, row);
                        });
                    }
                    else if (info.ConnectionType == ConnectionType.Credential)
                    {
                        var credential = CredentialHelper.FindDescriptor(info);
                        if (credential != null)
                        {
                            // This flag is true only when clear-text passwords are not allowed
                            // without a master password and text passwords are disabled. The
                            // descriptor decides how to write password values from it.
                            var allowProtectedPassword = !CurrentUser2.AllowClearTextPasswordIfNoMasterPassword && CurrentUser2.DisabledTextPassword;
                            var values = credential.GetCsvValues(info, allowProtectedPassword, index);
                            // This return leaves the whole per-entry lambda, including the factor
                            // loop. If factor 0 yields null values, later factors get no rows,
                            // although the already added row keeps its fixed columns.
                            if (values == null)
                                return;

                            FillCsvRow(customCredentials[credential], connectionNodes, values, row);
                        }
                    }
                    else
                    {
                        var protocol = ConnectionHandlerRegistry.FindHandler(info.ConnectionType, info.ConnectionSubType);
                        if (protocol != null)
                        {
                            var allowProtectedPassword = !CurrentUser2.AllowClearTextPasswordIfNoMasterPassword && CurrentUser2.DisabledTextPassword;
                            var values = protocol.GetCsvValues(info, allowProtectedPassword);
                            // When the handler yields no values, the row keeps only the fixed
                            // columns and the description, expiration and parent fields.
                            if (values == null)
                                return;

                            FillCsvRow(connectionProtocols[protocol], connectionNodes, values, row);
                        }
                    }
                }
            });

            // Headers are set only after all rows exist, because the dynamic columns are known
            // only after the first pass.
            csvWriter.SetHeaders(connectionNodes.ToArray());

            var remoteConnectionFileContents = csvWriter.ToString();
            // The archive entry takes the save file's name with its extension replaced. For
            // example, a savePath ending in "export.zip" gives an entry named "export" with the
            // table extension.
            var remoteConnectionFileName = Path.ChangeExtension(Path.GetFileName(savePath), StringTable.DecodeString(894513));
            ArchiveExtractor.SaveToZip(savePath, remoteConnectionFileName, remoteConnectionFileContents, password);

            // Every flattened entry is logged, children included. Removed shortcuts are not
            // logged.
            listConnections.ForEach(v => Logger.LogConnectionExported(v, LogConnectionExportedFormat.Csv));
        }

        /// <summary>
        /// Builds an HTML document protected by the password and writes it straight to savePath.
        /// includeVaultPassword controls whether connection passwords go into the document. Unlike
        /// the CSV and XML exports, shortcuts are not filtered and children are not flattened.
        /// </summary>
        public static void SaveEncryptedConnections(Connection[] listConnections, string savePath, string password, bool includeVaultPassword = true)
        {
            if (!CurrentUser2.CanExport || listConnections == null)
                return;

            if (string.IsNullOrEmpty(password))
            {
                Diagnostics2.Dialogs.ShowError(Messages.ThePasswordIsRequired);
                return;
            }

            var parameter = new HtmlExportOptions();
            // The exporter options take the password as a SecureString, so the plain string is
            // converted here.
            parameter.Password = StringUtils.ToSecureString(password);
            parameter.IncludeConnectionPassword = includeVaultPassword;

            // The document title is the save file name without its extension.
            var fileContents = HtmlExporter.BuildHtmlDocument(listConnections.ToList(), Path.GetFileNameWithoutExtension(savePath), parameter);
            // WriteAllText overwrites any existing file. No exception is caught here, so write
            // failures reach the caller and nothing is logged.
            File.WriteAllText(savePath, fileContents);

            listConnections.ForEach(v => Logger.LogConnectionExported(v, LogConnectionExportedFormat.Html));
        }

        /// <summary>
        /// Builds XML as text, parses it into an XmlDocument so malformed output fails before
        /// anything is written, then stores the re-serialized document in a password-protected zip.
        /// </summary>
        public static void SaveXmlConnections(Connection[] listConnections, string savePath, string password)
        {
            if (!CurrentUser2.CanExport || listConnections == null)
                return;

            if (string.IsNullOrEmpty(password))
            {
                Diagnostics2.Dialogs.ShowError(Messages.ThePasswordIsRequired);
                return;
            }

            var builder = new StringBuilder();
            // These opening lines are balanced by the closing line appended after the loop. If
            // either side changes alone, LoadXml throws.
            builder.AppendLine(StringTable.DecodeString(894522));
            builder.AppendLine(StringTable.DecodeString(894599));

            // Shortcuts are skipped here, but the logging at the end iterates the full array, so
            // they are still logged as exported.
            listConnections.Where(x => x.ConnectionType != ConnectionType.Shortcut).ForEach(connection =>
            {
                var info = PathNormalizer.ResolveConnection(false, false, connection, 0);
                var typeName = info.ConnectionType.ToString();

                // Each entry is wrapped in an element named after its ConnectionType enum value.
                // The closing line at the end of the lambda uses the same typeName, so the two
                // must stay paired.
                builder.AppendLine(string.Format(StringTable.DecodeString(971795), typeName));
                // Append, not AppendLine, so these elements sit on the same line. XmlDocument
                // reformats the text on save.
                builder.Append(FormatXmlElement(StringTable.DecodeString(1196), ConnectionHandlerRegistry.GetTypeName(info)));
                builder.Append(FormatXmlElement(StringTable.DecodeString(1115), info.Name));
                // The group is written only when set, and the expiration only when it has a value,
                // so both elements are optional in the output.
                AppendXmlElement(builder, StringTable.DecodeString(894455), info.Group, true);

                if (info.MetaInformation.Expiration.HasValue)
                    builder.Append(FormatXmlElement(StringTable.DecodeString(894466), info.MetaInformation.Expiration.GetValueOrDefault().ToString(DateFormats.GetDateTimeFormat(false))));

                // Same three description sources as the CSV export. Other modes write no
                // description element.
                switch (info.DescriptionMode)
                {
                    case DescriptionMode.Text:
                        builder.Append(FormatXmlElement(StringTable.DecodeString(741), info.Description));
                        break;
                    case DescriptionMode.Rtf:
                        builder.Append(FormatXmlElement(StringTable.DecodeString(741), RtfTextExtractor.ExtractPlainText(info.DescriptionRtf)));
                        break;
                    case DescriptionMode.Url:
                        builder.Append(FormatXmlElement(StringTable.DecodeString(741), info.DescriptionUrlFormatted));
                        break;
                }

                // A data entry writes its URL and then one XML fragment per known sub connection
                // type. Other entries write their handler's fragment. An entry without a handler
                // gets only the common fields.
                if (info.ConnectionType == ConnectionType.DataEntry)
                {
                    AppendXmlElement(builder, StringTable.DecodeString(971788), info.DataEntry.Url, true);
                    info.DataEntry.ConnectionTypes.ForEach(ct =>
                    {
                        var connectionType = DataEntryRegistry.FindDescriptor(ct.DataEntryConnectionType, ct.SubConnectionType);
                        if (connectionType != null)
                            builder.AppendLine(connectionType.ExportToXml(info));
                    });
                }
                else
                {
                    var protocol = ConnectionHandlerRegistry.FindHandler(info.ConnectionType, info.ConnectionSubType);
                    if (protocol != null)
                        builder.AppendLine(protocol.ExportToXml(info));
                }

                builder.AppendLine(string.Format(StringTable.DecodeString(971806), typeName));
            });

            builder.AppendLine(StringTable.DecodeString(894626));

            var xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch any external resources the text might
            // reference.
            xmlDoc.XmlResolver = null;
            // A malformed fragment from any handler throws here, before any file is written, and
            // the exception reaches the caller.
            xmlDoc.LoadXml(builder.ToString());

            // The archive entry name reuses the save file name with the extension swapped.
            var fileName = Path.ChangeExtension(Path.GetFileName(savePath), StringTable.DecodeString(21903));

            using (StringWriter sw = new StringWriter())
            {
                // Saving through a StringWriter produces the final string in memory, which
                // SaveToZip then stores under fileName with the password.
                xmlDoc.Save(sw);
                ArchiveExtractor.SaveToZip(savePath, fileName, sw.GetStringBuilder().ToString(), password);
            }

            listConnections.ForEach(v => Logger.LogConnectionExported(v, LogConnectionExportedFormat.Xml));
        }

        /// <summary>
        /// Writes one data source as an encrypted serialized file that LoadDataSources can read
        /// back. VersionStamp and Yubikey are cleared on the caller's instance itself before
        /// saving, so the change remains visible after the call.
        /// </summary>
        public static void SaveDataSource(string path, DataSourceBase source)
        {
            if (source == null || string.IsNullOrEmpty(path))
                return;

            source.VersionStamp = string.Empty;
            source.Yubikey = string.Empty;

            var dataSourceExporter = new DataSourceExporter();
            // The exporter wraps the source in a list, the same shape LoadDataSources reads from
            // its DataSources property.
            dataSourceExporter.DataSourceList.Add(source);

            ObjectSerializer.SaveToEncryptedFile(path, dataSourceExporter);
        }

        /// <summary>
        /// Writes entry hosts to a text file, one line each. In extended mode a header comes first
        /// and each line also carries port, description, display name, group and security group
        /// name. Entries with an empty host get no line, yet all entries are logged after a
        /// successful write.
        /// </summary>
        public static void ExportHostList(string path, Connection[] connections, bool extended)
        {
            var builder = new StringBuilder();
            GroupInfoEntity[] securityGroups = null;

            if (extended)
            {
                var header = CsvWriter.FormatLine(new[]
                {
                    StringTable.DecodeString(878485),
                    StringTable.DecodeString(894655),
                    StringTable.DecodeString(741),
                    StringTable.DecodeString(894664),
                    StringTable.DecodeString(894455),
                    StringTable.DecodeString(894689)
                });
                builder.AppendLine(header);
                // Security groups are fetched once and reused for the name lookup on every line.
                securityGroups = SecurityGroupProvider.GetSecurityGroups();
            }

            foreach (var connection in connections)
            {
                if (string.IsNullOrEmpty(connection.Host))
                    continue;

                string line;
                if (extended)
                {
                    // Zero or negative ports are written as empty cells. Others use the invariant
                    // culture. For example, 3389 gives "3389" and 0 gives "".
                    var port = connection.HostPort <= 0 ? string.Empty : connection.HostPort.ToString(CultureInfo.InvariantCulture);
                    line = CsvWriter.FormatLine(new[]
                    {
                        PathNormalizer.ResolveVariables(connection.Host, false, connection, 0),
                        port,
                        PathNormalizer.ResolveVariables(connection.Description, false, connection, 0),
                        connection.NameFormatted,
                        connection.Group,
                        CurrentUser2.GetSecurityGroupName(connection.SecurityGroup, securityGroups)
                    });
                }
                else
                {
                    // Simple mode writes only the resolved, CSV-escaped host.
                    line = CsvWriter.EscapeValue(PathNormalizer.ResolveVariables(connection.Host, false, connection, 0), false);
                }

                builder.AppendLine(line);
            }

            // A write failure is logged and reported in a dialog but not rethrown. Logging of the
            // exported entries happens only after the write succeeds.
            try
            {
                File.WriteAllText(path, builder.ToString());
                connections.ForEach(v => Logger.LogConnectionExported(v, LogConnectionExportedFormat.Csv));
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                Diagnostics2.Dialogs.LogError(Messages.UnableToExportHostList, false);
            }
        }

        /// <summary>
        /// Writes the given entries and optionally their linked credentials to a serialized
        /// connection file, encrypted when a password is given. Entries are de-duplicated by ID,
        /// cloned, optionally stripped of storage details, and optionally flattened out of their
        /// groups.
        /// </summary>
        public static void SaveConnectionsFile(string path, Connection[] connections, bool keepStorageInfo, bool logExport, bool includeLinkedConnections, SecureString password = null, bool flattenGroups = false)
        {
            if (ArrayUtils.IsNullOrEmpty(connections) || connections.Length == 0 || string.IsNullOrEmpty(path))
                return;

            // Only the first entry with a given ID is kept. For example, IDs [A, B, A] export A
            // and B.
            var exportList = new List<Connection>();
            foreach (var connection in connections)
            {
                if (exportList.Exists(x => x.ID == connection.ID))
                    continue;

                // The clone keeps the original ID, so duplicate checks here and in
                // ExportConnectionUsers can compare against the source entries.
                var clone = connection.GeneralCloneConnection(true);
                clone.ID = connection.ID;
                // Without keepStorageInfo, the clone and its direct children lose their storage
                // data and have protocol defaults re-checked.
                if (!keepStorageInfo)
                    UpdateConnectionDefaultValues(clone);

                exportList.Add(clone);
            }

            // Linked credential and VPN entries are appended after de-duplication.
            // ExportConnectionUsers checks IDs itself, so it adds nothing that is already present.
            if (includeLinkedConnections)
                ExportConnectionUsers(exportList, keepStorageInfo);

            // Flattening removes group entries and clears the group path of all others. Iterating
            // backwards keeps RemoveAt from shifting entries not yet visited. For example, [Group,
            // A, Group, B] becomes [A, B], both with an empty Group.
            if (flattenGroups)
            {
                for (int i = exportList.Count - 1; i >= 0; i--)
                {
                    if (exportList[i].ConnectionType == ConnectionType.Group)
                        exportList.RemoveAt(i);
                    else
                        exportList[i].Group = string.Empty;
                }
            }

            // With a null or empty password the serialized text is saved unencrypted.
            var content = SerializeConnections(exportList.ToArray(), password);
            AppDirectories.SaveTextFile(path, content);

            // Only the caller's entries are logged. Linked entries added above are not.
            if (logExport)
                connections.ForEach(v => Logger.LogConnectionExported(v, LogConnectionExportedFormat.Rdm));
        }

        /// <summary>
        /// RDP files are written as Unicode text to the resolved full path. The content comes from
        /// BuildRdpFileContent.
        /// </summary>
        public static void SaveRdpConnectionFile(Connection connection, string fileName, OpenConnectionMode mode)
        {
            var outputString = BuildRdpFileContent(connection, mode);
            AppDirectories.SaveTextFile(AppDirectories.GetFullPathSafe(fileName), outputString, Encoding.Unicode);
        }

        /// <summary>
        /// Returns the notifier's current group when the user agrees to import into it. It returns
        /// null when there is no current group or the user declines.
        /// </summary>
        public static string ConfirmCurrentGroupImport()
        {
            if (!string.IsNullOrEmpty(((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).CurrentGroup))
            {
                if (Diagnostics2.Dialogs.AskQuestion(Messages.DoYouWantToImportTheSessionInTheCurrentGroup + Environment.NewLine + ((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).CurrentGroup, false, MessageBoxIcon.Question))
                    return ((BusyIndicator)Diagnostics2.Dialogs.ConnectionNotifier).CurrentGroup;
            }
            return null;
        }

        /// <summary>
        /// EncodeName escapes characters that are not allowed in XML names, and XmlEncode escapes
        /// the value. The format string supplies the element markup.
        /// </summary>
        public static string FormatXmlElement(string tagname, string tagvalue)
        {
            return string.Format(StringTable.DecodeString(894718), XmlConvert.EncodeName(tagname), StringUtils.XmlEncode(tagvalue));
        }

        /// <summary>
        /// Returns null for an empty or missing path and when the file cannot be read or decrypted.
        /// A read failure is also logged and reported to the user.
        /// </summary>
        public static DataSourceBase[] LoadDataSources(string path)
        {
            if (string.IsNullOrEmpty(path) || File.Exists(path) == false)
                return null;

            path = AppDirectories.GetFullPathSafe(path);

            DataSourceExporter exporter = null;
            try
            {
                // The cast expects the same exporter type that SaveDataSource writes.
                exporter = (DataSourceExporter)ObjectSerializer.LoadFromEncryptedFile(path, typeof(DataSourceExporter));
            }
            catch (Exception ex)
            {
                Diagnostics2.DebugLogger.HandleException(ex);
                Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToImportTheFileX, Path.GetFileName(path)), false);
            }

            return exporter?.DataSources;
        }

        /// <summary>
        /// A null or empty load result makes PrepareConnectionsForImport return null, so callers
        /// see one null for both cases.
        /// </summary>
        public static ConnectionQueryResult PrepareConnectionsFromPath(string group, string path, SearchOptions options = null)
        {
            var connections = LoadConnectionsFromFile(path);
            return PrepareConnectionsForImport(group, connections, true, options);
        }

        /// <summary>
        /// Central import path: adapts the entries to the current data source, applies the target
        /// group, resets unknown security groups, then sorts each entry into added, skipped,
        /// overwritten or ignored. Dialogs ask about missing rights and duplicates as needed. A
        /// cancel returns null and nothing is saved. When options ask for it, the added entries are
        /// saved in one batch.
        /// </summary>
        public static ConnectionQueryResult PrepareConnectionsForImport(string group, Connection[] connections, bool prepareForDataSource = true, SearchOptions options = null)
        {
            if (options == null)
                options = new SearchOptions();

            if (ArrayUtils.IsNullOrEmpty(connections))
                return null;

            // The data source may return a different array, and all later steps work on that
            // array.
            if (prepareForDataSource)
                connections = ConnectionService2.CurrentDataSource.PrepareForImport(connections);

            if (!string.IsNullOrEmpty(group))
            {
                foreach (var item in connections)
                {
                    // The target group is joined with each entry's GroupMain using the table
                    // separator. For example, group "Imported" and GroupMain "Servers" give
                    // "Imported" + separator + "Servers".
                    item.Group = FileUtils.Combine(group, item.GroupMain, StringTable.DecodeString(13455));
                }
            }

            // Security groups not present in the current data source are reset to Guid.Empty
            // rather than kept as dangling references.
            var securityGroups = SecurityGroupProvider.GetSecurityGroups();
            foreach (var item in connections.Where(x => x.SecurityGroup != Guid.Empty).ToArray())
            {
                if (securityGroups.All(g => g.ID != item.SecurityGroup))
                    item.SecurityGroup = Guid.Empty;
            }

            var result = new ConnectionQueryResult(connections);
            // Local copies let an "all" answer from a dialog apply to the remaining entries
            // without changing the caller's options object.
            var duplicateAction = options.DuplicationAction;
            var skipAllMissingRights = options.MissingRightsAction == MissingRightsAction.SkipAll;

            foreach (var item in connections)
            {
                // An entry the user cannot add to its group is counted as ignored. Unless skip-all
                // is in effect, a dialog lets the user skip it, skip all such entries
                // (DialogResult.No), or cancel the whole import, which returns null.
                var groupResult = CurrentUser2.CanAddToGroup(item.Group);
                if (!groupResult.Result)
                {
                    result.Ignore();
                    if (!skipAllMissingRights)
                    {
                        var dialogResult = Diagnostics2.Dialogs.ShowCustomDialog(Diagnostics2.CurrentUserScope.AppInfo.ApplicationName, Diagnostics2.Dialogs.FormatResultMessage(groupResult, true), LabelSource.butSkip, LabelSource.butSkipAll, LabelSource.butCancel, string.Empty);
                        if (dialogResult == DialogResult.Cancel)
                            return null;

                        if (dialogResult == DialogResult.No)
                            skipAllMissingRights = true;
                    }
                    continue;
                }

                // Unnamed entries take their template's name before the tracker and duplicate
                // checks run.
                if (string.IsNullOrEmpty(item.Name) && !string.IsNullOrEmpty(item.TemplateName))
                    item.Name = item.TemplateName;

                // The checks run in order: tracker skip first, then entries with an ID that is not
                // yet loaded are added, and only existing IDs reach the duplicate policy.
                if (ConnectionTracker.ShouldSkipImport(item, false, true))
                {
                    result.Skip();
                }
                else if (!ConnectionService2.ContainsConnectionId(item.ID))
                {
                    result.Add(item);
                }
                else if (duplicateAction == DuplicateAction.SkipAll)
                {
                    result.Skip();
                }
                else if (duplicateAction == DuplicateAction.OverwriteAll)
                {
                    result.Overwrite();
                    result.Add(item);
                }
                else if (duplicateAction == DuplicateAction.DuplicateAll)
                {
                    // A duplicate gets a fresh ID, and its group is reduced to the first item of
                    // Groups, so it is added beside the original instead of replacing it.
                    item.ID = Guid.NewGuid();
                    item.Group = item.Groups[0];
                    result.Add(item);
                }
                else
                {
                    // Once the user picks an "All" answer it is stored in duplicateAction, so
                    // later duplicates are handled by the branches above without asking. Single
                    // answers such as Skip fall through to this dialog again for the next
                    // duplicate. The second argument tells the dialog whether more than one entry
                    // is being imported.
                    var message = string.Format(Messages.TheSessionXAlreadyExistsPleaseSelectAnAction, item.Name);
                    duplicateAction = Diagnostics2.Dialogs.AskDuplicateAction(message, connections.Length > 1);
                    switch (duplicateAction)
                    {
                        case DuplicateAction.Cancel:
                            return null;
                        case DuplicateAction.Skip:
                        case DuplicateAction.SkipAll:
                            result.Skip();
                            break;
                        case DuplicateAction.Overwrite:
                        case DuplicateAction.OverwriteAll:
                            result.Overwrite();
                            result.Add(item);
                            break;
                        case DuplicateAction.Duplicate:
                        case DuplicateAction.DuplicateAll:
                            item.ID = Guid.NewGuid();
                            item.Group = item.Groups[0];
                            result.Add(item);
                            break;
                    }
                }
            }

            // Without automatic saving the caller receives the sorted result and nothing is
            // persisted.
            if (!options.AutomaticallySaveToDataSource)
                return result;

            var savedCount = 0;
            var total = result.AddedConnections.Length;
            Diagnostics2.Dialogs.RunWithProgress(Messages.Importing, total, progress =>
            {
                // BeginUpdate is paired with EndUpdate in finally, so the data source leaves
                // update mode even if a save throws part-way through.
                ConnectionService2.CurrentDataSource.BeginUpdate();
                try
                {
                    foreach (var connection in result.AddedConnections)
                    {
                        savedCount++;

                        // A clear-text password is moved into the stored password and then
                        // blanked, so it is not saved in clear form.
                        if (!string.IsNullOrEmpty(connection.ClearTextPassword))
                        {
                            ConnectionHandlerRegistry.SetPassword(connection, connection.ClearTextPassword);
                            connection.ClearTextPassword = string.Empty;
                        }

                        // A clear-text secure note is turned into RTF through NSAttributedString,
                        // but only when the entry supports secure notes. Otherwise the clear text
                        // is left as it is.
                        if (!string.IsNullOrEmpty(connection.DataEntry.ClearTextSecureNote))
                        {
                            if (connection.DataEntry.SupportsConnectionType(DataEntryConnectionType.SecureNote))
                            {
                                var note = new NSAttributedString(connection.DataEntry.ClearTextSecureNote);
                                var rtf = note.GetRtf(new NSRange(0, note.Length), new NSAttributedStringDocumentAttributes { StringEncoding = NSStringEncoding.UTF8 });
                                connection.DataEntry.SecureNoteRtf = rtf.ToString();
                                connection.DataEntry.ClearTextSecureNote = string.Empty;
                            }
                        }

                        // A clear-text connection string is moved only for credentials of the
                        // connection-string type.
                        if (!string.IsNullOrEmpty(connection.Credentials.ClearTextConnectionString) && connection.Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString)
                        {
                            connection.Credentials.ConnectionString = connection.Credentials.ClearTextConnectionString;
                            connection.Credentials.ClearTextConnectionString = string.Empty;
                        }

                        // Each saved entry is stamped with the current data source ID before
                        // SaveConnection runs.
                        connection.RepositoryID = ConnectionService2.CurrentDataSource.ID.ToString();
                        ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, connection.SharedTemplate);
                        progress.ReportProgress(savedCount);
                    }
                }
                finally
                {
                    ConnectionService2.CurrentDataSource.EndUpdate();
                }
            }, null);

            return result;
        }

        /// <summary>
        /// Content is deserialized directly, without the master-key unlocking that
        /// LoadConnectionsFromFile applies.
        /// </summary>
        public static ConnectionQueryResult PrepareConnectionsFromFile(string group, string content, SearchOptions options = null)
        {
            var connections = (Connection[])ObjectSerializer.Deserialize(content, typeof(Connection[]), false, null);
            return PrepareConnectionsForImport(group, connections, true, options);
        }

        /// <summary>
        /// Reads an RDP file line by line into the given entry. Each line is tested against the
        /// known keys in order and the first match wins; unmatched lines are ignored. Width and
        /// height are collected and mapped to a ScreenSize at the end. Any exception, such as a
        /// missing file, logs an error and returns false.
        /// </summary>
        public static bool ParseRdpFile(Connection info, string fileName)
        {
            try
            {
                string path = AppDirectories.GetFullPathSafe(fileName);
                using (FileStream fileStream = new FileInfo(path).OpenRead())
                {
                    // The name fallback keeps the file extension, because it uses GetFileName.
                    if (string.IsNullOrEmpty(info.Name))
                    {
                        info.Name = Path.GetFileName(fileName);
                    }
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        // flag turns false when the maximize line appears. After that, width and
                        // height lines are ignored and the final screen-size mapping is skipped,
                        // so the maximize setting survives.
                        bool flag = true;
                        int num = 0;
                        int num2 = 0;
                        string buffer = streamReader.ReadLine();
                        while (buffer != null)
                        {
                            if (buffer.Equals(StringTable.DecodeString(894747)))
                            {
                                info.ScreenSize = ScreenSize.MaximizeWindow;
                                flag = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(894784)) && flag)
                            {
                                // The text after the first 15 characters is parsed. A failed parse
                                // leaves num at 0, which later falls to ScreenSize.Default.
                                int.TryParse(buffer.Substring(15), out num);
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(894815)) && flag)
                            {
                                int.TryParse(buffer.Substring(16), out num2);
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(894848)))
                            {
                                int hostPort;
                                // The port changes only when the remainder parses as an integer.
                                // Otherwise the existing HostPort is kept.
                                if (int.TryParse(buffer.Substring(14), out hostPort))
                                    info.HostPort = hostPort;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(894877)))
                            {
                                // The address text is converted through
                                // PathJoiner.FromFullAddress, the reverse of ToFullAddress used
                                // when building RDP content.
                                info.Url = PathJoiner.FromFullAddress(buffer.Substring(15));
                            }
                            else if (buffer.Equals(StringTable.DecodeString(894908)))
                            {
                                // Two different lines both turn drive redirection on, so files
                                // written in either form are read the same way.
                                info.UsesHardDrives = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(894945)))
                            {
                                info.UsesHardDrives = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(894986)))
                            {
                                info.UsesDevices = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895029)))
                            {
                                info.UsesHardDrives = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895066)))
                            {
                                info.UsesPrinters = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895107)))
                            {
                                info.UsesPrinters = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(895148)))
                            {
                                // User name and domain keep the rest of the line exactly, without
                                // trimming.
                                info.UserName = buffer.Substring(11);
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(895171)))
                            {
                                info.Domain = buffer.Substring(9);
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895190)))
                            {
                                info.Console = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895235)))
                            {
                                info.Console = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895280)))
                            {
                                info.Console = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895333)))
                            {
                                info.Console = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895386)))
                            {
                                info.RDP.Compression = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895417)))
                            {
                                info.RDP.Compression = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895448)))
                            {
                                info.DisableWallpaper = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895491)))
                            {
                                info.DisableWallpaper = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895534)))
                            {
                                info.DisableFullWindowDrag = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895591)))
                            {
                                info.DisableFullWindowDrag = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895648)))
                            {
                                info.DisableMenuAnims = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895693)))
                            {
                                info.DisableMenuAnims = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895738)))
                            {
                                info.DisableThemes = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895775)))
                            {
                                info.DisableThemes = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895812)))
                            {
                                info.DisableBitmapCache = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895869)))
                            {
                                info.DisableBitmapCache = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895926)))
                            {
                                info.PromptCredentials = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(895979)))
                            {
                                info.PromptCredentials = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(896032)))
                            {
                                info.RDP.NetworkAutoDetect = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(896075)))
                            {
                                info.RDP.NetworkAutoDetect = false;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(896118)))
                            {
                                // One line sets both CredSSP support and network level
                                // authentication, so the two always change together here.
                                info.RDP.EnableCredSSPSupport = DefaultBoolean.True;
                                info.RDP.NetworkLevelAuthentication = true;
                            }
                            else if (buffer.Equals(StringTable.DecodeString(896167)))
                            {
                                info.RDP.EnableCredSSPSupport = DefaultBoolean.False;
                                info.RDP.NetworkLevelAuthentication = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896216)))
                            {
                                info.DesktopComposition = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896275)))
                            {
                                info.DesktopComposition = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896334)))
                            {
                                info.DisableCursorSetting = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896387)))
                            {
                                info.DisableCursorSetting = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896440)))
                            {
                                info.FontSmoothing = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896489)))
                            {
                                info.FontSmoothing = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896538)))
                            {
                                info.AutoReconnection = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896595)))
                            {
                                info.AutoReconnection = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896652)))
                            {
                                info.UsesClipboard = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896695)))
                            {
                                info.UsesClipboard = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896738)))
                            {
                                info.UsesSmartDevices = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896783)))
                            {
                                info.UsesSmartDevices = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896828)))
                            {
                                info.UsesSerialPorts = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896869)))
                            {
                                info.UsesSerialPorts = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896910)))
                            {
                                info.ScreenColor = ScreenColor.Color256;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896941)))
                            {
                                info.ScreenColor = ScreenColor.HighColor15;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(896974)))
                            {
                                info.ScreenColor = ScreenColor.HighColor;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897007)))
                            {
                                info.ScreenColor = ScreenColor.RealColor;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897040)))
                            {
                                info.ScreenColor = ScreenColor.MaxRealColor;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897073)))
                            {
                                info.SoundHook = SoundHook.All;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897100)))
                            {
                                info.SoundHook = SoundHook.None;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897127)))
                            {
                                info.SoundHook = SoundHook.Local;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897154)))
                            {
                                info.KeyboardHook = KeyboardHook.FullScreenOnly;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897187)))
                            {
                                info.KeyboardHook = KeyboardHook.Local;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897220)))
                            {
                                info.KeyboardHook = KeyboardHook.Remote;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897253)))
                            {
                                info.AuthentificationLevel = AuthentificationLevel.NoAuthentification;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897302)))
                            {
                                info.AuthentificationLevel = AuthentificationLevel.RawAuthentification;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897351)))
                            {
                                info.AuthentificationLevel = AuthentificationLevel.SSLAuthentification;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897400)))
                            {
                                info.RDP.BarPinned = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897429)))
                            {
                                info.RDP.BarPinned = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897458)))
                            {
                                info.RDP.ScreenSizingMode = RDPScreenSizingMode.SmartSizing;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897491)))
                            {
                                info.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.NTLM;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897548)))
                            {
                                info.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.SmartCard;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897605)))
                            {
                                info.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.Password;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897662)))
                            {
                                info.RDP.GatewayCredentialsSource = RDPGatewayCredentialsSource.Token;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897719)))
                            {
                                info.RDP.GatewayAccessToken = buffer.Substring(21);
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897762)))
                            {
                                info.RDP.GatewayHostname = buffer.Substring(18);
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897799)))
                            {
                                info.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Default;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897858)))
                            {
                                info.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.Required;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897917)))
                            {
                                info.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Disabled;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(897962)))
                            {
                                info.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Required;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898007)))
                            {
                                info.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Detect;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898052)))
                            {
                                info.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Default;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898097)))
                            {
                                info.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.Custom;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898142)))
                            {
                                info.RDP.PromptCredentialOnce = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898191)))
                            {
                                info.RDP.PromptCredentialOnce = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898240)))
                            {
                                info.RDP.MultiMonitors = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898273)))
                            {
                                info.RDP.MultiMonitors = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898306)))
                            {
                                info.RDP.RedirectDirectX = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898345)))
                            {
                                info.RDP.RedirectDirectX = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898384)))
                            {
                                info.RDP.AudioCaptureRedirectionMode = false;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898425)))
                            {
                                info.RDP.AudioCaptureRedirectionMode = true;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898466)))
                            {
                                info.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.ZeroCompression;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898509)))
                            {
                                info.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Progressive;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898552)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.None;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898591)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Modem;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898630)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Bps128;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898669)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Bps256;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898708)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Lan;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898747)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Wan;
                            }
                            else if (buffer.StartsWith(StringTable.DecodeString(898786)))
                            {
                                info.RDP.ConnectionType = RDPNetworkConnectionType.Broadband;
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(898825)))
                            {
                                try
                                {
                                    // The role name is the text before '#' and the instance ID is
                                    // the number after the last '_'. For example, a remainder of
                                    // "web#web_IN_3" gives role "web" and instance 3. If there is
                                    // no '#', Substring throws and the empty catch leaves RDPType
                                    // unchanged.
                                    string value = buffer.Substring(35);
                                    int index = value.IndexOf('#');
                                    info.RDP.AzureRoleName = value.Substring(0, index);
                                    index = value.LastIndexOf('_');
                                    string value3 = value.Substring(index + 1, value.Length - index - 1);
                                    int azureInstanceId;
                                    if (int.TryParse(value3, out azureInstanceId))
                                        info.RDP.AzureInstanceID = azureInstanceId;
                                    info.RDP.RDPType = RDPType.Azure;
                                }
                                catch
                                {
                                }
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(898896)))
                            {
                                var rdp = info.RDP;
                                // The program value has leading '|' characters removed. A
                                // non-empty program also turns on RemoteApp.
                                rdp.RemoteApplicationProgram = GetRdpProgramValue(buffer, StringTable.DecodeString(898951));
                                if (!string.IsNullOrEmpty(info.RDP.RemoteApplicationProgram))
                                {
                                    info.RDP.RemoteApp = true;
                                }
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899000)))
                            {
                                var current = info;
                                current.ShellWorkingDirectory = GetRdpStringValue(buffer, StringTable.DecodeString(899053));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899100)))
                            {
                                var rdp = info.RDP;
                                rdp.RemoteApplicationCmdLine = GetRdpStringValue(buffer, StringTable.DecodeString(899155));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899204)))
                            {
                                var rdp = info.RDP;
                                rdp.LoadBalanceInfo = GetRdpStringValue(buffer, StringTable.DecodeString(899241));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899272)))
                            {
                                var rdp = info.RDP;
                                rdp.WorkspaceId = GetRdpStringValue(buffer, StringTable.DecodeString(899303));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899328)))
                            {
                                var rdp = info.RDP;
                                rdp.AlternateFullAddress = GetRdpStringValue(buffer, StringTable.DecodeString(899379));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899424)))
                            {
                                var rdp = info.RDP;
                                // Boolean values come from GetRdpBooleanValue, which is false
                                // unless the trimmed remainder equals the table value.
                                rdp.UseRedirectionServerName = GetRdpBooleanValue(buffer, StringTable.DecodeString(899485));
                            }
                            else if (buffer.ToLower().StartsWith(StringTable.DecodeString(899540)))
                            {
                                var rdp = info.RDP;
                                rdp.BandWidthAutoDetect = GetRdpBooleanValue(buffer, StringTable.DecodeString(899585));
                            }

                            buffer = streamReader.ReadLine();
                        }

                        // Only the listed width and height pairs map to named sizes. Any other
                        // pair becomes Default. For example, 1366 by 768 gives Default.
                        if (flag)
                        {
                            if (num == 640 && num2 == 480)
                            {
                                info.ScreenSize = ScreenSize.Screen640;
                            }
                            else if (num == 800 && num2 == 600)
                            {
                                info.ScreenSize = ScreenSize.Screen800;
                            }
                            else if (num == 1024 && num2 == 768)
                            {
                                info.ScreenSize = ScreenSize.Screen1024;
                            }
                            else if (num == 1152 && num2 == 864)
                            {
                                info.ScreenSize = ScreenSize.Screen1152;
                            }
                            else if (num == 1280 && num2 == 1024)
                            {
                                info.ScreenSize = ScreenSize.Screen1280;
                            }
                            else if (num == 1440 && num2 == 900)
                            {
                                info.ScreenSize = ScreenSize.Screen1440;
                            }
                            else if (num == 1600 && num2 == 1200)
                            {
                                info.ScreenSize = ScreenSize.Screen1600;
                            }
                            else if (num == 1680 && num2 == 1050)
                            {
                                info.ScreenSize = ScreenSize.Screen1680;
                            }
                            else if (num == 1920 && num2 == 1200)
                            {
                                info.ScreenSize = ScreenSize.Screen1920;
                            }
                            else
                                info.ScreenSize = ScreenSize.Default;
                        }
                    }
                }
                // Parsing succeeds even when no line matched, so an unrelated text file still
                // returns true.
                return true;
            }
            catch
            {
                Diagnostics2.Dialogs.LogError(Messages.InvalidRemoteDesktopSession, false);
                return false;
            }
        }

        /// <summary>
        /// Imports dropped or chosen files into the current data source through the add-connections
        /// dialog. It returns false when the service is not ready, paths is null, the data source
        /// has expired, the user cancels the link-or-import question, an RDP file fails to parse,
        /// or no entry results.
        /// </summary>
        public static bool ImportFromRepository(IEnumerable<string> paths, string saveGroup, bool? linkRdpFiles = null)
        {
            if (!ConnectionService2.IsReady || paths == null)
            {
                return false;
            }

            if (ConnectionService2.CurrentDataSource.IsExpired)
            {
                Diagnostics2.Dialogs.ShowDataSourceExpired();
                return false;
            }

            string[] importFiles;
            string[] linkFiles;
            // SplitImportFiles may ask the user once whether RDP files are imported or linked. A
            // cancel returns false here.
            var success = SplitImportFiles(paths, out importFiles, out linkFiles, linkRdpFiles);
            if (success == false)
            {
                return false;
            }

            // Import files become full entries; link files become File or VNC entries that refer
            // to the file on disk.
            var experimentalFormat = FromRdpFileConnectionToConnection(importFiles, saveGroup);
            var experimentalFormat2 = FromRdmVncFileConnectionToConnection(linkFiles, saveGroup);

            // Only the RDP builder can return null, when a file fails to parse. The link builder
            // always returns an array.
            if (experimentalFormat == null || experimentalFormat2 == null)
            {
                return false;
            }

            if (experimentalFormat.Length == 0 && experimentalFormat2.Length == 0)
            {
                return false;
            }

            List<Connection> connectionList = new List<Connection>();
            foreach (var info in experimentalFormat)
            {
                // Every entry, imported or linked, is stamped with the current data source ID
                // before it goes to the dialog.
                info.RepositoryID = ConnectionService2.CurrentDataSource.ID.ToString();
                connectionList.Add(info);
            }

            foreach (var info in experimentalFormat2)
            {
                info.RepositoryID = ConnectionService2.CurrentDataSource.ID.ToString();
                connectionList.Add(info);
            }

            Diagnostics2.Dialogs.AddConnections(connectionList.ToArray(), null);

            return true;
        }

        /// <summary>
        /// A file qualifies when FileUtils accepts it and it is not in the serializer's legacy
        /// format.
        /// </summary>
        public static bool IsValidImportFile(string path)
        {
            if (!FileUtils.FileIsValid(path))
                return false;

            if (ObjectSerializer.IsLegacyFormat(path))
                return false;

            return true;
        }

        /// <summary>
        /// Serializes the array and, when the password is not empty, encrypts the text with it.
        /// Guid.Empty as text is the same third argument UnlockEncryptedContent passes to Decrypt,
        /// so the two calls must stay paired.
        /// </summary>
        public static string SerializeConnections(Connection[] connections, SecureString password)
        {
            var content = ObjectSerializer.Serialize(connections);
            if (!StringUtils.IsNullOrEmpty(password))
            {
                // The SecureString is turned back into a plain string because the cipher takes a
                // string key.
                var key = StringUtils.FromSecureString(password);
                return StringCipher.Encrypt(content, key, Guid.Empty.ToString());
            }
            return content;
        }

        /// <summary>
        /// Empty content returns null instead of reaching the deserializer.
        /// </summary>
        public static Connection DeserializeConnection(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            return (Connection)ObjectSerializer.Deserialize(content, typeof(Connection), false, null);
        }

        /// <summary>
        /// Returns an empty array for an empty path, and null with an error message for a missing
        /// or invalid file. Otherwise the text is passed through UnlockEncryptedContent, which may
        /// prompt for the master key, and is then deserialized.
        /// </summary>
        public static Connection[] LoadConnectionsFromFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new Connection[0];
            }
            path = AppDirectories.GetFullPathSafe(path);
            if (!FileUtils.FileIsValid(path))
            {
                string fileNameExt = Path.GetFileName(path);
                Diagnostics2.Dialogs.LogError(string.Format(Messages.TheFileXisEmptyOrInvalid, fileNameExt), false);
                return null;
            }

            return (Connection[])ObjectSerializer.Deserialize(UnlockEncryptedContent(FileUtils.ReadAllText(path)), typeof(Connection[]), false, null);
        }

        /// <summary>
        /// Same as DeserializeConnection but for arrays, with null for empty content.
        /// </summary>
        public static Connection[] DeserializeConnections(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            return (Connection[])ObjectSerializer.Deserialize(content, typeof(Connection[]), false, null);
        }

        /// <summary>
        /// Add-ons that are null or have an empty ID are ignored. Nothing stops the same add-on
        /// being registered twice.
        /// </summary>
        public static void RegisterSessionImportAddOn(ISessionImportAddOn addOn, bool enabled)
        {
            if (addOn == null || addOn.AddOnID == Guid.Empty)
                return;

            MSessionImportList.Add(addOn);
        }

        /// <summary>
        /// Summarizes an import in an information dialog. It shows nothing for a null result or a
        /// zero total. The first line reports the added count with a verb chosen by mode, and any
        /// other mode leaves the verb empty. Skipped, overwritten and ignored counts are appended
        /// through the table template only when they are not zero.
        /// </summary>
        public static void ShowImportResult(ConnectionQueryResult result, ImportMode mode)
        {
            if (result == null)
                return;

            if (result.TotalCount == 0)
                return;

            var message = string.Empty;
            switch (mode)
            {
                case ImportMode.Paste:
                    message = Messages.Pasted;
                    break;
                case ImportMode.Import:
                    message = Messages.Imported;
                    break;
            }

            message = string.Format(Messages.XConnectionsWereY, result.AddCount, message) + Environment.NewLine;

            if (result.SkipCount != 0)
                message = string.Format(StringTable.DecodeString(899624), message, string.Format(Messages.XWereSkipped, result.SkipCount));

            if (result.OverwriteCount != 0)
                message = string.Format(StringTable.DecodeString(899624), message, string.Format(Messages.XWereOverwrites, result.OverwriteCount));

            if (result.IgnoreCount != 0)
                message = string.Format(StringTable.DecodeString(899624), message, string.Format(Messages.XWereIgnored, result.IgnoreCount));

            Diagnostics2.Dialogs.ShowInformation(message);
        }

        /// <summary>
        /// Content that is empty, already serialized XML, or contains the table marker after its
        /// first character is returned unchanged. A marker at index 0 does not count. Otherwise the
        /// user gets up to four master-key prompts. Cancel returns null, each wrong key is logged
        /// and reported, and after the fourth failure the method returns null.
        /// </summary>
        public static string UnlockEncryptedContent(string content)
        {
            if (string.IsNullOrEmpty(content) || ObjectSerializer.IsSerializedXml(content) || content.IndexOf(StringTable.DecodeString(1181), StringComparison.Ordinal) > 0)
                return content;

            for (var attempt = 0; attempt < 4; attempt++)
            {
                try
                {
                    var prompt = Diagnostics2.Dialogs.AskMasterKey();
                    if (prompt.Canceled)
                        return null;

                    return StringCipher.Decrypt(content, prompt.MasterKey, Guid.Empty.ToString());
                }
                catch (Exception ex)
                {
                    Logger.HandleError(ex);
                    Diagnostics2.Dialogs.LogError(Messages.TheEnteredMasterkeyIsInvalid + StringTable.DecodeString(48177) + ex.Message, false);
                }
            }

            return null;
        }

        /// <summary>
        /// A null entry gives null rather than serializer output.
        /// </summary>
        public static string SerializeConnection(Connection connection)
        {
            if (connection == null)
                return null;

            return ObjectSerializer.Serialize(connection);
        }

        /// <summary>
        /// Same null rule as SerializeConnection, for arrays.
        /// </summary>
        public static string SerializeConnectionArray(Connection[] connections)
        {
            if (connections == null)
                return null;

            return ObjectSerializer.Serialize(connections);
        }

        /// <summary>
        /// Builds RDP file text from an entry and an open mode. Many keys are the same table
        /// entries ParseRdpFile looks for, so a file written here can be read back. Some lines
        /// depend on the mode, the global options and the platform.
        /// </summary>
        public static string BuildRdpFileContent(Connection connection, OpenConnectionMode mode)
        {
            StringBuilder result = new StringBuilder();
            // The monitor chosen by DisplayMonitor provides the sizes for maximized,
            // current-screen and full-screen modes.
            var monitor = Diagnostics2.Screens.GetMonitorInfo(connection.DisplayMonitor);

            // Maximized writes its marker and then the working-area size. ParseRdpFile ignores
            // those size lines once it sees the marker. Other non-default sizes write a different
            // line followed by their dimensions, and Default writes no size lines at all.
            if (connection.ScreenSize == ScreenSize.MaximizeWindow)
            {
                result.AppendLine(StringTable.DecodeString(894747));
                result.AppendLine(StringTable.DecodeString(894784) + monitor.WorkingArea.Width);
                result.AppendLine(StringTable.DecodeString(894815) + monitor.WorkingArea.Height);
            }
            else if (connection.ScreenSize != ScreenSize.Default)
            {
                result.AppendLine(StringTable.DecodeString(899649));
                switch (connection.ScreenSize)
                {
                    case ScreenSize.Custom:
                        result.AppendLine(StringTable.DecodeString(894784) + connection.RDP.CustomWidth);
                        result.AppendLine(StringTable.DecodeString(894815) + connection.RDP.CustomHeight);
                        break;
                    case ScreenSize.CurrentScreen:
                        result.AppendLine(StringTable.DecodeString(894784) + monitor.WorkingArea.Width);
                        result.AppendLine(StringTable.DecodeString(894815) + monitor.WorkingArea.Height);
                        break;
                    case ScreenSize.FullScreen:
                        result.AppendLine(StringTable.DecodeString(894784) + monitor.Bounds.Width);
                        result.AppendLine(StringTable.DecodeString(894815) + monitor.Bounds.Height);
                        break;
                    // Fixed named sizes take their dimensions from RdpScreenWidth and
                    // RdpScreenHeight.
                    default:
                        result.AppendLine(StringTable.DecodeString(894784) + connection.RdpScreenWidth);
                        result.AppendLine(StringTable.DecodeString(894815) + connection.RdpScreenHeight);
                        break;
                }
            }

            // The window position line is left out when the global option disables it.
            if (OptionManager.CurrentOption.DisableRDPWinposstr == false)
            {
                result.AppendLine(StringTable.DecodeString(899686) + ClientHelper.GetWindowPosition(connection, mode));
            }

            result.AppendLine(StringTable.DecodeString(899711) + ClientHelper.ScreenColorToBitDepthText(connection.ScreenColor));
            result.AppendLine(StringTable.DecodeString(894877) + PathJoiner.ToFullAddress(connection.Url));
            result.AppendLine(StringTable.DecodeString(899740) + ClientHelper.BoolToText(connection.RDP.Compression));
            result.AppendLine(StringTable.DecodeString(899769) + ClientHelper.KeyboardHookToText(connection.KeyboardHook));
            result.AppendLine(StringTable.DecodeString(899800) + ClientHelper.SoundHookToText(connection.SoundHook));

            // When the keychain check passes, redirection is written as either one all-drives line
            // (no list, or a first item equal to "True") or a joined drive list. If drives are
            // off, the prefix is written with no value. Otherwise a single boolean line is used.
            if (Diagnostics2.Platform.HasSupportedKeychainVersion)
            {
                if (connection.UsesHardDrives)
                {
                    if (ArrayUtils.IsNullOrEmpty(connection.RDP.RedirectedDrives) || (connection.RDP.RedirectedDrives[0] == bool.TrueString))
                    {
                        result.AppendLine(StringTable.DecodeString(894945));
                    }
                    else
                    {
                        result.AppendLine(StringTable.DecodeString(899825) + StringUtils.Concat(connection.RDP.RedirectedDrives, StringTable.DecodeString(9755)));
                    }
                }
                else
                {
                    result.AppendLine(StringTable.DecodeString(899825));
                }
            }
            else
            {
                result.AppendLine(StringTable.DecodeString(899864) + ClientHelper.BoolToText(connection.UsesHardDrives));
            }

            result.AppendLine(StringTable.DecodeString(899899) + ClientHelper.BoolToText(connection.UsesPrinters));
            result.AppendLine(StringTable.DecodeString(899938) + ClientHelper.BoolToText(connection.UsesSerialPorts));

            if (connection.UsesDevices)
            {
                result.AppendLine(StringTable.DecodeString(894986));
            }

            result.AppendLine(StringTable.DecodeString(899977) + ClientHelper.BoolToText(connection.UsesSmartDevices));
            result.AppendLine(StringTable.DecodeString(900020) + ClientHelper.BoolToText(connection.UsesClipboard));
            result.AppendLine(StringTable.DecodeString(900061));
            result.AppendLine(StringTable.DecodeString(900106) + ClientHelper.BoolToText(connection.DisplayConnectionBar));

            // The network connection type line is omitted for None.
            if (connection.RDP.ConnectionType != RDPNetworkConnectionType.None)
            {
                result.AppendLine(StringTable.DecodeString(900153) + ClientHelper.ConvertToInt(connection.RDP.ConnectionType));
            }

            result.AppendLine(StringTable.DecodeString(900190) + ClientHelper.BoolToText(connection.AutoReconnection));
            result.AppendLine(StringTable.DecodeString(900245) + ClientHelper.BoolToText(connection.RDP.NetworkAutoDetect));
            result.AppendLine(StringTable.DecodeString(900286) + ClientHelper.ToAuthentificationLevelText(connection.AuthentificationLevel));

            // The CredSSP line is omitted when the setting is None.
            if (connection.RDP.EnableCredSSPSupport != DefaultBoolean.None)
            {
                result.AppendLine(StringTable.DecodeString(900333) + ClientHelper.DefaultBooleanToText(connection.RDP.EnableCredSSPSupport));
            }

            // Credentials are prompted when the entry asks for it or the mode is AskCredentials,
            // PreLogon or AsUser.
            result.AppendLine(StringTable.DecodeString(900380) + ClientHelper.BoolToText(connection.PromptCredentials ||
                                                                                        mode == OpenConnectionMode.AskCredentials ||
                                                                                        mode == OpenConnectionMode.PreLogon ||
                                                                                        mode == OpenConnectionMode.AsUser));

            // One of two fixed lines is written, depending only on whether CredSSP is explicitly
            // False.
            if (connection.RDP.EnableCredSSPSupport == DefaultBoolean.False)
            {
                result.AppendLine(StringTable.DecodeString(900431));
            }
            else
            {
                result.AppendLine(StringTable.DecodeString(900488));
            }

            // On Unix the cleared RDP user name is written. Elsewhere it is the full user name.
            result.AppendLine(StringTable.DecodeString(895148) + (AppEnvironment.IsUnixPlatform ? PathJoiner.GetClearValue(connection.RDP.UserName) : connection.RDP.UserNameFull));
            result.AppendLine(StringTable.DecodeString(895171) + PathNormalizer.GetClearValue(connection.Domain));

            // RemoteApp lines are written only when RemoteApp is on and a program is set. The
            // upper-cased program without quotes is tested against two suffixes, and the raw
            // program against a prefix. A match writes two program lines, anything else writes
            // one. Otherwise shell and working-directory lines are written.
            if (connection.RDP.RemoteApp && !string.IsNullOrEmpty(connection.RDP.RemoteApplicationProgram))
            {
                result.AppendLine(StringTable.DecodeString(900545));
                var item = StringUtils.NullToEmpty(connection.RDP.RemoteApplicationProgram);
                string item2 = StringUtils.RemoveQuotes(item).ToUpper();

                if (item2.EndsWith(StringTable.DecodeString(900596)) || (item2.EndsWith(StringTable.DecodeString(900605)) || item.StartsWith(StringTable.DecodeString(900614))))
                {
                    result.AppendLine(StringTable.DecodeString(898896) + connection.RDP.RemoteApplicationProgram);
                    result.AppendLine(StringTable.DecodeString(900619) + connection.RDP.RemoteApplicationProgram);
                }
                else
                {
                    result.AppendLine(StringTable.DecodeString(900668) + connection.RDP.RemoteApplicationProgram);
                }
                if (!string.IsNullOrEmpty(connection.RDP.RemoteApplicationCmdLine))
                {
                    result.AppendLine(StringTable.DecodeString(899100) + connection.RDP.RemoteApplicationCmdLine);
                }
                result.AppendLine(StringTable.DecodeString(900727));
                result.AppendLine(StringTable.DecodeString(900786));
                result.AppendLine(StringTable.DecodeString(899000));
            }
            else
            {
                result.AppendLine(StringTable.DecodeString(900845));
                result.AppendLine(StringTable.DecodeString(900896) + connection.AlternateShell);
                result.AppendLine(StringTable.DecodeString(899000) + connection.ShellWorkingDirectory);
            }

            result.AppendLine(StringTable.DecodeString(900933) + ClientHelper.BoolToText(connection.DisableCursorSetting));

            // Console is on for a console entry or the Console and PreLogon modes, but Tools and
            // AsUser force it off. For example, a console entry opened AsUser writes false. The
            // value is written under two keys.
            bool value = connection.Console || mode == OpenConnectionMode.Console || mode == OpenConnectionMode.PreLogon;
            if (mode == OpenConnectionMode.Tools || mode == OpenConnectionMode.AsUser)
                value = false;

            result.AppendLine(StringTable.DecodeString(900984) + ClientHelper.BoolToText(value));
            result.AppendLine(StringTable.DecodeString(901027) + ClientHelper.BoolToText(value));
            result.AppendLine(StringTable.DecodeString(901078) + ClientHelper.BoolToText(connection.DisableWallpaper));
            result.AppendLine(StringTable.DecodeString(901119) + ClientHelper.BoolToText(connection.DisableFullWindowDrag));
            result.AppendLine(StringTable.DecodeString(901174) + ClientHelper.BoolToText(connection.DesktopComposition));
            result.AppendLine(StringTable.DecodeString(901231) + ClientHelper.BoolToText(connection.FontSmoothing));
            result.AppendLine(StringTable.DecodeString(901278) + ClientHelper.BoolToText(connection.DisableMenuAnims));
            result.AppendLine(StringTable.DecodeString(901321) + ClientHelper.BoolToText(connection.DisableThemes));
            result.AppendLine(StringTable.DecodeString(901356) + ClientHelper.BoolToText(!connection.DisableBitmapCache));
            result.AppendLine(StringTable.DecodeString(901411) + ClientHelper.BoolToText(connection.RDP.BarPinned));

            // The numeric credentials source is written, and the access token line is added only
            // when that number is 5.
            var gatewayCredentialsSource = ClientHelper.ConvertToInt(connection.RDP.GatewayCredentialsSource);
            result.AppendLine(StringTable.DecodeString(901438) + gatewayCredentialsSource);
            if (gatewayCredentialsSource == 5)
            {
                result.AppendLine(StringTable.DecodeString(897719) + connection.RDP.GatewayAccessToken);
            }
            result.AppendLine(StringTable.DecodeString(897762) + connection.RDP.GatewayHostname);
            result.AppendLine(StringTable.DecodeString(901493) + ClientHelper.ConvertToInt(connection.RDP.GatewayProfileUsageMethod));
            result.AppendLine(StringTable.DecodeString(901550) + ClientHelper.ConvertToInt(connection.RDP.GatewayUsageMethod));
            result.AppendLine(StringTable.DecodeString(901593) + ClientHelper.BoolToText(connection.RDP.PromptCredentialOnce));

            // Smart sizing is on for SmartSizing or full screen. UseConnectionSettings follows the
            // global option, and any other mode writes false.
            bool value2;
            if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartSizing || connection.ScreenSize == ScreenSize.FullScreen)
                value2 = true;
            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.UseConnectionSettings)
                value2 = OptionManager.CurrentOption.RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing;
            else
                value2 = false;

            result.AppendLine(StringTable.DecodeString(901640) + ClientHelper.BoolToText(value2));
            result.AppendLine(StringTable.DecodeString(901671) + ClientHelper.BoolToText(connection.RDP.MultiMonitors));
            result.AppendLine(StringTable.DecodeString(901702) + ClientHelper.ConvertToInt(connection.RDP.VideoPlaybackMode));
            result.AppendLine(StringTable.DecodeString(901743) + ClientHelper.BoolToText(connection.RDP.AudioCaptureRedirectionMode));
            result.AppendLine(StringTable.DecodeString(901782) + ClientHelper.BoolToText(connection.RDP.RedirectDirectX));

            // These optional lines are written only when set. The redirection server name line
            // appears only when it is true.
            if (!string.IsNullOrEmpty(connection.RDP.AlternateFullAddress))
            {
                result.AppendLine(StringTable.DecodeString(899328) + connection.RDP.AlternateFullAddress);
            }

            if (connection.RDP.UseRedirectionServerName)
            {
                result.AppendLine(StringTable.DecodeString(899424) + ClientHelper.BoolToText(connection.RDP.UseRedirectionServerName));
            }

            if (!string.IsNullOrEmpty(connection.RDP.WorkspaceId))
            {
                result.AppendLine(StringTable.DecodeString(899272) + connection.RDP.WorkspaceId);
            }

            result.AppendLine(StringTable.DecodeString(899540) + ClientHelper.BoolToText(connection.RDP.BandWidthAutoDetect));

            // The Azure role line takes precedence: load-balance info is written only when no role
            // name is set.
            if (!string.IsNullOrEmpty(connection.RDP.AzureRoleName))
            {
                result.AppendLine(string.Format(StringTable.DecodeString(901819), connection.RDP.AzureRoleName, connection.RDP.AzureInstanceID));
            }
            else
            {
                if (!string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
                {
                    result.AppendLine(StringTable.DecodeString(899204) + connection.RDP.LoadBalanceInfo);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Appends clones of the credential entries referenced by five credential IDs, and of the
        /// VPN session, to the list. It iterates a snapshot, so entries added during the loop are
        /// not scanned themselves, except that the VPN session's own credential is pulled in.
        /// keepStorageInfo affects only the VPN clone; the credential clones added by the helper
        /// are left as cloned.
        /// </summary>
        internal static void ExportConnectionUsers(List<Connection> value, bool keepStorageInfo = true)
        {
            if (value == null)
                return;

            foreach (var connection in value.ToArray())
            {
                ExportConnectionUsers(connection.CredentialConnectionID, value);
                ExportConnectionUsers(connection.RDP.GatewayCredentialConnectionID, value);
                ExportConnectionUsers(connection.DataEntry.CredentialConnectionID, value);
                ExportConnectionUsers(connection.Tools.CredentialConnectionID, value);
                ExportConnectionUsers(connection.RunAsConnection.CredentialConnectionID, value);

                var vpnExistingSessionGuidString = connection.VPN.ExistingSessionID;

                // Entries without an existing VPN session ID stop here, after their credential
                // references have been handled.
                if (string.IsNullOrEmpty(vpnExistingSessionGuidString))
                    continue;

                var existingSession = ConnectionService2.FindConnection(vpnExistingSessionGuidString);

                if (existingSession == null)
                    continue;

                // The VPN session is cloned only when its ID is not already in the list, which
                // keeps repeated references from adding copies.
                if (!value.Exists(x => x.ID == existingSession.ID))
                {
                    var clone = existingSession.GeneralCloneConnection(true, true);
                    value.Add(clone);
                    if (!keepStorageInfo)
                        UpdateConnectionDefaultValues(clone);
                    ExportConnectionUsers(existingSession.CredentialConnectionID, value);
                }
            }
        }

        /// <summary>
        /// Appends keys not already present, keeping first-seen order; a null list is ignored. For
        /// example, [A, B] plus keys [B, C] gives [A, B, C].
        /// </summary>
        private static void RegisterConnectionNode(IEnumerable<string> protocolKeys, List<string> connectionNodes)
        {
            if (protocolKeys != null)
            {
                foreach (var key in protocolKeys)
                {
                    if (!connectionNodes.Contains(key))
                        connectionNodes.Add(key);
                }
            }
        }

        /// <summary>
        /// Skips an empty ID, an ID with no loaded entry, and an entry already in the list.
        /// Otherwise it appends a clone.
        /// </summary>
        private static void ExportConnectionUsers(string connectionId, List<Connection> value)
        {
            if (string.IsNullOrEmpty(connectionId))
                return;

            var connection = ConnectionService2.FindConnection(connectionId);

            if (connection == null)
                return;

            if (!value.Exists(x => x.ID == connection.ID))
                value.Add(connection.GeneralCloneConnection(true, true));
        }

        /// <summary>
        /// Places values by column name. For each column, its header index is looked up and the
        /// value at the same position is written. Columns missing from the header, or beyond the
        /// end of values, are skipped. For example, columns [Host, Port, User] with values [h, 22]
        /// fill Host and Port and leave User unset.
        /// </summary>
        private static void FillCsvRow(string[] columns, List<string> connectionNodes, string[] values, CsvRow row)
        {
            if (columns == null)
                return;

            for (int i = 0; i < columns.Length; i++)
            {
                int index = connectionNodes.IndexOf(columns[i]);
                if (index != -1 && values.Length > i)
                    row.SetValue(index, values[i]);
            }
        }

        /// <summary>
        /// Clears storage data and re-checks protocol defaults on the entry and its direct
        /// children.
        /// </summary>
        private static void UpdateConnectionDefaultValues(Connection connection)
        {
            ((BaseConnection)connection).UnSetStorage();
            connection.CheckDefaultValuesMatchProtocol();

            foreach (var c in connection.Children)
            {
                ((BaseConnection)c).UnSetStorage();
                c.CheckDefaultValuesMatchProtocol();
            }
        }

        /// <summary>
        /// Turns import paths into entries. Empty and nonexistent paths are skipped. RDP data files
        /// are parsed into new entries, and one parse failure makes the whole call return null.
        /// Serialized connection files are loaded and given the target group and import source. Any
        /// other file shows an error and the loop continues.
        /// </summary>
        private static Connection[] FromRdpFileConnectionToConnection(string[] connections, string group)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new Connection[0];

            List<Connection> result = new List<Connection>();
            foreach (var text in connections)
            {
                if (string.IsNullOrEmpty(text))
                    continue;

                if (!File.Exists(text))
                    continue;

                if (AppDirectories.IsDataFileExtension(text))
                {
                    string fileName = AppDirectories.GetFullPathSafe(text);
                    Connection connection = new Connection
                    {
                        Group = @group,
                        Name = Path.GetFileNameWithoutExtension(fileName)
                    };
                    // The name is already set without an extension, so ParseRdpFile's own name
                    // fallback does not apply.
                    if (ParseRdpFile(connection, fileName) == false)
                        return null;

                    connection.ImportSource = Path.GetFileName(fileName);
                    result.Add(connection);
                    continue;
                }

                if (AppDirectories.IsDocumentFile(text) || AppDirectories.IsFirstFileKind(text))
                {
                    var connectionFile = LoadConnectionsFromFile(text);
                    if (!ArrayUtils.IsNullOrEmpty(connectionFile))
                    {
                        foreach (var info in connectionFile)
                        {
                            if (string.IsNullOrEmpty(info.Name) && !string.IsNullOrEmpty(info.TemplateName))
                                info.Name = info.TemplateName;

                            // Here the target group is joined with the entry's Group, whereas
                            // PrepareConnectionsForImport joins it with GroupMain.
                            if (!string.IsNullOrEmpty(group))
                                info.Group = FileUtils.Combine(group, info.Group, StringTable.DecodeString(13455));

                            info.ImportSource = Path.GetFileName(text);
                        }

                        result.AddRange(connectionFile);
                    }

                    continue;
                }

                Diagnostics2.Dialogs.ShowError(Messages.OnlyRDPAndRDMFileSupported);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Gives the number of CSV rows for an entry: 1 for non-credentials, the descriptor's
        /// factor count for credentials, and 0 when the credential has no descriptor.
        /// </summary>
        private static int TryGetNumberOfFactor(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                var factorOverride = CredentialHelper.FindDescriptor(connection);
                if (factorOverride == null)
                    return 0;

                int count = factorOverride.GetMaxNumberOfFactor(connection);
                return count;
            }
            return 1;
        }

        /// <summary>
        /// Turns link paths into entries that refer to files on disk. RDP data files become File
        /// entries with RDPFileName set, and template-extension files become VNC entries with
        /// ConfigFileName set. Other existing files show an error and are skipped, and nonexistent
        /// paths are skipped silently.
        /// </summary>
        private static Connection[] FromRdmVncFileConnectionToConnection(string[] connections, string group)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return new Connection[0];

            List<Connection> result = new List<Connection>();
            foreach (var text in connections)
            {
                if (string.IsNullOrEmpty(text))
                    continue;

                if (File.Exists(text))
                {
                    string fileName = AppDirectories.GetFullPathSafe(text);
                    Connection connection = new Connection
                    {
                        Group = @group,
                        Name = Path.GetFileNameWithoutExtension(fileName)
                    };
                    if (AppDirectories.IsDataFileExtension(fileName))
                    {
                        connection.RDPFileName = fileName;
                        connection.ConnectionType = ConnectionType.File;
                    }
                    else if (AppDirectories.IsTemplateFileExtension(fileName))
                    {
                        connection.VNC.ConfigFileName = fileName;
                        connection.ConnectionType = ConnectionType.VNC;
                    }
                    else
                    {
                        Diagnostics2.Dialogs.ShowError(Messages.OnlyRDPAndVNCFileSupported);
                        continue;
                    }

                    connection.ImportSource = Path.GetFileName(fileName);
                    result.Add(connection);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Skips past the key and the table separator and compares the trimmed remainder with the
        /// table value. A line with nothing after the separator gives false.
        /// </summary>
        private static bool GetRdpBooleanValue(string line, string key)
        {
            int length = (key + StringTable.DecodeString(901918)).Length;
            if (line.Length <= length)
                return false;

            return line.Substring(length).Trim() == StringTable.DecodeString(23802);
        }

        /// <summary>
        /// Returns the untrimmed text after the key and separator. For example, if key plus
        /// separator is 10 characters long, a line of exactly 10 characters gives an empty string.
        /// </summary>
        private static string GetRdpStringValue(string line, string key)
        {
            int length = (key + StringTable.DecodeString(901925)).Length;
            if (line.Length <= length)
                return string.Empty;

            return line.Substring(length);
        }

        /// <summary>
        /// Same as GetRdpStringValue, but leading '|' characters are stripped from the result.
        /// </summary>
        private static string GetRdpProgramValue(string line, string key)
        {
            int length = (key + StringTable.DecodeString(901925)).Length;
            if (line.Length <= length)
                return string.Empty;

            return line.Substring(length).TrimStart('|');
        }

        /// <summary>
        /// Sorts paths into import and link lists. The first RDP data file triggers a single dialog
        /// unless linkRdpFiles is given, and the answer applies to every later RDP file. Cancel
        /// nulls both outputs and returns false. No means link, and any other answer keeps
        /// importing. Template files always go to the link list and document files to the import
        /// list. Any other path is left out of both lists without a message.
        /// </summary>
        private static bool SplitImportFiles(IEnumerable<string> paths, out string[] importFiles, out string[] linkFiles, bool? linkRdpFiles = null)
        {
            List<string> importList = new List<string>();
            List<string> linkList = new List<string>();

            foreach (var file in paths)
            {
                if (AppDirectories.IsDataFileExtension(file))
                {
                    if (!linkRdpFiles.HasValue)
                    {
                        linkRdpFiles = false;
                        var dialogResult = Diagnostics2.Dialogs.ShowCustomDialog(ImageLoader.LoadImage(ImageKey.RibbonImportLarge), Messages.LinkRDPOrImportContent, Messages.ImportRDPcontent, Messages.LinkToRDPfile, LabelSource.butCancel, string.Empty);
                        switch (dialogResult)
                        {
                            case DialogResult.Cancel:
                                importFiles = null;
                                linkFiles = null;
                                return false;
                            case DialogResult.No:
                                linkRdpFiles = true;
                                break;
                        }
                    }

                    if (linkRdpFiles.Value)
                        linkList.Add(file);
                    else
                        importList.Add(file);
                }
                else if (AppDirectories.IsTemplateFileExtension(file))
                {
                    linkList.Add(file);
                }
                else if (AppDirectories.IsDocumentFile(file) || AppDirectories.IsFirstFileKind(file))
                {
                    importList.Add(file);
                }
            }

            importFiles = importList.ToArray();
            linkFiles = linkList.ToArray();
            return true;
        }
    }
}
