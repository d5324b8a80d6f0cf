/*
 * Opens an ad-hoc connection built from a typed host name and keeps that host in a
 * most-recent-first history stored in the current options. OpenQuickConnect compares the requested
 * type with a series of decoded strings, each of which creates a new connection of a fixed
 * built-in type. Any other value is treated as a template id, unless the caller supplied a
 * connection. It then copies host, name, credentials, gateway, port and tab title from the
 * options, opens the connection, and finally calls AddQuickConnectHistory, which saves the
 * options.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public static class QuickConnectHelper
    {
        public static void AddQuickConnectHistory(string hostName)
        {
            // NullToEmpty lets a null host reach Trim, so null, empty and whitespace-only names
            // are all ignored rather than recorded.
            if (string.IsNullOrEmpty(StringUtils.NullToEmpty(hostName).Trim()))
			{
				return;
			}
			// A maximum of zero or less turns history off entirely.
			if (OptionManager.CurrentOption.QuickConnectMaxItem < 1)
			{
				return;
			}
			// Removing before inserting at index 0 moves an existing entry to the front instead of
			// storing it twice.
			OptionManager.CurrentOption.QuickConnect.Remove(hostName);
			OptionManager.CurrentOption.QuickConnect.Insert(0, hostName);
			// The list is trimmed from its oldest end to twice the configured maximum; with a
			// maximum of 10, up to 20 entries are kept.
			while (OptionManager.CurrentOption.QuickConnect.Count > OptionManager.CurrentOption.QuickConnectMaxItem * 2)
			{
				OptionManager.CurrentOption.QuickConnect.RemoveAt(OptionManager.CurrentOption.QuickConnect.Count - 1);
			}
			// Options are persisted every time an entry is added.
			OptionManager.SaveOptions(false);
        }

        public static bool OpenQuickConnect(QuickConnectOptions options)
        {
            if (options == null)
            {
                return false;
            }
            Connection connection = null;
            OpenConnectionMode connectionMode = options.ConnectionMode;
            string quickConnectType = options.QuickConnectType;
            if (quickConnectType == StringTable.DecodeString(31124))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.RDPConfigured, true);
            }
            else if (quickConnectType == StringTable.DecodeString(954185))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.Powershell, true);
            }
            else if (quickConnectType == StringTable.DecodeString(954192))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.Ssh, true);
            }
            else if (quickConnectType == StringTable.DecodeString(954201))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.Telnet, true);
            }
            else if (quickConnectType == StringTable.DecodeString(954208))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.WebBrowser, true);
                // Only the web browser type rewrites the host: if the upper-cased host does not
                // start with the decoded string, another decoded string is prefixed to it.
                if (!options.HostName.ToUpper().StartsWith(StringTable.DecodeString(954222)))
                {
                    options.HostName = StringTable.DecodeString(926369) + options.HostName;
                }
            }
            else if (quickConnectType == StringTable.DecodeString(954215))
            {
                connection = ConnectionService2.CreateSecuredConnection(ConnectionType.Vnc, true);
            }
            else
            {
                // An unrecognised type string is used as a template id, and the requested open
                // mode is discarded in favour of Default.
                connection = options.Connection ?? TemplateManager.CloneConnectionById(quickConnectType, true);
                connectionMode = OpenConnectionMode.Default;
            }
            // A null result here means the template lookup found nothing.
            if (connection == null)
            {
                Diagnostics2.Dialogs.LogError(Messages.UnableToFindTheSelectedTemplate, false);
                return false;
            }
            // The host is overwritten only when the connection's host, and for web browser
            // connections also its URL, lacks the decoded string; otherwise the template's own
            // host is kept.
            if (!StringUtils.NullToEmpty(connection.HostWithPort).Contains(StringTable.DecodeString(954231)) && (connection.ConnectionType != ConnectionType.WebBrowser || !StringUtils.NullToEmpty(connection.WebBrowserUrl).Contains(StringTable.DecodeString(954231))))
            {
                connection.HostWithPort = options.HostName;
            }
            // QuickConnectValue always receives the typed host, even when the host above was kept.
            connection.QuickConnectValue = options.HostName;
            if (!string.IsNullOrEmpty(OptionManager.CurrentOption.QuickConnectPrefix))
            {
                connection.Name = OptionManager.CurrentOption.QuickConnectPrefix + options.HostName;
            }
            else
            {
                connection.Name = options.HostName;
            }
            // A credential id takes precedence; domain, user name and password are applied only
            // when no credential id is given, and a dynamic value only alongside one.
            if (!string.IsNullOrEmpty(options.CredentialID))
            {
                connection.CredentialConnectionID = options.CredentialID;
                if (!string.IsNullOrEmpty(options.DynamicCredentialID))
                {
                    connection.CredentialDynamicValue = options.DynamicCredentialID;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(options.Domain))
                {
                    connection.HostDomain = options.Domain;
                }
                if (!string.IsNullOrEmpty(options.UserName))
                {
                    connection.HostUserName = options.UserName;
                }
                if (!StringUtils.IsNullOrEmpty(options.Password))
                {
                    connection.HostPassword = StringUtils.FromSecureString(options.Password);
                }
            }
            if (!string.IsNullOrEmpty(options.RDGateway))
            {
                connection.RDP.GatewayHostname = options.RDGateway;
                connection.RDP.GatewayProfileUsageMethod = RDPGatewayProfileUsageMethod.DefineTheseSettings;
                connection.RDP.GatewayUsageMethod = RDPGatewayUsageMethod.AutomaticallyDetectRDGatewaySettings;
            }
            // A port of zero or less leaves the connection's existing port.
            if (options.Port > 0)
            {
                connection.HostPort = options.Port;
            }
            if (!string.IsNullOrEmpty(options.TabTitle))
            {
                connection.TabTitle = options.TabTitle;
            }
            ConnectionService2.OpenConnection(connection, connectionMode);
            // History is recorded only after a connection was opened; the earlier failure paths
            // return false without touching it.
            AddQuickConnectHistory(options.HostName);
            return true;
        }
    }
}
