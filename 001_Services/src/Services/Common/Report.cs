/*
 * Builds one HTML document from a list of connections. BuildHtmlDocument renders the body first
 * through ExportAllConnections, which sends each root to a per-type exporter and records each
 * connection handler and data-entry descriptor it used. Those two lists then feed
 * ExportHtmlDescriptorStyleRaw, so the body must be built before the style block. Connection
 * images are added to the style block without repeats, under keys from GetImageKey, which is the
 * same function the body headers use to reference them. The head, an optional password-prompt
 * script, the style block and the body are then joined in that order. The public Format and Append
 * helpers build field, row and section fragments from fixed templates, and EncryptHtml can wrap a
 * finished page in an encrypted envelope.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App
{
    /// <summary>
    /// Provide methods to export HTML view of datasource connections
    /// </summary>
    public static class HtmlExporter
    {
        /// <summary>
        /// Render html for connections
        /// </summary>
        /// <param name="connections">Required. Connections to render</param>
        /// <param name="title">Title</param>
        /// <param name="options">Html export options</param>
        /// <returns></returns>
        public static string BuildHtmlDocument(List<Connection> connections, string title, HtmlExportOptions options)
        {
            // Null options fall back to defaults, so every later read of Mode, Appearance,
            // Password and ShowState needs no null check.
            options = options ?? new HtmlExportOptions();

            // The final page is assembled here only at the end. Body and style go into separate
            // buffers because the style block appears before the body in the output but can only
            // be computed after the body.
            var htmlSb = new StringBuilder();
            var htmlBodySb = new StringBuilder();
            var htmlStyleSb = new StringBuilder();
            // These two lists start empty and are filled as a side effect of ExportAllConnections.
            // ExportHtmlDescriptorStyleRaw then reads them, so the call order of the next two
            // lines must not be swapped.
            var exportedConnectionHandlers = new List<ConnectionHandler>();
            var exportedDataEntryConnectionTypeDescriptors = new List<DataEntryConnectionTypeDescriptor>();

            ExportAllConnections(connections, exportedConnectionHandlers, exportedDataEntryConnectionTypeDescriptors, htmlBodySb, options);
            ExportHtmlDescriptorStyleRaw(exportedDataEntryConnectionTypeDescriptors, htmlStyleSb, exportedConnectionHandlers, options);

            // Used as a set: only the keys matter and every value is null. One table holds image
            // names, MD5 values, master subtypes and browser applications together, so each
            // image-bearing property is written at most once per distinct value.
            var alreadyExportedImage = new Hashtable();
            // connections is iterated directly here, so a null list throws. Each root writes at
            // most one image rule in this chain.
            foreach (var connection in connections)
            {
                // The first test whose key is not yet in the table wins. If the image name was
                // already written, the && makes this test false and control moves on to the MD5
                // test. Example: two roots both named "A" — the first writes "A"; the second falls
                // through to HasImage.
                if (!string.IsNullOrEmpty(connection.ImageName) && !alreadyExportedImage.ContainsKey(connection.ImageName))
                {
                    htmlStyleSb.AppendLine(GetImageHtml(GetImage(connection), GetImageKey(connection), options.Mode, options.Appearance));
                    alreadyExportedImage.Add(connection.ImageName, null);
                }
                else if (connection.HasImage && !alreadyExportedImage.ContainsKey(connection.ImageMD5))
                {
                    htmlStyleSb.AppendLine(GetImageHtml(GetImage(connection), GetImageKey(connection), options.Mode, options.Appearance));
                    alreadyExportedImage.Add(connection.ImageMD5, null);
                }
                else if ((AuditConstants.IsMasterDirectory(connection, true)
                          || AuditConstants.IsMasterTerminal(connection, true)
                          || AuditConstants.IsMasterWeb(connection, true)
                          || AuditConstants.IsMasterApplication(connection, true)
                          || AuditConstants.IsMasterMetaConnection(connection, true)
                          || AuditConstants.IsMasterCustom(connection, true))
                         && !alreadyExportedImage.ContainsKey(connection.ConnectionMasterSubType))
                {
                    htmlStyleSb.AppendLine(GetImageHtml(GetImage(connection), GetImageKey(connection), options.Mode, options.Appearance));
                    alreadyExportedImage.Add(connection.ConnectionMasterSubType, null);
                }
                else if (connection.ConnectionType == ConnectionType.WebBrowser && !alreadyExportedImage.ContainsKey(connection.WebBrowserApplication))
                {
                    htmlStyleSb.AppendLine(GetImageHtml(GetImage(connection), GetImageKey(connection), options.Mode, options.Appearance));
                    alreadyExportedImage.Add(connection.WebBrowserApplication, null);
                }

                // Only direct children are scanned here. Grandchildren contribute no image rules
                // in this loop, and children have no master-type test.
                foreach (var child in connection.Children)
                {
                    if (!string.IsNullOrEmpty(child.ImageName))
                    {
                        if (!alreadyExportedImage.ContainsKey(child.ImageName))
                        {
                            htmlStyleSb.AppendLine(GetImageHtml(GetImage(child), GetImageKey(child), options.Mode, options.Appearance));
                            alreadyExportedImage.Add(child.ImageName, null);

                            // Once an image rule has been written for this child, continue skips
                            // its remaining tests. A name that was already written falls through
                            // to the MD5 test below.
                            continue;
                        }
                    }

                    // Reached when the child has no image name or its name was already written.
                    if (child.HasImage)
                    {
                        if (!alreadyExportedImage.ContainsKey(child.ImageMD5))
                        {
                            htmlStyleSb.AppendLine(GetImageHtml(GetImage(child), GetImageKey(child), options.Mode, options.Appearance));
                            alreadyExportedImage.Add(child.ImageMD5, null);

                            continue;
                        }
                    }

                    if (child.ConnectionType == ConnectionType.WebBrowser)
                    {
                        if (!alreadyExportedImage.ContainsKey(child.WebBrowserApplication))
                        {
                            htmlStyleSb.AppendLine(GetImageHtml(GetImage(child), GetImageKey(child), options.Mode, options.Appearance));
                            alreadyExportedImage.Add(child.WebBrowserApplication, null);
                        }
                    }
                }
            }

            // The title is HTML-encoded before being placed into the format slot, so markup
            // characters in it appear as text.
            htmlSb.AppendLine(StringTable.DecodeString(919653));
            htmlSb.AppendLine(StringTable.DecodeString(919873));
            htmlSb.AppendLine(StringTable.DecodeString(919960));
            htmlSb.AppendFormat(StringTable.DecodeString(919973), HtmlUtils.HtmlEncode(title));
            htmlSb.AppendLine();
            htmlSb.AppendLine(StringTable.DecodeString(920018));
            htmlSb.AppendLine();

            string headTemplate;

            // Light mode takes precedence over appearance. For example, LightExportNoPassword with
            // JPegImage appearance still gets the first template.
            if (options.Mode == HtmlExportMode.LightExportNoPassword)
            {
                headTemplate = StringTable.DecodeString(920071);
            }
            else if (options.Appearance == HtmlExportAppearance.JPegImage)
            {
                headTemplate = StringTable.DecodeString(920211);
            }
            else
            {
                headTemplate = StringTable.DecodeString(920345);
            }

            // The Guid constructor throws FormatException if the decoded text is not a valid Guid.
            var head = IdentityInfo.FormatWithId(headTemplate, new Guid(StringTable.DecodeString(920470)));

            htmlSb.Append(head);
            htmlSb.AppendLine();

            var decryptionSb = new StringBuilder();

            // The prompt script is embedded only when the SecureString password converts to a
            // non-empty string. StringBuilder.Replace swaps every occurrence of each placeholder
            // for its localized label.
            if (!string.IsNullOrEmpty(StringUtils.FromSecureString(options.Password)))
            {
                decryptionSb.Append(ResourceHelper.ReadResourceText(StringTable.DecodeString(920547)));
                decryptionSb.Replace(StringTable.DecodeString(920664), LabelSource.lblPleaseEnterThePassword);
                decryptionSb.Replace(StringTable.DecodeString(920713), LabelSource.lblInvalidPassword);
                decryptionSb.Replace(StringTable.DecodeString(920758), LabelSource.lblEnterPassword);
                decryptionSb.Replace(StringTable.DecodeString(920789), LabelSource.butCancel);
                decryptionSb.Replace(StringTable.DecodeString(920806), LabelSource.butOk);
                decryptionSb.Replace(StringTable.DecodeString(920815), LabelSource.lblBadKey);
                decryptionSb.Replace(StringTable.DecodeString(920832), LabelSource.lblDecryptionErrorMaybeBadCipher);
                decryptionSb.Replace(StringTable.DecodeString(920895), LabelSource.lblDecryptionErrorMaybeBadKey);
                decryptionSb.Replace(StringTable.DecodeString(920952), LabelSource.lblInvalidKeySizeSpecified);

                htmlSb.Append(decryptionSb);
            }

            htmlSb.AppendLine();

            // The style wrapper is written only when there is style text.
            if (htmlStyleSb.Length > 0)
            {
                htmlSb.AppendLine(StringTable.DecodeString(921003));
                htmlSb.Append(htmlStyleSb);
                htmlSb.AppendLine();
                htmlSb.AppendLine(StringTable.DecodeString(921050));
            }

            // The body buffer from ExportAllConnections is written between the fixed body
            // fragments.
            htmlSb.AppendLine(StringTable.DecodeString(921067));
            htmlSb.Append(htmlBodySb);
            htmlSb.AppendLine(StringTable.DecodeString(921082));

            return htmlSb.ToString();
        }

        /// <summary>
        /// Picks the CSS key for a connection's image. A custom image is keyed by a prefix plus its
        /// MD5, so equal images share one rule. Groups use the type name. Everything else takes the
        /// first non-empty value among the image name, the master subtype, the type concatenated
        /// with the subtype, and a fixed default.
        /// </summary>
        public static string GetImageKey(Connection connection)
        {
            if (connection.HasImage)
                return StringTable.DecodeString(921097) + connection.ImageMD5;

            if (connection.ConnectionType == ConnectionType.Group)
                return connection.ConnectionType.ToString();

            // string.Concat(object, object) joins the enum name with the subtype's string form.
            // For example, Terminal with an empty subtype gives "Terminal". The enum name is never
            // empty, so this candidate is reached whenever image name and master subtype are both
            // empty.
            return new[] { connection.ImageName, connection.ConnectionMasterSubType, string.Concat(connection.ConnectionType, connection.ConnectionSubType), StringTable.DecodeString(921114) }.FirstOrDefault(s => !string.IsNullOrEmpty(s));
        }

        /// <summary>
        /// Returns one style fragment embedding the image as base64 under imageNameOrID. The result
        /// is an empty string when no image can be produced, and callers still AppendLine it.
        /// </summary>
        public static string GetImageHtml(ImageResource image, string imageNameOrID, HtmlExportMode mode, HtmlExportAppearance appearance)
        {
            if (mode == HtmlExportMode.LightExportNoPassword)
            {
                // Light mode shrinks every image to 24 by 24 before encoding. If the resize
                // returns null, control drops to the empty-string return.
                var smallImage = Diagnostics2.ImageResizer.ResizeImage(image, 24, 24);

                if (smallImage != null)
                {
                    return string.Format(StringTable.DecodeString(921125), imageNameOrID, ImageToBase64(smallImage));
                }
            }
            else if (image != null)
            {
                // The appearance selects the format text and the CSS class together. JPegImage
                // gets one pair and every other appearance gets the other.
                var imageFormat = appearance == HtmlExportAppearance.JPegImage ? StringTable.DecodeString(922074) : StringTable.DecodeString(922065);
                var imageClass = appearance == HtmlExportAppearance.JPegImage ? StringTable.DecodeString(922098) : StringTable.DecodeString(922083);

                return string.Format(StringTable.DecodeString(922107), imageNameOrID, imageFormat, imageClass, ImageToBase64(image));
            }

            // Reached for a null image outside light mode, or for a failed resize in light mode.
            return string.Empty;
        }

        /// <summary>
        /// Id, label and value are inserted as given, with no encoding, so callers must pass
        /// markup-ready text.
        /// </summary>
        public static string FormatCell(string id, string label, string value)
        {
            return string.Format(StringTable.DecodeString(923341), id, label, value);
        }

        /// <summary>
        /// Returns defaultName for a null connection or an empty image name; otherwise returns the
        /// connection's image name.
        /// </summary>
        public static string GetImageNameOrDefault(Connection connection, string defaultName)
        {
            if (connection == null || string.IsNullOrEmpty(connection.ImageName))
                return defaultName;

            return connection.ImageName;
        }

        /// <summary>
        /// Formats a labelled field. When encode is true the value is trimmed of illegal path
        /// characters and then HTML-encoded. When it is false the value is inserted raw, which
        /// WriteTags relies on to pass pre-built markup.
        /// </summary>
        public static string FormatLinkHtml(string id, string label, string value, bool encode = true)
        {
            try
            {
                var template = StringTable.DecodeString(923515);
                var displayValue = encode
                    ? HtmlUtils.HtmlEncode(FileUtils.TrimIllegalPathChars(value))
                    : value;

                return string.Format(template, id, label, displayValue);
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Fills a seven-slot template. The value is HTML-encoded for display. When isLink is true,
        /// an extra fragment carrying the encoded value and id plus a fixed fragment are added.
        /// When isMultiline is true, two fixed fragments are added. Unused slots get empty strings.
        /// </summary>
        public static string FormatFieldHtml(string id, string label, string value, bool isLink = false, bool isMultiline = false)
        {
            return string.Format(
                StringTable.DecodeString(923655),
                id,
                label,
                HtmlUtils.HtmlEncode(value),
                isLink ? string.Format(StringTable.DecodeString(923819), HtmlUtils.HtmlEncode(value), id) : string.Empty,
                isLink ? StringTable.DecodeString(923886) : string.Empty,
                isMultiline ? StringTable.DecodeString(923895) : string.Empty,
                isMultiline ? StringTable.DecodeString(923906) : string.Empty);
        }

        /// <summary>
        /// The value is inserted raw; AppendTextRow encodes it before calling.
        /// </summary>
        public static string FormatFieldRow(string id, string label, string value)
        {
            return string.Format(StringTable.DecodeString(923919), id, label, value);
        }

        /// <summary>
        /// Returns an empty string for empty html or null options, whatever the password setting.
        /// </summary>
        public static string EncryptHtml(string html, HtmlExportOptions options)
        {
            if (string.IsNullOrEmpty(html) || options == null)
                return string.Empty;

            // The page is returned unencrypted only when the password is empty and
            // AllowUnencryptedPassword is set. An empty password with the flag off still goes to
            // the encryption path.
            if (StringUtils.IsNullOrEmpty(options.Password))
            {
                if (options.AllowUnencryptedPassword)
                {
                    return html;
                }
            }

            // The page is HTML-encoded and then encrypted with the plain-text password. A fresh
            // Guid goes into the envelope on each call, so two calls on the same input give
            // different output.
            return string.Format(StringTable.DecodeString(924081),
                Guid.NewGuid().ToString(),
                EncryptionUtils.GibberishAesEncrypt(HtmlUtils.HtmlEncode(html), StringUtils.FromSecureString(options.Password)));
        }

        /// <summary>
        /// Both values are inserted raw.
        /// </summary>
        public static string FormatLabelValue(string id, string value)
        {
            return string.Format(StringTable.DecodeString(924375), id, value);
        }

        /// <summary>
        /// The value fills one slot directly and is also wrapped by a second template for another
        /// slot. The last slot reuses the same fixed fragment that FormatFieldHtml adds for links.
        /// </summary>
        public static string FormatScriptItem(string id, string value)
        {
            return string.Format(
                StringTable.DecodeString(924492),
                id,
                value,
                string.Format(StringTable.DecodeString(924607), value),
                StringTable.DecodeString(923886));
        }

        /// <summary>
        /// Id and value are inserted raw.
        /// </summary>
        public static string FormatTextRow(string id, string value)
        {
            return string.Format(StringTable.DecodeString(924640), id, value);
        }

        /// <summary>
        /// A missing date gives an empty string, so AppendFieldIfNotEmpty leaves the expiration
        /// field out entirely.
        /// </summary>
        public static string FormatExpiration(DateTime? expiration)
        {
            if (!expiration.HasValue)
                return string.Empty;

            return expiration.Value.ToString(DateFormats.GetDateFormat(false));
        }

        /// <summary>
        /// Wraps non-empty content in a section. A null or empty builder writes nothing.
        /// </summary>
        public static void AppendLinkIfNotEmpty(StringBuilder content, string id, string title, StringBuilder connectionsSb)
        {
            if (content == null || string.IsNullOrEmpty(content.ToString()))
                return;

            AppendSectionStart(id, title, true, connectionsSb);
            connectionsSb.Append(content);
            AppendSectionEnd(true, connectionsSb);
        }

        /// <summary>
        /// Writes the optional content fragment and then the same closing fragment twice. Callers
        /// in this class pass the same withContent value here as to AppendSectionStart. A null
        /// builder writes nothing.
        /// </summary>
        public static void AppendSectionEnd(bool withContent, StringBuilder connectionsSb)
        {
            if (connectionsSb == null)
                return;

            if (withContent)
                connectionsSb.Append(StringTable.DecodeString(924701));

            connectionsSb.Append(StringTable.DecodeString(924718));
            connectionsSb.Append(StringTable.DecodeString(924718));
        }

        /// <summary>
        /// Writes the opening fragment carrying id, a fixed second fragment, and the content
        /// fragment when withContent is true. A null builder writes nothing.
        /// </summary>
        public static void AppendSectionStart(string id, string title, bool withContent, StringBuilder connectionsSb)
        {
            if (connectionsSb == null)
                return;

            connectionsSb.AppendFormat(StringTable.DecodeString(924731), id);
            connectionsSb.AppendFormat(StringTable.DecodeString(924794));

            if (withContent)
                connectionsSb.AppendFormat(StringTable.DecodeString(924841));
        }

        /// <summary>
        /// Null or empty values are skipped, so absent data leaves no empty row. Non-empty values
        /// go through FormatLinkHtml with the given encode flag.
        /// </summary>
        public static void AppendFieldIfNotEmpty(string id, string label, string value, StringBuilder connectionsSb, bool encode = true)
        {
            if (!string.IsNullOrEmpty(value))
                connectionsSb.Append(FormatLinkHtml(id, label, value, encode));
        }

        /// <summary>
        /// Empty values are skipped. Others are HTML-encoded here, because FormatFieldRow inserts
        /// them raw.
        /// </summary>
        public static void AppendTextRow(string id, string label, string value, StringBuilder connectionsSb)
        {
            if (string.IsNullOrEmpty(value))
                return;

            connectionsSb.Append(FormatFieldRow(id, label, HtmlUtils.HtmlEncode(value)));
        }

        #region Private Methods

        #region Html Connections Accumulation

        /// <summary>
        /// Wraps all roots between fixed opening and closing fragments. Each root is routed by its
        /// own type. The handler and descriptor lists passed in are filled along the way for the
        /// later style pass.
        /// </summary>
        private static void ExportAllConnections(IEnumerable<Connection> connections,
            List<ConnectionHandler> exportedConnectionHandlers,
            List<DataEntryConnectionTypeDescriptor> exportedDataEntryConnectionTypeDescriptors,
            StringBuilder bodySb,
            HtmlExportOptions options)
        {
            bodySb.AppendLine(StringTable.DecodeString(925023));

            // Terminal and any unlisted type share ExportEntryRoot; data entries and credentials
            // have their own exporters.
            connections.ForEach(c => //loop each root connection
            {
                switch (c.ConnectionType)
                {
                    case ConnectionType.Terminal:

                        ExportEntryRoot(
                            c,
                            bodySb,
                            exportedConnectionHandlers,
                            exportedDataEntryConnectionTypeDescriptors,
                            options);

                        break;

                    case ConnectionType.DataEntry:

                        ExportDataEntryRoot(
                            c,
                            bodySb,
                            exportedConnectionHandlers,
                            exportedDataEntryConnectionTypeDescriptors,
                            options);

                        break;

                    case ConnectionType.Credential:

                        ExportCredentialRoot(
                            c,
                            bodySb,
                            exportedConnectionHandlers,
                            exportedDataEntryConnectionTypeDescriptors,
                            options);

                        break;
                    default:

                        ExportEntryRoot(
                            c,
                            bodySb,
                            exportedConnectionHandlers,
                            exportedDataEntryConnectionTypeDescriptors,
                            options);

                        break;
                }
            });

            bodySb.AppendLine(StringTable.DecodeString(925036));
        }

        #endregion

        #region Per Type Html Exporter

        /// <summary>
        /// Renders one root and its direct children. The root is replaced by an export adapter at
        /// depth 0, and each child by an adapter at depth 1. Each child is closed as its own
        /// branch, and the root is closed last.
        /// </summary>
        private static void ExportEntryRoot(
            Connection connection,
            StringBuilder connectionsSb,
            List<ConnectionHandler> exportedConnectionHandlers,
            List<DataEntryConnectionTypeDescriptor> dataEntryExportedConnectionTypeDescriptor,
            HtmlExportOptions options)
        {
            // Passwords are exposed in the adapters only in FullExportPassword mode.
            var showPassword = options.Mode == HtmlExportMode.FullExportPassword;

            // Reassigning connection means the children walked below are those of the adapter
            // returned here.
            connection = PathNormalizer.GetExportRawDataEntryAdapter(false, showPassword, connection, 0);

            ExportWriteHiddenDivToBody(connectionsSb);

            //Export Parent directory
            ExportDirectoryRoot(connection, connectionsSb, options, false);

            WriteEntryDetails(connection, connectionsSb);
            ExportConnectionHandler(connection, connectionsSb, exportedConnectionHandlers, options);

            foreach (var child in connection.Children)
            {
                // Children are adapted at depth 1. Only one level is walked here; deeper
                // descendants are not visited by this loop.
                var newChild = PathNormalizer.GetExportRawDataEntryAdapter(false, showPassword, child, 1);

                ExportWriteHiddenDivToBody(connectionsSb);

                // This exporter is the only one that marks children with isChild true, which makes
                // WriteState write its child opening fragment.
                ExportDirectoryRoot(newChild, connectionsSb, options, true);

                // The switch reads the original child's type, while the details and handler output
                // come from the adapted copy.
                switch (child.ConnectionType)
                {
                    case ConnectionType.Terminal:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    case ConnectionType.DataEntry:
                        WriteDataEntryDetails(newChild, connectionsSb);
                        ExportDataEntryConnectionTypes(newChild, connectionsSb, dataEntryExportedConnectionTypeDescriptor, options);
                        break;
                    case ConnectionType.Credential:
                        WriteCredentialDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    default:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                }

                //Close branch
                ExportWriteDivEndToBody(connectionsSb);
            }

            //Close previous element
            ExportWriteDivEndToBody(connectionsSb);
        }

        /// <summary>
        /// Like ExportEntryRoot, but the root itself is rendered as given, without an export
        /// adapter, and uses credential details. Children are still adapted at depth 1 and written
        /// with isChild false.
        /// </summary>
        private static void ExportCredentialRoot(
            Connection connection,
            StringBuilder connectionsSb,
            List<ConnectionHandler> exportedConnectionHandlers,
            List<DataEntryConnectionTypeDescriptor> dataEntryExportedConnectionTypeDescriptor,
            HtmlExportOptions options)
        {
            var showPassword = options.Mode == HtmlExportMode.FullExportPassword;

            ExportWriteHiddenDivToBody(connectionsSb);

            //Export Parent directory
            ExportDirectoryRoot(connection, connectionsSb, options, false);

            WriteCredentialDetails(connection, connectionsSb);
            ExportConnectionHandler(connection, connectionsSb, exportedConnectionHandlers, options);

            // The original connection's children are walked here, because the root was not
            // replaced.
            foreach (var child in connection.Children)
            {
                var newChild = PathNormalizer.GetExportRawDataEntryAdapter(false, showPassword, child, 1);

                ExportWriteHiddenDivToBody(connectionsSb);

                ExportDirectoryRoot(newChild, connectionsSb, options, false);

                switch (child.ConnectionType)
                {
                    case ConnectionType.Terminal:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    case ConnectionType.DataEntry:
                        WriteDataEntryDetails(newChild, connectionsSb);
                        ExportDataEntryConnectionTypes(newChild, connectionsSb, dataEntryExportedConnectionTypeDescriptor, options);
                        break;
                    case ConnectionType.Credential:
                        WriteCredentialDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    default:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                }

                //Close branch
                ExportWriteDivEndToBody(connectionsSb);
            }

            //Close previous element
            ExportWriteDivEndToBody(connectionsSb);
        }

        /// <summary>
        /// Same shape as ExportCredentialRoot, but the root's details come from its data entry, and
        /// its per-type output comes from data-entry descriptors instead of a connection handler.
        /// </summary>
        private static void ExportDataEntryRoot(
            Connection connection,
            StringBuilder connectionsSb,
            List<ConnectionHandler> exportedConnectionHandlers,
            List<DataEntryConnectionTypeDescriptor> dataEntryExportedConnectionTypeDescriptor,
            HtmlExportOptions options)
        {
            var showPassword = options.Mode == HtmlExportMode.FullExportPassword;

            ExportWriteHiddenDivToBody(connectionsSb);

            //Export Parent directory
            ExportDirectoryRoot(connection, connectionsSb, options, false);

            WriteDataEntryDetails(connection, connectionsSb);
            ExportDataEntryConnectionTypes(connection, connectionsSb, dataEntryExportedConnectionTypeDescriptor, options);

            foreach (var child in connection.Children)
            {
                var newChild = PathNormalizer.GetExportRawDataEntryAdapter(false, showPassword, child, 1);

                ExportWriteHiddenDivToBody(connectionsSb);

                ExportDirectoryRoot(newChild, connectionsSb, options, false);

                switch (child.ConnectionType)
                {
                    case ConnectionType.Terminal:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    case ConnectionType.DataEntry:
                        WriteDataEntryDetails(newChild, connectionsSb);
                        ExportDataEntryConnectionTypes(newChild, connectionsSb, dataEntryExportedConnectionTypeDescriptor, options);
                        break;
                    case ConnectionType.Credential:
                        WriteCredentialDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                    default:
                        WriteEntryDetails(newChild, connectionsSb);
                        ExportConnectionHandler(newChild, connectionsSb, exportedConnectionHandlers, options);
                        break;
                }

                //Close branch
                ExportWriteDivEndToBody(connectionsSb);
            }

            //Close previous element
            ExportWriteDivEndToBody(connectionsSb);
        }

        #endregion

        #region Export Html Descriptor

        /// <summary>
        /// Looks up the handler for the connection's type and subtype. When none is found, nothing
        /// is written.
        /// </summary>
        private static void ExportConnectionHandler(
            Connection connection,
            StringBuilder connectionsSb,
            List<ConnectionHandler> exportedConnectionHandlers,
            HtmlExportOptions options)
        {
            var connectionHandler = ConnectionHandlerRegistry.FindHandler(connection.ConnectionType, connection.ConnectionSubType);

            if (connectionHandler != null)
            {
                // Each handler is recorded once, using List.Contains, so
                // ExportHtmlDescriptorStyleRaw emits its style a single time even when many
                // connections use it.
                if (!exportedConnectionHandlers.Contains(connectionHandler))
                {
                    exportedConnectionHandlers.Add(connectionHandler);
                }

                // The handler's HTML is appended for every connection, unlike the style.
                connectionsSb.AppendLine(connectionHandler.ExportToHtml(connection, options));
            }
        }

        /// <summary>
        /// connection.DataEntry must be non-null here. Each of its connection types is rendered
        /// through the matching registered descriptor.
        /// </summary>
        private static void ExportDataEntryConnectionTypes(
            Connection connection,
            StringBuilder connectionsSb,
            List<DataEntryConnectionTypeDescriptor> exportedDataEntryConnectionTypeDescriptors,
            HtmlExportOptions options)
        {
            connection.DataEntry.ConnectionTypes.ForEach(connectionTypeInfo =>
            {
                var descriptor = DataEntryRegistry.FindDescriptor(connectionTypeInfo.DataEntryConnectionType, connectionTypeInfo.SubConnectionType);

                // An unknown type and subtype pair is logged, and return inside the lambda skips
                // only that item; the remaining types are still exported.
                if (descriptor == null)
                {
                    Logger.LogMessage(string.Format(StringTable.DecodeString(971828), connectionTypeInfo.DataEntryConnectionType, connectionTypeInfo.SubConnectionType));
                    return;
                }

                // Recorded once, like the handlers, so the descriptor's style appears once in the
                // style block.
                if (!exportedDataEntryConnectionTypeDescriptors.Contains(descriptor))
                {
                    exportedDataEntryConnectionTypeDescriptors.Add(descriptor);
                }

                connectionsSb.AppendLine(descriptor.ExportToHtml(connection, options));
            });
        }

        #endregion

        #region Export Directory

        /// <summary>
        /// Writes an entry header. WriteState opens it, then the image reference, the encoded
        /// display name and the type icon path are written, and WriteHeaderEnd finishes it.
        /// </summary>
        private static void ExportDirectoryRoot(Connection connection, StringBuilder connectionsSb, HtmlExportOptions options, bool isChild = false)
        {
            WriteState(connection, connectionsSb, options, isChild);

            // The key comes from GetImageKey, the same function BuildHtmlDocument uses for the
            // style rules, so the header and its image rule share one key.
            connectionsSb.AppendFormat(StringTable.DecodeString(925573), GetImageKey(connection));
            // The expanded name is HTML-encoded, so characters such as < in a connection name show
            // as text.
            connectionsSb.AppendFormat(StringTable.DecodeString(925690), StringTable.DecodeString(1115), HtmlUtils.HtmlEncode(connection.NameExpanded));
            connectionsSb.AppendFormat(StringTable.DecodeString(925761), StringTable.DecodeString(46957), ConnectionHandlerRegistry.GetConnectionTypeSvgPath(connection));

            WriteHeaderEnd(connectionsSb);
        }

        /// <summary>
        /// Writes the same two closing fragments that AppendSectionEnd writes with withContent,
        /// each on its own line.
        /// </summary>
        private static void WriteHeaderEnd(StringBuilder connectionsSb)
        {
            connectionsSb.AppendLine(StringTable.DecodeString(924701));
            connectionsSb.AppendLine(StringTable.DecodeString(924718));
        }

        #endregion

        #region Detail

        /// <summary>
        /// Encodes as PNG. Any exception is logged and gives an empty string, so the image fragment
        /// is still written with empty data.
        /// </summary>
        private static string ImageToBase64(ImageResource image)
        {
            try
            {
                return Diagnostics2.ImageResizer.ToBase64String(image, Core.Graphics.ImageFormat.Png);
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Images come from the connection icon cache.
        /// </summary>
        private static ImageResource GetImage(Connection connection)
        {
            return ConnectionIconCache.GetImage(connection);
        }

        /// <summary>
        /// Details are collected in a separate buffer first, so the whole section can be left out
        /// when no field has a value.
        /// </summary>
        private static void WriteEntryDetails(Connection connection, StringBuilder connectionsSb)
        {
            var detailsSb = new StringBuilder();

            // The group folder is shown only when it differs from the entry's own name.
            if (connection.GroupMain != connection.Name)
            {
                AppendFieldIfNotEmpty(StringTable.DecodeString(894455), LabelSource.lblGroupFolder, connection.GroupMain, detailsSb, true);
            }

            if (connection.IsExternalRepository)
            {
                AppendFieldIfNotEmpty(StringTable.DecodeString(925535), LabelSource.lblRepository, ConnectionIdentity.GetRepositoryName(connection.RepositoryID.ToGuid()), detailsSb, true);
            }

            WriteDescription(connection, detailsSb);
            AppendFieldIfNotEmpty(StringTable.DecodeString(894466), LabelSource.lblExpiration, FormatExpiration(connection.MetaInformation.Expiration), detailsSb, true);
            WriteTags(connection, detailsSb);

            // With no fields at all, no details section is written.
            if (string.IsNullOrEmpty(detailsSb.ToString()))
                return;

            AppendSectionStart(StringTable.DecodeString(925051), null, true, connectionsSb);
            connectionsSb.Append(detailsSb);
            AppendSectionEnd(true, connectionsSb);
        }

        /// <summary>
        /// Credential details show only group folder, description and tags; repository and
        /// expiration are not included.
        /// </summary>
        private static void WriteCredentialDetails(Connection connection, StringBuilder connectionsSb)
        {
            var detailsSb = new StringBuilder();

            if (connection.GroupMain != connection.Name)
            {
                AppendFieldIfNotEmpty(StringTable.DecodeString(894455), LabelSource.lblGroupFolder, connection.GroupMain, detailsSb, true);
            }

            WriteDescription(connection, detailsSb);
            WriteTags(connection, detailsSb);

            if (string.IsNullOrEmpty(detailsSb.ToString()))
                return;

            AppendSectionStart(StringTable.DecodeString(925051), null, true, connectionsSb);
            connectionsSb.Append(detailsSb);
            AppendSectionEnd(true, connectionsSb);
        }

        /// <summary>
        /// Data-entry details add a website link, expiration, tags, employee and host to the group
        /// folder and description.
        /// </summary>
        private static void WriteDataEntryDetails(Connection connection, StringBuilder connectionsSb)
        {
            var detailsSb = new StringBuilder();

            if (connection.GroupMain != connection.Name)
            {
                AppendFieldIfNotEmpty(StringTable.DecodeString(894455), LabelSource.lblGroupFolder, connection.GroupMain, detailsSb, true);
            }

            WriteDescription(connection, detailsSb);

            // DownloadUrl takes priority. Otherwise, when Url is set, the link shows UrlMain
            // rather than Url itself.
            if (!string.IsNullOrEmpty(connection.DataEntry.DownloadUrl))
            {
                detailsSb.Append(FormatFieldHtml(StringTable.DecodeString(924916), LabelSource.lblWebsite, connection.DataEntry.DownloadUrl, true, false));
            }
            else if (!string.IsNullOrEmpty(connection.DataEntry.Url))
            {
                detailsSb.Append(FormatFieldHtml(StringTable.DecodeString(924916), LabelSource.lblWebsite, connection.DataEntry.UrlMain, true, false));
            }

            AppendFieldIfNotEmpty(StringTable.DecodeString(894466), LabelSource.lblExpiration, FormatExpiration(connection.MetaInformation.Expiration), detailsSb, true);
            WriteTags(connection, detailsSb);
            AppendFieldIfNotEmpty(StringTable.DecodeString(925556), LabelSource.lblEmployee, connection.DataEntry.Employee, detailsSb, true);
            AppendFieldIfNotEmpty(StringTable.DecodeString(865554), LabelSource.lblMachineName, connection.DataEntry.Host, detailsSb, true);

            if (string.IsNullOrEmpty(detailsSb.ToString()))
                return;

            AppendSectionStart(StringTable.DecodeString(925051), null, true, connectionsSb);
            connectionsSb.Append(detailsSb);
            AppendSectionEnd(true, connectionsSb);
        }

        /// <summary>
        /// Only the Text, Rtf and Url description modes produce output, and each is skipped when
        /// its own source field is empty.
        /// </summary>
        private static void WriteDescription(
            Connection connection,
            StringBuilder connectionsSb)
        {
            switch (connection.DescriptionMode)
            {
                case DescriptionMode.Text:

                    if (string.IsNullOrEmpty(connection.Description))
                        return;

                    connectionsSb.Append(
                        FormatFieldHtml(
                            StringTable.DecodeString(924856),
                            LabelSource.lblDescription,
                            connection.Description,
                            false,
                            true));
                    break;

                case DescriptionMode.Rtf:

                    if (string.IsNullOrEmpty(connection.DescriptionRtf))
                        return;

                    // RTF is reduced to plain text, which FormatFieldHtml then encodes and marks
                    // as multiline.
                    var description = RtfTextExtractor.ExtractPlainText(connection.DescriptionRtf);

                    connectionsSb.Append(
                        FormatFieldHtml(
                            StringTable.DecodeString(924887),
                            LabelSource.lblDescription,
                            description,
                            false,
                            true));

                    break;

                case DescriptionMode.Url:

                    if (string.IsNullOrEmpty(connection.DescriptionUrl))
                        return;

                    // URL descriptions use the formatted URL and are rendered as a single-line
                    // link.
                    connectionsSb.Append(
                        FormatFieldHtml(
                            StringTable.DecodeString(924916),
                            LabelSource.lblDescription,
                            connection.DescriptionUrlFormatted,
                            true,
                            false));

                    break;
            }
        }

        /// <summary>
        /// Opens the entry header with a child or root fragment, then optionally adds checkout or
        /// lock markup. The fragment appended at the end is written exactly once on every path,
        /// including the early return for the On state.
        /// </summary>
        private static void WriteState(
            Connection connection,
            StringBuilder connectionsSb,
            HtmlExportOptions options,
            bool isChild = false)
        {
            connectionsSb.AppendFormat(isChild ? StringTable.DecodeString(925077) : StringTable.DecodeString(925150));

            connectionsSb.AppendLine(StringTable.DecodeString(925197));

            // A null state list is treated as empty, so no state markup is written.
            var connectionStates = CheckOutPolicy.Items ?? new ConnectionStateInformation[] { };

            // Only the first state whose ConnectionID matches this connection is used.
            var res = connectionStates.FirstOrDefault(stateInformation => stateInformation.ConnectionID == connection.ID);

            if (options.ShowState && res != null)
            {
                var state = string.Empty;
                var iconState = StringTable.DecodeString(902766);
                var stateUser = string.Empty;
                var comment = string.Empty;

                switch (res.State)
                {
                    case ConnectionStateType.CheckOut:

                        state = LabelSource.lblCheckedOut;

                        // The checkout user and comment come from the current data source's
                        // checkout record. The user name is HTML-encoded, and when no record is
                        // found both stay empty.
                        var metaInfo = ConnectionService2.CurrentDataSource.State.GetCurrentCheckOut(connection.ID.ToString(), true);

                        if (metaInfo != null)
                        {
                            stateUser = HtmlUtils.HtmlEncode(UserNameHelper.GetUserName(((ConnectionStateInformation)metaInfo).UserID));

                            comment = metaInfo.Comment;
                        }
                        break;

                    case ConnectionStateType.ReservedForEdit:

                        state = LabelSource.lblLockedEdit;
                        iconState = StringTable.DecodeString(925254);
                        break;

                    // The On state writes no state markup; it only appends the closing fragment
                    // and returns.
                    case ConnectionStateType.On:
                        connectionsSb.AppendLine(StringTable.DecodeString(924841));
                        return;
                }

                // A non-empty comment is HTML-encoded and wrapped before it is joined after the
                // user name.
                if (!string.IsNullOrEmpty(comment))
                {
                    comment = string.Format(StringTable.DecodeString(925263), HtmlUtils.HtmlEncode(comment));
                }

                // States without a case of their own reach here with an empty label and the
                // default icon.
                connectionsSb
                    .AppendLine(
                        StringTable.DecodeString(925276) + stateUser + comment +
                        StringTable.DecodeString(925303) + iconState +
                        StringTable.DecodeString(925346) + state +
                        StringTable.DecodeString(925502));
            }

            connectionsSb.AppendLine(StringTable.DecodeString(924841));
        }

        /// <summary>
        /// Keywords come from the metadata keyword text and the connection itself. Each enabled
        /// keyword is HTML-encoded and formatted as its own fragment.
        /// </summary>
        private static void WriteTags(Connection connection, StringBuilder connectionsSb)
        {
            var keywords = KeywordExtractor.ExtractKeywordCollection(connection.MetaInformation.Keywords, connection.ToSingleArray()).ToRecords();

            if (keywords.Length == 0)
                return;

            var sb = new StringBuilder();

            foreach (var keyword in keywords)
            {
                if (keyword.Enabled)
                    sb.AppendFormat(StringTable.DecodeString(924945), HtmlUtils.HtmlEncode(keyword.Value));
            }

            // encode is false because each keyword was already encoded into markup. If every
            // keyword is disabled, the string is empty and no tags field is written.
            AppendFieldIfNotEmpty(StringTable.DecodeString(925016),
                              LabelSource.lblTags,
                              sb.ToString(),
                              connectionsSb,
                              false);
        }

        #endregion

        /// <summary>
        /// Uses the handler and descriptor lists filled during body export, so each type's style
        /// appears once and only for types present in the body.
        /// </summary>
        private static void ExportHtmlDescriptorStyleRaw(List<DataEntryConnectionTypeDescriptor> dataEntryConnectionTypeDescriptors, StringBuilder styleSb, List<ConnectionHandler> exportedConnectionHandlers, HtmlExportOptions options)
        {
            exportedConnectionHandlers.ForEach(handler =>
            {
                styleSb.AppendLine(handler.BuildHtmlExportStyle(options.Mode, options.Appearance));
            });

            dataEntryConnectionTypeDescriptors.ForEach(descriptor =>
            {
                styleSb.AppendLine(descriptor.GetHtmlStyle(options.Mode, options.Appearance));
            });

            // The details key matches the section id that the details writers pass to
            // AppendSectionStart. Outside light mode a null image is passed, which writes an empty
            // line.
            if (options.Mode == HtmlExportMode.LightExportNoPassword)
            {
                styleSb.AppendLine(GetImageHtml(DataSourceImages.DetailsImage, StringTable.DecodeString(925051), options.Mode, options.Appearance));
            }
            else
            {
                styleSb.AppendLine(GetImageHtml(null, StringTable.DecodeString(925051), options.Mode, options.Appearance));
            }

            // The expand image is written in every mode under its own key.
            styleSb.AppendLine(GetImageHtml(DataSourceImages.ExpandImage, StringTable.DecodeString(925066), options.Mode, options.Appearance));
        }

        private static void ExportWriteHiddenDivToBody(StringBuilder connectionsSb)
        {
        }

        /// <summary>
        /// Called once after each child and once after each root to close what ExportDirectoryRoot
        /// opened.
        /// </summary>
        private static void ExportWriteDivEndToBody(StringBuilder connectionsSb)
        {
            connectionsSb.AppendLine(StringTable.DecodeString(924718));
        }

        #endregion
    }
}
