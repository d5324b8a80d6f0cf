/*
 * Turns connection records into custom-scheme URI strings and parses such URIs back into the
 * static QuickConnect settings. The builders join NativeNames prefixes, the current data source
 * key and the connection ID. Parsing runs ApplyParsedUri → GetUrlEntry → parseQueryString →
 * getDicValue: the URI host picks the action, query parameters fill a ParsedConnectionInfo, and
 * ApplyParsedUri copies it into QuickConnect. Two helpers read the first and second '&'-separated
 * values straight from a URI's text.
 */
using Daldevel.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static class ConnectionUriParser
    {
        #region Methods

        public static string GetFirstParameterValue(Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }

            string[] parts = uri.ToString().Split(new char[] { '&' });
            parts = parts[0].Split(new char[] { '=' });

            if (ArrayUtils.IsNullOrEmpty(parts) || parts.Length < 2)
            {
                return string.Empty;
            }

            return parts[1];
        }

        public static string GetSecondParameterValue(Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }

            string[] parts = uri.ToString().Split(new char[] { '&' });
            if (parts.Length < 2)
            {
                return string.Empty;
            }

            parts = parts[1].Split(new char[] { '=' });

            if (ArrayUtils.IsNullOrEmpty(parts) || parts.Length < 2)
            {
                return string.Empty;
            }

            return parts[1];
        }

        /// <summary>
        /// GetUrlEntry rewrites this old prefix to the current one before parsing, so strings built
        /// here parse there; empty input gives an empty string rather than a bare prefix.
        /// </summary>
        public static string AddProtocolPrefix(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            return NativeNames.URLActionPrefixOld + url;
        }

        /// <summary>
        /// Templates get an extra action parameter set to Launch; other connections carry none.
        /// string.Concat turns the ID into text, and a null connection yields an empty string.
        /// </summary>
        public static string BuildConnectionUri(Connection connection)
        {
            if ((object) connection == null)
            {
                return string.Empty;
            }

            if (connection.IsTemplate)
            {
                return string.Concat(new object[] { NativeNames.URLTemplatePrefix, DataSourceManager.CurrentDataSourceKey, "&" + NativeNames.URLConnectionPrefix + "=", connection.ID, "&" + NativeNames.URLActionPrefix + "=Launch" });
            }
            else
            {
                return string.Concat(new object[] { NativeNames.URLTemplatePrefix, DataSourceManager.CurrentDataSourceKey, "&" + NativeNames.URLConnectionPrefix + "=", connection.ID });
            }
        }

        /// <summary>
        /// Download and Quick keep their names, and every other action, Launch and None included,
        /// becomes "View". Templates use the template record prefix and others the connection
        /// record prefix, each followed by data source key, connection ID and action, e.g. prefix +
        /// key + "&amp;" + connection param + "=" + ID + "&amp;" + action param + "=Quick".
        /// </summary>
        public static string BuildProtocolUri(Connection connection, ProtocolHandlerAction action)
        {
            if ((object) connection == null)
            {
                return string.Empty;
            }

            string actionStr = "View";

            switch (action)
            {
                case ProtocolHandlerAction.Download:
                    actionStr = "Download";
                    break;
                case ProtocolHandlerAction.Quick:
                    actionStr = "Quick";
                    break;
            }

            if (connection.IsTemplate)
            {
                return string.Format(NativeNames.URLTemplateRecordPrefix + "{0}&" + NativeNames.URLConnectionPrefix + "={1}&" + NativeNames.URLActionPrefix + "={2}", DataSourceManager.CurrentDataSourceKey, connection.ID, actionStr);
            }
            else
            {
                return string.Format(NativeNames.URLConnectionRecordPrefix + "{0}&" + NativeNames.URLConnectionPrefix + "={1}&" + NativeNames.URLActionPrefix + "={2}", DataSourceManager.CurrentDataSourceKey, connection.ID, actionStr);
            }
        }

        /// <summary>
        /// When at least one of data source, connection, template or filter is non-empty, every
        /// parsed field overwrites QuickConnect, empty ones included. Otherwise, and for URLs
        /// GetUrlEntry rejects, QuickConnect is left as it was. The result is null on every path.
        /// </summary>
        public static int? ApplyParsedUri(string url)
        {
            ParsedConnectionInfo udl = GetUrlEntry(url);

            if (udl != null && (!string.IsNullOrEmpty(udl.DataSourceID) || !string.IsNullOrEmpty(udl.ConnectionID) || !string.IsNullOrEmpty(udl.TemplateID) || !string.IsNullOrEmpty(udl.Filter)))
            {
                QuickConnect.Action = udl.Action;
                QuickConnect.DataSourceID = StringUtils.ToGuid(udl.DataSourceID);
                // The array has one element even when the connection parameter was absent.
                QuickConnect.ConnectionIDs = new Guid[] { StringUtils.ToGuid(udl.ConnectionID) };
                QuickConnect.Department = udl.Department;
                QuickConnect.HostName = udl.HostName;
                QuickConnect.PortText = udl.PortText;
                QuickConnect.UserName = udl.UserName;
                QuickConnect.Domain = udl.Domain;
                QuickConnect.Password = udl.Password;
                QuickConnect.TabPageName = udl.TabPage;
                QuickConnect.TabTitle = udl.TabTitle;
                QuickConnect.TemplateID = udl.TemplateID;
                QuickConnect.Filter = udl.Filter;
            }
            return null;
        }


        /// <summary>
        /// A missing key gives an empty string, so parsed fields are never null for absent
        /// parameters. Keys must be passed in the uppercase form parseQueryString stores, because
        /// the dictionary compares keys case-sensitively.
        /// </summary>
        private static string getDicValue(Dictionary<string, string> dico, string key, bool escapeUrl = true)
        {
            if (!dico.ContainsKey(key))
            {
                return string.Empty;
            }

            if (!escapeUrl)
            {
                return dico[key];
            }

            return HtmlUtils.UrlDecode(dico[key]);
        }

        private static Dictionary<string, string> parseQueryString(string queryString)
        {
            // Cuts through the first URLActionParamPrefix; if it is absent IndexOf gives -1, the
            // +1 makes the start 0, and the whole string is split.
            string[] keyValues = queryString.Substring(queryString.IndexOf(NativeNames.URLActionParamPrefix, StringComparison.Ordinal) + 1).Split(new char[] { '&' });

            Dictionary<string, string> dico = new Dictionary<string, string>();
            foreach (string str in keyValues)
            {
                // Pieces without '=' are skipped, and only the text between the first and second
                // '=' becomes the value; keys are uppercased using the current culture.
                string[] keyValue = str.Split(new char[] { '=' });
                if (keyValue.Length > 1)
                {
                    // Add throws if one key occurs twice after uppercasing, e.g. "host=a&HOST=b".
                    dico.Add(keyValue[0].ToUpper(), keyValue[1]);
                }
            }
            return dico;
        }

        /// <summary>
        /// Returns null for empty input, for text that is not a well-formed absolute URI after
        /// prefix rewriting, and for an unrecognised host; otherwise every field is set, with empty
        /// strings for absent parameters.
        /// </summary>
        private static ParsedConnectionInfo GetUrlEntry(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            // Runs before the well-formedness check, so the check and Uri both see the current
            // prefix and either spelling parses.
            url = url.Replace(NativeNames.URLActionPrefixOld, NativeNames.URLActionPrefix);
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return null;
            }

            Uri uri = new Uri(url);
            // uri.Query keeps its leading '?'; if parseQueryString finds no prefix to cut at, that
            // '?' stays on the first key.
            Dictionary<string, string> query = parseQueryString(uri.Query);
            ProtocolHandlerAction action = ProtocolHandlerAction.None;

            // The host is uppercased invariantly, so a constant matches only in uppercase form;
            // the host alone decides the action.
            switch (uri.Host.ToUpperInvariant())
            {
                case NativeNames.URLConnection:
                    action = ProtocolHandlerAction.Launch;
                    break;
                case NativeNames.URLConnectionRecord:
                    action = ProtocolHandlerAction.Quick;
                    break;
                case NativeNames.URLConnectionRecordShort:
                    action = ProtocolHandlerAction.Download;
                    break;
            }

            // An unknown host ends parsing here, which leaves QuickConnect unchanged.
            if (action == ProtocolHandlerAction.None)
            {
                return null;
            }

            ParsedConnectionInfo udl = new ParsedConnectionInfo();
            udl.Action = action;
            udl.DataSourceID = DataSourceManager.ResolveDataSourceId(getDicValue(query, NativeNames.URLDataSourceParam));
            udl.Department = getDicValue(query, NativeNames.URLDepartmentParam);
            udl.ConnectionID = getDicValue(query, NativeNames.URLConnectionParam);
            udl.TemplateID = getDicValue(query, NativeNames.URLTemplateParam);
            udl.HostName = getDicValue(query, NativeNames.URLHostNameParam);
            udl.PortText = getDicValue(query, NativeNames.URLPortParam);
            udl.UserName = getDicValue(query, NativeNames.URLUsernameParam);
            udl.Domain = getDicValue(query, NativeNames.URLDomainParam);
            // The password is converted before storing, so ParsedConnectionInfo never holds it as
            // a plain string.
            udl.Password = StringUtils.ToSecureString(getDicValue(query, NativeNames.URLPasswordParam));
            udl.TabPage = getDicValue(query, NativeNames.URLTabPageParam);
            udl.TabTitle = getDicValue(query, NativeNames.URLTabTitleParam);
            // A non-empty multiple-tab-ID value replaces the tab title read above; an empty or
            // absent one keeps it.
            string ids = getDicValue(query, NativeNames.URLMultipleTabID);
            if(!string.IsNullOrEmpty(ids))
            {
                udl.TabTitle = ids;
            }
            udl.Filter = getDicValue(query, NativeNames.URLFilter);
            return udl;
        }

        #endregion

        /// <summary>
        /// Holder for one parsed URL with no validation: GetUrlEntry sets every property, IDs and
        /// port stay text, and ApplyParsedUri turns the IDs into Guids.
        /// </summary>
        public sealed class ParsedConnectionInfo
        {
            private ProtocolHandlerAction m_action;
            private string m_connectionID;
            private string m_dataSourceID;
            private string m_department;
            private string m_domain;
            private string m_filter;
            private string m_hostName;
            private SecureString m_password;
            private string m_portText;
            private string m_tabPage;
            private string m_tabTitle;
            private string m_templateID;
            private string m_userName;

            #region Properties

            public ProtocolHandlerAction Action
            {
                get
                {
                    return m_action;
                }
                set
                {
                    m_action = value;
                }
            }

            public string ConnectionID
            {
                get
                {
                    return m_connectionID;
                }
                set
                {
                    m_connectionID = value;
                }
            }

            public string DataSourceID
            {
                get
                {
                    return m_dataSourceID;
                }
                set
                {
                    m_dataSourceID = value;
                }
            }

            public string Department
            {
                get
                {
                    return m_department;
                }
                set
                {
                    m_department = value;
                }
            }

            public string Domain
            {
                get
                {
                    return m_domain;
                }
                set
                {
                    m_domain = value;
                }
            }

            public string Filter
            {
                get
                {
                    return m_filter;
                }
                set
                {
                    m_filter = value;
                }
            }

            public string HostName
            {
                get
                {
                    return m_hostName;
                }
                set
                {
                    m_hostName = value;
                }
            }

            public SecureString Password
            {
                get
                {
                    return m_password;
                }
                set
                {
                    m_password = value;
                }
            }

            public string PortText
            {
                get
                {
                    return m_portText;
                }
                set
                {
                    m_portText = value;
                }
            }

            public string TabPage
            {
                get
                {
                    return m_tabPage;
                }
                set
                {
                    m_tabPage = value;
                }
            }

            /// <summary>
            /// After GetUrlEntry this holds the tab title parameter or, when present, the
            /// multiple-tab-ID value.
            /// </summary>
            public string TabTitle
            {
                get
                {
                    return m_tabTitle;
                }
                set
                {
                    m_tabTitle = value;
                }
            }

            public string TemplateID
            {
                get
                {
                    return m_templateID;
                }
                set
                {
                    m_templateID = value;
                }
            }

            public string UserName
            {
                get
                {
                    return m_userName;
                }
                set
                {
                    m_userName = value;
                }
            }

            #endregion
        }
    }
}
