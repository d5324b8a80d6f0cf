/*
 * Decides whether a connection record may be added, or added or edited, by looking up its type
 * value in a static table of flag values, with one type string sending the decision to a second
 * table keyed by add-on ID text. CanAdd and CanAddOrEdit follow the same path: a null check, a
 * cast to ConnectionRecord, the type-table lookup, then either the add-on table or a flag test.
 * IsFeatureEnabled is separate and answers from its own fixed table of string keys. All three
 * tables are static, built on their first read through their properties and reused for the rest of
 * the process, so values read from AppHost during that first build stay fixed.
 */
using Daldevel.RemoteDesktopManager;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn;
using RemoteDesktopManager.AddOn.NoMachineAddOn;
using RemoteDesktopManager.AddOn.OpenVPNAddOn;
using RemoteDesktopManager.AddOn.SecureCRTAddOn;
using RemoteDesktopManager.AddOn.VPNAddOn;
using RemoteDesktopManager.AddOn.WindowsExplorerAddOn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
    /// <summary>
    /// Determines which connection types and add-ons support adding and editing.
    /// </summary>

    public sealed class ConnectionActionRules
    {
        /// <summary>
        /// Bit flags where AddEdit is Add | Edit (1 | 2 = 3), so each permission is tested by
        /// masking a single bit rather than by comparing for equality.
        /// </summary>
        [Flags]
        enum SupportedAction
        {
            /// <summary>
            /// None marks a type that is listed but allows neither action, which both checks treat
            /// the same as an unlisted type.
            /// </summary>
            None = 0,
            Add = 1,
            /// <summary>
            /// Edit on its own (2) passes CanAddOrEdit but fails the Add-bit mask in CanAdd.
            /// </summary>
            Edit = 2,
            AddEdit = 3
        }

        #region Members

        /// <summary>
        /// Backing fields stay null until their property is first read, and the properties fill
        /// them through the matching Initialize method.
        /// </summary>
        static Dictionary<string, bool> supportedAddOns;
        /// <summary>
        /// Keyed by object so that boxed values of several enum types share one table. Boxed enum
        /// equality compares the type as well as the value, so ContactConnectionType.KeePass and
        /// CredentialResolverConnectionType.KeePass are separate keys.
        /// </summary>
        static Dictionary<object, SupportedAction> supportedActionOnType;
        static Dictionary<string, bool> enabledFeatures;

        /// <summary>
        /// List of supported action on type.
        /// </summary>
        static Dictionary<object, SupportedAction> SupportedActionOnType
        {
            // Builds the table only on the first read, and every later read returns the same
            // instance, so entries computed at build time are never refreshed.
            get
            {
                if (supportedActionOnType == null)
                {
                    InitializeSupportedActionOnType();
                }

                return supportedActionOnType;
            }
        }
        /// <summary>
        /// List of Supported add ons.
        /// </summary>
        static Dictionary<string, bool> SupportedAddOns
        {
            // First built when CanAdd or CanAddOrEdit reaches the add-on branch, so AppHost's
            // connection type and VPN collections must hold the expected handlers by then.
            get
            {
                if (supportedAddOns == null)
                {
                    InitializeSupportedAddOns();
                }

                return supportedAddOns;
            }
        }
        /// <summary>
        /// List of enabled features.
        /// </summary>
        static Dictionary<string, bool> EnabledFeatures
        {
            // Built on the first call to IsFeatureEnabled and not changed afterwards by this
            // class.
            get
            {
                if (enabledFeatures == null)
                {
                    InitializeEnabledFeatures();
                }

                return enabledFeatures;
            }
        }

        /// <summary>
        /// Any type value missing from this table makes both checks return false. Script is Edit
        /// only. PasswordServer gets AddEdit only when AppHost.AppInfo.IsEnterprise is true at
        /// build time, otherwise None. The collection initializer calls Add for each pair, so a
        /// repeated key would throw ArgumentException on the first property read.
        /// </summary>
        static void InitializeSupportedActionOnType()
        {
            //Supported actions on connection type
            supportedActionOnType = new Dictionary<object, SupportedAction>
            {
                //Connection type
                { ConnectionType.ActiveDirectoryBrowser, SupportedAction.AddEdit},
                { ConnectionType.AS400Terminal, SupportedAction.AddEdit},
                { ConnectionType.SecureCrtConnection, SupportedAction.AddEdit},
                { ConnectionType.NoMachineConnection, SupportedAction.AddEdit},
                { ConnectionType.AwsCliSession, SupportedAction.AddEdit},
                { ConnectionType.BitVisorConnection, SupportedAction.AddEdit },
                { ConnectionType.FileExplorerConnection, SupportedAction.AddEdit},
                { ConnectionType.FtpConnection, SupportedAction.AddEdit },
                { ConnectionType.FileTransferConnection, SupportedAction.AddEdit },
                { ConnectionType.HyperVConsoleSession, SupportedAction.AddEdit},
                { ConnectionType.LinuxConnection, SupportedAction.AddEdit },
                { ConnectionType.Script, SupportedAction.Edit },
                { ConnectionType.VncConnection, SupportedAction.AddEdit },
                { ConnectionType.RdpConnection, SupportedAction.AddEdit },
                { ConnectionType.RoyalTlsConnection, SupportedAction.AddEdit },
                { ConnectionType.ConsoleScriptConnection, SupportedAction.AddEdit },
                { ConnectionType.SerialConnection, SupportedAction.AddEdit },
                { ConnectionType.SftpSession, SupportedAction.AddEdit },
                { ConnectionType.SshConnection, SupportedAction.AddEdit },
                { ConnectionType.SshTunnelConnection, SupportedAction.AddEdit },
                { ConnectionType.TeamViewerConnection, SupportedAction.AddEdit },
                { ConnectionType.TelnetConnection, SupportedAction.AddEdit },
                { ConnectionType.TerminalServicesConnection, SupportedAction.AddEdit },
                { ConnectionType.WebConsoleConnection, SupportedAction.AddEdit },
                { ConnectionType.WindowsConnection, SupportedAction.AddEdit },
                { ConnectionType.WarriorFramework, SupportedAction.AddEdit },
                { ConnectionType.VMWareConsoleSession, SupportedAction.AddEdit },
                { ConnectionType.XenCenterConnection, SupportedAction.AddEdit },
                { ConnectionType.CitrixXenAppConnection, SupportedAction.AddEdit },
                { ConnectionType.WindowsPowerShell, SupportedAction.AddEdit},
                { ConnectionType.OracleSQLDeveloperSession, SupportedAction.AddEdit},
                { ConnectionType.MySQLWorkbenchConnection, SupportedAction.AddEdit },
                { ConnectionType.OracleVmVirtualBoxConnection, SupportedAction.AddEdit },
                { ConnectionType.RemoteDesktopGatewayConnection, SupportedAction.AddEdit },
                { ConnectionType.VeeamSession, SupportedAction.AddEdit },
                { ConnectionType.VeeamAgentSession, SupportedAction.AddEdit },
                { ConnectionType.GoToMyPCConnection, SupportedAction.AddEdit },
                { ConnectionType.PersistentFolders, SupportedAction.AddEdit },
                { ConnectionType.AzureStorageSession, SupportedAction.AddEdit },
                { ConnectionType.AmazonS3Session, SupportedAction.AddEdit},
                { ConnectionType.GoogleCloudStorageSession, SupportedAction.AddEdit },
                { ConnectionType.WebDavSession, SupportedAction.AddEdit },
                { ConnectionType.HttpConnection, SupportedAction.AddEdit },
                { ConnectionType.AnyDeskSession, SupportedAction.AddEdit },
                { ConnectionType.SplAssSession, SupportedAction.AddEdit },
                { ConnectionType.DropBoxSession, SupportedAction.AddEdit },


                //Contact Connection type
                { ContactConnectionType.KeePass,  SupportedAction.AddEdit },
                { ContactConnectionType.RoboForm, SupportedAction.AddEdit },
                { ContactConnectionType.Clipboard, SupportedAction.AddEdit },
                { ContactConnectionType.File, SupportedAction.AddEdit },
                { ContactConnectionType.RemoteDesktopManager, SupportedAction.AddEdit },
                { ContactConnectionType.AzureVault, SupportedAction.AddEdit },
                { ContactConnectionType.NetworkPath, SupportedAction.AddEdit },

                //Credential connection type
                { CredentialResolverConnectionType.Bitwarden, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.OnePassword, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.LastPass, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.KeePass, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.RoboForm, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordSafe, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.Keeper, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.Dashlane, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.Passwordstate, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordBox, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.StickyPassword, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.SecretServer, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.CyberArk, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.ZohoVault, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.TeamPass, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.Pleasant, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordManagerPro, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.TrueKey, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordHub, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordServer, AppHost.AppInfo.IsEnterprise ? SupportedAction.AddEdit : SupportedAction.None },
                { CredentialResolverConnectionType.Enpass, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.AzureKeyVault, SupportedAction.AddEdit },
                { CredentialResolverConnectionType.PasswordDepot, SupportedAction.AddEdit },

                //Data entry connection type
                { DataEntryConnectionType.UrlLink, SupportedAction.AddEdit },
                { DataEntryConnectionType.Note, SupportedAction.AddEdit },
                { DataEntryConnectionType.CreditCard, SupportedAction.AddEdit },
                { DataEntryConnectionType.Invoice, SupportedAction.AddEdit },
                { DataEntryConnectionType.Contact, SupportedAction.AddEdit },
                { DataEntryConnectionType.Environment, SupportedAction.AddEdit },
                { DataEntryConnectionType.Software, SupportedAction.AddEdit },
                { DataEntryConnectionType.ConnectionString, SupportedAction.AddEdit },
                { DataEntryConnectionType.ServerWithExternalCredential, SupportedAction.AddEdit },
                { DataEntryConnectionType.EmailAccount, SupportedAction.AddEdit },
                { DataEntryConnectionType.BankInformation, SupportedAction.AddEdit },
                { DataEntryConnectionType.Passport, SupportedAction.AddEdit },
                { DataEntryConnectionType.Wifi, SupportedAction.AddEdit },

                //Group connection type
                { GroupConnectionType.Unsorted, SupportedAction.AddEdit },
                { GroupConnectionType.Credential, SupportedAction.AddEdit },
                { GroupConnectionType.Multi, SupportedAction.AddEdit },
                { GroupConnectionType.Tabbed, SupportedAction.AddEdit },
                { GroupConnectionType.Normal, SupportedAction.AddEdit },
                { GroupConnectionType.VMware, SupportedAction.AddEdit },
                { GroupConnectionType.HyperV, SupportedAction.AddEdit },
                { GroupConnectionType.Docker, SupportedAction.AddEdit },
                { GroupConnectionType.Purity, SupportedAction.AddEdit },
                { GroupConnectionType.XenServer, SupportedAction.AddEdit },
                { GroupConnectionType.ApplicationAliases, SupportedAction.AddEdit},
                { GroupConnectionType.Database, SupportedAction.AddEdit },

                //Session tool connection type
                { SessionToolConnectionType.SSHTunnel, SupportedAction.AddEdit },
                { SessionToolConnectionType.Macro, SupportedAction.AddEdit },
                { SessionToolConnectionType.IPScanner, SupportedAction.AddEdit },
                { SessionToolConnectionType.PortScanner, SupportedAction.AddEdit },
                { SessionToolConnectionType.PingHost, SupportedAction.AddEdit },

                //Document connection type
                { DocumentConnectionType.Word, SupportedAction.AddEdit },
                { DocumentConnectionType.Excel, SupportedAction.AddEdit },
                { DocumentConnectionType.Powerpoint, SupportedAction.AddEdit },
                { DocumentConnectionType.PDF, SupportedAction.AddEdit },
                { DocumentConnectionType.Image, SupportedAction.AddEdit },
                { DocumentConnectionType.OpenWord, SupportedAction.AddEdit },
                { DocumentConnectionType.OpenExcel, SupportedAction.AddEdit },
                { DocumentConnectionType.OpenPowerpoint, SupportedAction.AddEdit },
                { DocumentConnectionType.OpenImage, SupportedAction.AddEdit },
                { DocumentConnectionType.OpenPDF, SupportedAction.AddEdit },
                { DocumentConnectionType.Text, SupportedAction.AddEdit },
                { DocumentConnectionType.Html, SupportedAction.AddEdit },

                //VPN connection type
                { VPNApplication.VPNC, SupportedAction.AddEdit },
                { VPNApplication.OpenVPN, SupportedAction.AddEdit },
                { VPNApplication.SonicWall, SupportedAction.AddEdit },
                { VPNApplication.FortiClient, SupportedAction.AddEdit },
                { VPNApplication.PulseSecure, SupportedAction.AddEdit },
                { VPNApplication.CiscoAnyConnect, SupportedAction.AddEdit },
                { VPNApplication.AviatrixVPNClient, SupportedAction.AddEdit },
                { VPNApplication.WatchGuard, SupportedAction.AddEdit },
                { VPNApplication.GlobalProtect, SupportedAction.AddEdit },
                { VPNApplication.CheckPoint, SupportedAction.AddEdit },

                //PuTTy
                { ConnectionType.PuTTY, SupportedAction.AddEdit },

                // Winscp
                { ConnectionType.WinSCP, SupportedAction.AddEdit },

                //Cloud vault
                { SyncConnectionType.DaldevelCloud, SupportedAction.AddEdit },

                //Veeam Backup Session
                { ConnectionType.VeeamBackupSession, SupportedAction.AddEdit },
            };
        }

        /// <summary>
        /// Maps add-on ID text to whether the action is allowed. The OpenVPN entry is false, so a
        /// record routed here with that ID is refused by both checks even though its ID is known.
        /// </summary>
        static void InitializeSupportedAddOns()
        {
            supportedAddOns = new Dictionary<string, bool>();

            // These casts expose the Handlers arrays and throw InvalidCastException if AppHost's
            // collections are of another generic type.
            ConnectionNode[] sessionHandlers = ((ConnectionCollection<ConnectionType, ConnectionNode>)AppHost.ConnectionTypes).Handlers;
            IAddOnConnection[] vpnHandlers = ((ConnectionCollection<VPNApplication, IAddOnConnection>)AppHost.VpnApplications).Handlers;

            // Dictionary.Add throws on a duplicate key, so two helpers that resolve to the same ID
            // text would make this build fail.
            supportedAddOns.Add(GetSessionAddOnID<SecureCRTAddOn>(sessionHandlers), true);
            supportedAddOns.Add(GetSessionAddOnID<NoMachineAddOn>(sessionHandlers), true);
            supportedAddOns.Add(GetSessionAddOnID<WindowsExplorerAddOn>(sessionHandlers), true);
            supportedAddOns.Add(GetVpnAddOnID<CiscoAnyConnectVPNAddOn>(vpnHandlers), true);
            supportedAddOns.Add(GetVpnAddOnID<OpenVPNAddOn>(vpnHandlers), false);
            supportedAddOns.Add(GetSessionAddOnID<AzureStorageExplorerAddOn>(sessionHandlers), true);
        }

        /// <summary>
        /// Returns the ID text of the first SessionConnection handler whose SessionAddOn is of type
        /// T. When several match, only the first counts, and a match must exist because the result
        /// is dereferenced.
        /// </summary>
        static string GetSessionAddOnID<T>(IEnumerable<ConnectionNode> handlers)
        {
            SessionConnection session = handlers.OfType<SessionConnection>().FirstOrDefault(s => s.SessionAddOn is T);

            // The cast to IAddOn supplies AddOnID, and its ToString text becomes the key later
            // compared with lowercased record names.
            return ((IAddOn)session.SessionAddOn).AddOnID.ToString();
        }

        /// <summary>
        /// Same lookup as GetSessionAddOnID, but over AddOnConnection handlers and their AddOn
        /// property.
        /// </summary>
        static string GetVpnAddOnID<T>(IEnumerable<IAddOnConnection> handlers)
        {
            AddOnConnection vpn = handlers.OfType<AddOnConnection>().FirstOrDefault(v => v.AddOn is T);

            return ((IAddOn)vpn.AddOn).AddOnID.ToString();
        }

        /// <summary>
        /// Every entry is true, so IsFeatureEnabled returns true for exactly these four keys and
        /// false for any other.
        /// </summary>
        static void InitializeEnabledFeatures()
        {
            enabledFeatures = new Dictionary<string, bool>
            {
                { StringTable.DecodeString(951568), true },
                { StringTable.DecodeString(951587), true },
                { StringTable.DecodeString(951612), true },
                { StringTable.DecodeString(951641), true },
            };
        }

        #endregion

        #region New method

        /// <summary>
        /// Check if the connection is supported to add.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool CanAdd(ConnectionFilter connection)
        {
            // Null is refused up front, before any table is built.
            if (connection == null)
            {
                return false;
            }

            // The cast throws InvalidCastException when the filter is not a ConnectionRecord.
            // TypeValue is the boxed enum value used as the table key.
            object key = ((ConnectionRecord)connection).TypeValue;

            // A type missing from the table falls through to false without any flags being
            // consulted.
            if (SupportedActionOnType.ContainsKey(key))
            {
                // ToString on a boxed enum gives the member name, so this branch runs when that
                // name equals the decoded string-table entry. The answer then comes from the
                // add-on table instead of from the type's flags.
                if (key.ToString() == StringTable.DecodeString(951557))
                {
                    // Because the name is lowercased and the add-on table uses the default
                    // case-sensitive comparer, only keys whose text is already lowercase can
                    // match.
                    string name = ((ConnectionRecord)connection).Name.ToLower();

                    if (SupportedAddOns.ContainsKey(name))
                    {
                        // The stored flag decides: true for the listed add-ons, false for the
                        // OpenVPN entry.
                        return SupportedAddOns[name];
                    }

                    // A name with no add-on entry is refused even though its type value is in the
                    // type table.
                    return false;
                }
                else
                {
                    // Masks the Add bit. AddEdit gives 3 & 1 = 1, so true; Script's Edit gives 2 &
                    // 1 = 0, so false; PasswordServer outside enterprise has None, giving 0, so
                    // false.
                    return (SupportedActionOnType[key] & SupportedAction.Add) == SupportedAction.Add;
                }
            }

            return false;
        }

        /// <summary>
        /// Function to determine if a feature is enabled from its key.
        /// </summary>
        /// <param name="featureID"></param>
        /// <returns></returns>
        public static bool IsFeatureEnabled(string featureID)
        {
            // The lookup uses the default case-sensitive ordinal comparer, and a null featureID
            // makes ContainsKey throw ArgumentNullException.
            if (EnabledFeatures.ContainsKey(featureID))
            {
                return EnabledFeatures[featureID];
            }

            // Unknown feature keys are treated as disabled.
            return false;
        }

        /// <summary>
        /// Check if the connection is supported to add or edit.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static bool CanAddOrEdit(ConnectionFilter connection)
        {
            // Same null check, cast and add-on routing as CanAdd; only the final flag test
            // differs.
            if (connection == null)
            {
                return false;
            }

            object key = ((ConnectionRecord)connection).TypeValue;

            if (SupportedActionOnType.ContainsKey(key))
            {
                // As in CanAdd, the decoded string sends records of that type to the add-on table,
                // so their own flags are never read here.
                if (key.ToString() == StringTable.DecodeString(951557))
                {
                    string name = ((ConnectionRecord)connection).Name.ToLower();

                    if (SupportedAddOns.ContainsKey(name))
                    {
                        // Add-on answers are the same as in CanAdd, since the add-on table holds
                        // one flag per ID and no separate edit permission.
                        return SupportedAddOns[name];
                    }

                    return false;
                }
                else
                {
                    // Any non-zero flag passes, so Script (Edit, 2) returns true here even though
                    // CanAdd returns false for it. Only None entries, such as PasswordServer
                    // outside enterprise, are refused.
                    return SupportedActionOnType[key] != SupportedAction.None;
                }
            }

            // Types missing from the table are refused, the same as in CanAdd.
            return false;
        }

        #endregion

    }
}
