/*
 * A ConnectionFix that normalizes one connection's legacy settings in place and reports whether
 * anything changed. Each block checks one condition and rewrites the fields it covers: group
 * paths, template sharing, description mode, connection and sub types, working directory and VPN
 * settings. The blocks run in a fixed order, so an earlier rewrite can make a later block apply in
 * the same call.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
    public sealed class LegacyDataFixer : ConnectionFix
    {
        public LegacyDataFixer()
        {
        }

        public override bool Fix(Connection connection)
        {
            bool changed = false;

            // A null group is skipped; a group ending with the decoded suffix is trimmed by
            // RemoveTraillingSlash.
            if (connection.Group != null)
            {
                if (connection.Group.EndsWith(StringTable.DecodeString(13455)))
                {
                    connection.Group = StringUtils.RemoveTraillingSlash(connection.Group);
                    changed = true;
                }
            }

            // A shared template keeps the flag only while its parent is also shared; a connection
            // with no parent keeps it.
            if (connection.SharedTemplate)
            {
                if (connection.Parent != null)
                {
                    if (!connection.Parent.SharedTemplate)
                    {
                        connection.SharedTemplate = false;
                        changed = true;
                    }
                }
            }

            // The mode is inferred only when no plain description is set and no mode was chosen;
            // when both RTF and URL are present, RTF wins.
            if (string.IsNullOrEmpty(connection.Description))
            {
                if (connection.DescriptionMode == DescriptionMode.NotSpecified)
                {
                    if (!string.IsNullOrEmpty(connection.DescriptionRtf))
                    {
                        connection.DescriptionMode = DescriptionMode.Rtf;
                        changed = true;
                    }
                    else if (!string.IsNullOrEmpty(connection.DescriptionUrl))
                    {
                        connection.DescriptionMode = DescriptionMode.Url;
                        changed = true;
                    }
                }
            }

            if (!string.IsNullOrEmpty(connection.DescriptionRtf))
            {
                if (connection.DescriptionRtf == StringTable.DecodeString(945029))
                {
                    connection.DescriptionRtf = string.Empty;
                    changed = true;
                }
            }

            // A Web connection becomes External with SubMode 1, so the next block also sees
            // External and can set the Hyper-V RDP type in the same call.
            if (connection.ConnectionType == ConnectionType.Web)
            {
                connection.ConnectionType = ConnectionType.External;
                connection.SubMode = 1;
                changed = true;
            }

            if (connection.ConnectionType == ConnectionType.External)
            {
                if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
                {
                    if (connection.RDP.RDPType != RDPType.HyperV)
                    {
                        connection.RDP.RDPType = RDPType.HyperV;
                        changed = true;
                    }
                }
            }

            if (connection.ConnectionType == ConnectionType.Custom3)
            {
                foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypeInfos)
                {
                    // The sub type is matched in lower case and may be rewritten here before the
                    // vault check below reads it.
                    if (info.SubConnectionType.ToLower().Contains(StringTable.DecodeString(945259)))
                    {
                        info.SubConnectionType = StringTable.DecodeString(945332);
                        changed = true;
                    }

                    if (info.DataEntryConnectionType == DataEntryConnectionType.VaultManaged)
                    {
                        // This is a case-insensitive match on the serial vault entry type; the
                        // entry's XML data is parsed, and its software, serial, registration name
                        // and version move onto the DataEntry as a Software entry.
                        if (info.SubConnectionType.ToUpper() == AddOnIdentity.SerialVaultEntryType.ToString().ToUpper())
                        {
                            SerialDataEntryConfiguration configuration = SerialDataEntryConfiguration.FromXml(info.Data);
                            info.SubConnectionType = string.Empty;
                            info.DataEntryConnectionType = DataEntryConnectionType.Software;
                            connection.DataEntry.Software = configuration.Software;
                            connection.DataEntry.SoftwareSerials = configuration.Serial;
                            connection.DataEntry.SoftwareUserName = configuration.RegistrationName;
                            connection.DataEntry.SoftwareVersion = configuration.Version;
                            changed = true;
                        }
                    }
                }

                // Every Custom3 connection ends with SubMode 0, which counts as a change only when
                // it was not already 0.
                if (connection.SubMode != 0)
                {
                    connection.SubMode = 0;
                    changed = true;
                }
            }

            if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory))
            {
                // A connection with its own working directory stops using the default one.
                if (connection.Cmd.UseDefaultWorkingDirectory)
                {
                    connection.Cmd.UseDefaultWorkingDirectory = false;
                    changed = true;
                }
            }

            if (connection.VPN.Mode == VPNMode.Configuration)
            {
                connection.VPN.Mode = VPNMode.OpenConnection;
                changed = true;
            }

            if (connection.VPN.Application == VPNApplication.RemoteDesktopManager)
            {
                // A non-empty phonebook whose type is None is marked Specified; an empty one
                // leaves the type as it is.
                if (connection.VPN.PhoneBookType == PhonebookTypeList.None)
                {
                    if (!string.IsNullOrEmpty(connection.VPN.Phonebook))
                    {
                        connection.VPN.PhoneBookType = PhonebookTypeList.Specified;
                        changed = true;
                    }
                }
            }

            return changed;
        }
    }
}
