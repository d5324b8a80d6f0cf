/*
 * Converts between an OpenVPNConfiguration object and an OpenVPN client configuration file, plus
 * the certificate and key files that sit beside it. Export writes a fixed-name config into a
 * target folder from the object's fields, then writes the embedded certificate and key bytes next
 * to it. Before writing, the file names are stripped of invalid characters so each config line
 * names a file that is actually written. When there is more than one host, per-host settings are
 * wrapped in marker lines from the string table. Import reads such a file back, routing each
 * directive to the open host block or to the global settings, and loads referenced files into
 * memory. Both methods report success or failure through App.Diagnostics2 and return null on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.OpenVPNAddOn.Properties;
using System.Text.RegularExpressions;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO.Pipes;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
    /// <summary>
    /// Holds no state of its own; everything travels through the OpenVPNConfiguration passed in or
    /// returned.
    /// </summary>
    public static class OpenVPNHelper
    {
        /// <summary>
        /// Returns the full path of the written config, or null if any step throws. The caller's
        /// object is changed in place: ConfigFile is set, and the five file-name fields are
        /// replaced by their sanitized forms. showResult decides whether a success dialog appears
        /// and which error text is logged.
        /// </summary>
        public static string Export(OpenVPNConfiguration openvpnConfig, string path, bool showResult)
        {
            try
            {
                // Creates the folder and any missing parents; an existing folder is accepted
                // without error.
                DirectoryInfo directory = Directory.CreateDirectory(path);
                // The config name is fixed, so each export into the same folder replaces the
                // previous one.
                openvpnConfig.ConfigFile = Path.Combine(path, "temp.ovpn");

                // Strips invalid file-name characters, which include the drive colon and directory
                // separators. On Windows an imported absolute path such as "C:\certs\ca.crt"
                // becomes "Ccertsca.crt". The name written into the config then matches the file
                // written into the same folder further down. Null names become empty strings,
                // which the IsNullOrEmpty checks below then skip.
                openvpnConfig.CAFileName = RemoveIllegalPathCharacters(openvpnConfig.CAFileName);
                openvpnConfig.CertFileName = RemoveIllegalPathCharacters(openvpnConfig.CertFileName);
                openvpnConfig.KeyFileName = RemoveIllegalPathCharacters(openvpnConfig.KeyFileName);
                openvpnConfig.TLSKey = RemoveIllegalPathCharacters(openvpnConfig.TLSKey);
                openvpnConfig.PKCS12FileName = RemoveIllegalPathCharacters(openvpnConfig.PKCS12FileName);

                // Opened with append set to false, so an existing config file is truncated rather
                // than extended.
                StreamWriter stream = new StreamWriter(openvpnConfig.ConfigFile, false);
                // Always the first line; Import ignores it when reading back.
                stream.WriteLine("client");

                // Hosts with an empty Host are skipped entirely, markers included. Count still
                // includes them when deciding whether markers are needed.
                for (int i = 0; i < openvpnConfig.HostConfigurations.Count; i++)
                {
                    if (!string.IsNullOrEmpty(openvpnConfig.HostConfigurations[i].Host))
                    {
                        // Markers wrap a host only when several hosts exist. With a single host,
                        // its settings are written unwrapped. Import then reads them as global
                        // settings, while the remote line still creates that host.
                        if (openvpnConfig.HostConfigurations.Count > 1) stream.WriteLine(App.StringTable.DecodeString(9758));
                        // Each host becomes a remote line of the form "remote host port". Import
                        // splits this into the host and an integer port.
                        stream.WriteLine("remote " + openvpnConfig.HostConfigurations[i].Host + " " + openvpnConfig.HostConfigurations[i].Port);

                        // Protocol precedence per host: an HTTP proxy forces tcp-client, else the
                        // host's own Proto applies, else the global Protocol. For example, a host
                        // with Proto "udp" and a proxy still gets "proto tcp-client".
                        if (!string.IsNullOrEmpty(openvpnConfig.HostConfigurations[i].HttpProxyHost))
                        {
                            stream.WriteLine("proto tcp-client");
                        }
                        else if (!string.IsNullOrEmpty(openvpnConfig.HostConfigurations[i].Proto))
                        {
                            stream.WriteLine("proto " + openvpnConfig.HostConfigurations[i].Proto);
                        }
                        else if (!string.IsNullOrEmpty(openvpnConfig.Protocol))
                        {
                            // The global Protocol is repeated inside each host here. For that
                            // reason, the global section below writes it only when there are no
                            // hosts.
                            stream.WriteLine("proto " + openvpnConfig.Protocol);
                        }

                        // Zero or negative numeric settings mean "not set" and produce no line.
                        // The same rule holds for the retry counts and the timeout below.
                        if (openvpnConfig.HostConfigurations[i].LPort > 0)
                        {
                            stream.WriteLine("lport " + openvpnConfig.HostConfigurations[i].LPort);
                        }

                        if (openvpnConfig.HostConfigurations[i].ConnectRetry > 0)
                        {
                            stream.WriteLine("connect-retry " + openvpnConfig.HostConfigurations[i].ConnectRetry);
                        }

                        if (openvpnConfig.HostConfigurations[i].ConnectRetryMax > 0)
                        {
                            stream.WriteLine("connect-retry-max " + openvpnConfig.HostConfigurations[i].ConnectRetryMax);
                        }

                        // The proxy line needs both a host and a positive port. The tcp-client
                        // protocol above depends only on the host being set.
                        if (!string.IsNullOrEmpty(openvpnConfig.HostConfigurations[i].HttpProxyHost))
                        {
                            if (openvpnConfig.HostConfigurations[i].HttpProxyHostPort > 0)
                            {
                                stream.WriteLine("http-proxy " + openvpnConfig.HostConfigurations[i].HttpProxyHost + " " + openvpnConfig.HostConfigurations[i].HttpProxyHostPort);
                            }
                        }

                        if (openvpnConfig.HostConfigurations[i].HttpProxyTimeout > 0)
                        {
                            stream.WriteLine("http-proxy-timeout " + openvpnConfig.HostConfigurations[i].HttpProxyTimeout);
                        }

                        if (openvpnConfig.HostConfigurations[i].HttpProxyRetry)
                        {
                            stream.WriteLine("http-proxy-retry");
                        }

                        // The per-host SOCKS port is an integer checked for being positive. The
                        // global SOCKS port below is a string that only has to be non-empty.
                        if (!string.IsNullOrEmpty(openvpnConfig.HostConfigurations[i].SocksProxyHost))
                        {
                            if (openvpnConfig.HostConfigurations[i].SocksProxyHostPort > 0)
                            {
                                stream.WriteLine("socks-proxy " + openvpnConfig.HostConfigurations[i].SocksProxyHost + " " + openvpnConfig.HostConfigurations[i].SocksProxyHostPort);
                            }
                        }

                        if (openvpnConfig.HostConfigurations[i].SocksProxyRetry)
                        {
                            stream.WriteLine("socks-proxy-retry");
                        }

                        if (openvpnConfig.HostConfigurations[i].NoBind)
                        {
                            stream.WriteLine("nobind");
                        }

                        if (openvpnConfig.HostConfigurations[i].AllowFloat)
                        {
                            stream.WriteLine("float");
                        }
                        if (openvpnConfig.HostConfigurations.Count > 1) stream.WriteLine(App.StringTable.DecodeString(9783));
                    }
                }
                
                // Global settings follow all host blocks. Import treats anything outside a block
                // as global, so this order is what lets them round-trip.
                if (!string.IsNullOrEmpty(openvpnConfig.Device))
                {
                    stream.WriteLine("dev " + openvpnConfig.Device);
                }

                if (!string.IsNullOrEmpty(openvpnConfig.DeviceNode))
                {
                    stream.WriteLine("dev-node " + openvpnConfig.DeviceNode);
                }

                if (!string.IsNullOrEmpty(openvpnConfig.HttpProxy))
                {
                    stream.WriteLine("proto tcp-client");
                }
                else if (!string.IsNullOrEmpty(openvpnConfig.Protocol))
                {
                    if(openvpnConfig.HostConfigurations.Count == 0)
                        stream.WriteLine("proto " + openvpnConfig.Protocol);
                }

                if (openvpnConfig.RemoteRandom)
                {
                    stream.WriteLine("remote-random");
                }

                if (!string.IsNullOrEmpty(openvpnConfig.ResolveRetry))
                {
                    stream.WriteLine("resolv-retry " + openvpnConfig.ResolveRetry);
                }

                if (openvpnConfig.NoBind)
                {
                    stream.WriteLine("nobind");
                }

                if (openvpnConfig.LocalPort > 0)
                {
                    stream.WriteLine("lport " + openvpnConfig.LocalPort);
                }

                if (openvpnConfig.ConnectRetry > 0)
                {
                    stream.WriteLine("connect-retry " + openvpnConfig.ConnectRetry);
                }

                if (openvpnConfig.AllowFloat)
                {
                    stream.WriteLine("float");
                }

                if (!string.IsNullOrEmpty(openvpnConfig.SocksProxy))
                {
                    if (!string.IsNullOrEmpty(openvpnConfig.SocksProxyPort))
                    {
                        stream.WriteLine("socks-proxy " + openvpnConfig.SocksProxy + " " + openvpnConfig.SocksProxyPort);
                    }
                }

                if (openvpnConfig.PersistKey)
                {
                    stream.WriteLine("persist-key");
                }

                if (openvpnConfig.PersistTun)
                {
                    stream.WriteLine("persist-tun");
                }

                if (!string.IsNullOrEmpty(openvpnConfig.HttpProxy))
                {
                    if (!string.IsNullOrEmpty(openvpnConfig.HttpProxyPort))
                    {
                        stream.WriteLine("http-proxy " + openvpnConfig.HttpProxy + " " + openvpnConfig.HttpProxyPort);
                    }
                }

                if (openvpnConfig.HttpProxyRetry)
                {
                    stream.WriteLine("http-proxy-retry");
                }

                if (openvpnConfig.MuteReplayWarnings)
                {
                    stream.WriteLine("mute-replay-warnings");
                }

                // Stored as a flag only, so the value is always written as "server". Import sets
                // the flag for any argument.
                if (openvpnConfig.NSCertType)
                {
                    stream.WriteLine("ns-cert-type server");
                }

                // TLSType 0 or 1 is written as the key-direction argument; values above 1 omit it.
                // For example, TLSType 1 gives `tls-auth <name> 1`, while TLSType 2 (Import's
                // value for "no direction") gives just `tls-auth <name>`. Import strips double
                // quotes from arguments when reading back.
                if (!string.IsNullOrEmpty(openvpnConfig.TLSKey))
                {
                    if (openvpnConfig.TLSType <= 1)
                    {
                        stream.WriteLine("tls-auth " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.TLSKey) + " " + openvpnConfig.TLSType);
                    }
                    else
                    {
                        stream.WriteLine("tls-auth " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.TLSKey));
                    }
                }

                if (!string.IsNullOrEmpty(openvpnConfig.Cipher))
                {
                    stream.WriteLine("cipher " + openvpnConfig.Cipher);
                }

                if (openvpnConfig.CompLZO)
                {
                    stream.WriteLine("comp-lzo");
                }

                if (openvpnConfig.Verb > 0)
                {
                    stream.WriteLine("verb " + openvpnConfig.Verb);
                }

                if (openvpnConfig.Mute > 0)
                {
                    stream.WriteLine("mute " + openvpnConfig.Mute);
                }

                if (openvpnConfig.ExplicitExitNotify)
                {
                    stream.WriteLine("explicit-exit-notify");
                }

                if (openvpnConfig.AuthUserPass)
                {
                    stream.WriteLine("auth-user-pass");
                }

                if (!string.IsNullOrEmpty(openvpnConfig.AuthRetry))
                {
                    stream.WriteLine("auth-retry " + openvpnConfig.AuthRetry);
                }

                // UsePKCS12 selects which lines are written: a single pkcs12 line, or the
                // ca/cert/key trio. It does not limit the file writes below, which happen for
                // every name that has data.
                if (openvpnConfig.UsePKCS12)
                {
                    if (!string.IsNullOrEmpty(openvpnConfig.PKCS12FileName))
                    {
                        stream.WriteLine("pkcs12 " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.PKCS12FileName));
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(openvpnConfig.CAFileName))
                    {
                        stream.WriteLine("ca " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.CAFileName));
                    }

                    if (!string.IsNullOrEmpty(openvpnConfig.CertFileName))
                    {
                        stream.WriteLine("cert " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.CertFileName));
                    }

                    if (!string.IsNullOrEmpty(openvpnConfig.KeyFileName))
                    {
                        stream.WriteLine("key " + RemoteDesktopManager.AddOn.ProcessArgumentBuilder.QuoteString(openvpnConfig.KeyFileName));
                    }
                }

                // Extra lines are appended verbatim at the end. Import collects unrecognised
                // global directives into this list, so they survive a round trip. The list must
                // not be null, because Count is read.
                if(openvpnConfig.AdditionalParameters.Count > 0)
                {
                    foreach (var parameter in openvpnConfig.AdditionalParameters)
                    {
                        if(!string.IsNullOrEmpty(parameter))
                        {
                            stream.WriteLine(parameter);
                        }
                    }
                }

                // The config text is flushed and closed before the companion files are written.
                stream.Close();

                // Each companion file is written only when both its sanitized name and its bytes
                // exist. It goes into the same folder, under the same name the config line refers
                // to.
                if (!string.IsNullOrEmpty(openvpnConfig.CAFileName))
                {
                    if (openvpnConfig.CAFileData != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, openvpnConfig.CAFileName), openvpnConfig.CAFileData);
                    }
                }

                if (!string.IsNullOrEmpty(openvpnConfig.CertFileName))
                {
                    if (openvpnConfig.CertFileData != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, openvpnConfig.CertFileName), openvpnConfig.CertFileData);
                    }
                }

                if (!string.IsNullOrEmpty(openvpnConfig.KeyFileName))
                {
                    if (openvpnConfig.KeyFileData != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, openvpnConfig.KeyFileName), openvpnConfig.KeyFileData);
                    }
                }

                if (!string.IsNullOrEmpty(openvpnConfig.TLSKey))
                {
                    if (openvpnConfig.TLSKeyFile != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, openvpnConfig.TLSKey), openvpnConfig.TLSKeyFile);
                    }
                }

                if (!string.IsNullOrEmpty(openvpnConfig.PKCS12FileName))
                {
                    if (openvpnConfig.PKCS12FileData != null)
                    {
                        File.WriteAllBytes(Path.Combine(path, openvpnConfig.PKCS12FileName), openvpnConfig.PKCS12FileData);
                    }
                }

                // On success a dialog shows the export folder; without showResult the export is
                // silent.
                if (showResult)
                    App.Diagnostics2.Dialogs.ShowInformation(string.Format(OpenVPNResources.ConfigExportedToX, path));

                return openvpnConfig.ConfigFile;
            }
            catch (Exception ex)
            {
                // showResult picks the message: a permission hint with the folder for a visible
                // export, or the temporary-files message otherwise. The exception details always
                // go to the debug log.
                if (showResult)
                    App.Diagnostics2.Dialogs.LogError(OpenVPNResources.CouldNotExportConfigurationMakeSureYouHavePermission + path, false);
                else
                    App.Diagnostics2.Dialogs.LogError(OpenVPNResources.CouldNotCreateTempFilesForConnection, false);

                App.Diagnostics2.DebugLogger.LogException(ex);
                // Null tells the caller the export failed. Files already written before the
                // exception remain on disk.
                return null;
            }
        }

        /// <summary>
        /// Builds a new configuration from the file at readFile, showing a success dialog itself.
        /// It returns null after logging when parsing fails or no name can be set. The reader is
        /// opened before the try block, so errors opening the file reach the caller instead of
        /// being logged.
        /// </summary>
        public static OpenVPNConfiguration Import(string readFile)
        {
            OpenVPNConfiguration openvpnConfiguration = new OpenVPNConfiguration();
            // Both lists start empty so that Export's Count reads and the Add calls below always
            // find an instance.
            openvpnConfiguration.HostConfigurations = new List<OpenVPNConnection>();
            openvpnConfiguration.AdditionalParameters = new List<string>();

            // Runs of whitespace, tabs included, collapse to one space. For example, "remote
            // host\t443" becomes "remote host 443", so splitting on single spaces yields one token
            // per word.
            Regex r = new Regex(@"\s+", RegexOptions.None);
            // first is true while inside a host block opened by the start marker. hostIndex is the
            // list position of that block's entry.
            bool first = false;
            int hostIndex = 0;
            FileInfo fi = new FileInfo(readFile);
            StreamReader stream = File.OpenText(readFile);

            try
            {
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    line = r.Replace(line, " ");
                    line = line.Trim();

                    if (!string.IsNullOrEmpty(line))
                    {
                        // Lines starting with '#' or ';' are skipped. A comment after a directive
                        // on the same line is not removed and ends up among its tokens.
                        if (line.Substring(0, 1) != "#")
                        {
                            if (line.Substring(0, 1) != ";")
                            {
                                // values[0] is the directive name and values[1], values[2] are its
                                // arguments, with quotes removed.
                                string[] values = SplitOvpnLine(line);

                                // Most directives are global. Those handled after "remote" also
                                // check first, to decide between the open host block and the
                                // global fields.
                                switch (values[0])
                                {
                                    case "auth-retry":
                                        if (!string.IsNullOrEmpty(values[1]))
                                        {
                                            openvpnConfiguration.AuthRetry = values[1];
                                        }
                                        break;
                                    case "auth-user-pass":
                                        openvpnConfiguration.AuthUserPass = true;
                                        break;
                                    case "ca":
                                        openvpnConfiguration.CAFileName = values[1];
                                        // A second character of ':' marks a drive-letter path,
                                        // which is read as given. Any other name is resolved
                                        // against the config file's folder. For example,
                                        // "keys\ca.crt" in a file under D:\vpn is read from
                                        // D:\vpn\keys\ca.crt. The name is stored as written;
                                        // Export strips its separators later.
                                        if (values[1].Substring(1, 1) == ":")
                                        {
                                            openvpnConfiguration.CAFileData = File.ReadAllBytes(values[1]);
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(values[1]))
                                            {
                                                openvpnConfiguration.CAFileData = File.ReadAllBytes(Path.Combine(fi.DirectoryName, values[1]));
                                            }
                                        }
                                        break;
                                    case "cert":
                                        openvpnConfiguration.CertFileName = values[1];
                                        if (values[1].Substring(1, 1) == ":")
                                        {
                                            openvpnConfiguration.CertFileData = File.ReadAllBytes(values[1]);
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(values[1]))
                                            {
                                                openvpnConfiguration.CertFileData = File.ReadAllBytes(Path.Combine(fi.DirectoryName, values[1]));
                                            }
                                        }
                                        break;
                                    case "cipher":
                                        openvpnConfiguration.Cipher = values[1];
                                        break;
                                    case "comp-lzo":
                                        openvpnConfiguration.CompLZO = true;
                                        break;
                                    case "dev":
                                        openvpnConfiguration.Device = values[1];
                                        break;
                                    case "dev-node":
                                        openvpnConfiguration.DeviceNode = values[1];
                                        break;
                                    case "explicit-exit-notify":
                                        openvpnConfiguration.ExplicitExitNotify = true;
                                        break;
                                    case "key":
                                        openvpnConfiguration.KeyFileName = values[1];
                                        if (values[1].Substring(1, 1) == ":")
                                        {
                                            openvpnConfiguration.KeyFileData = File.ReadAllBytes(values[1]);
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(values[1]))
                                            {
                                                openvpnConfiguration.KeyFileData = File.ReadAllBytes(Path.Combine(fi.DirectoryName, values[1]));
                                            }
                                        }
                                        break;
                                    case "mute":
                                        // Convert.ToInt32 throws on non-numeric text. The catch
                                        // below then fails the whole import, not just this line.
                                        openvpnConfiguration.Mute = Convert.ToInt32(values[1]);
                                        break;
                                    case "mute-replay-warnings":
                                        openvpnConfiguration.MuteReplayWarnings = true;
                                        break;
                                    case "ns-cert-type":
                                        // Any argument, not just "server", sets the flag.
                                        openvpnConfiguration.NSCertType = true;
                                        break;
                                    case "persist-key":
                                        openvpnConfiguration.PersistKey = true;
                                        break;
                                    case "persist-tun":
                                        openvpnConfiguration.PersistTun = true;
                                        break;
                                    case "pkcs12":
                                        openvpnConfiguration.PKCS12FileName = values[1];
                                        if (values[1].Substring(1, 1) == ":")
                                        {
                                            openvpnConfiguration.PKCS12FileData = File.ReadAllBytes(values[1]);
                                        }
                                        else if (!string.IsNullOrEmpty(values[1]))
                                        {
                                            openvpnConfiguration.PKCS12FileData = File.ReadAllBytes(Path.Combine(fi.DirectoryName, values[1]));
                                        }
                                        // PKCS#12 mode is switched on even when no file could be
                                        // loaded. This makes Export write the pkcs12 line instead
                                        // of ca/cert/key.
                                        openvpnConfiguration.UsePKCS12 = true;
                                        break;
                                    case "remote-random":
                                        openvpnConfiguration.RemoteRandom = true;
                                        break;
                                    case "resolv-retry":
                                        openvpnConfiguration.ResolveRetry = values[1];
                                        break;
                                    case "tls-auth":
                                        openvpnConfiguration.TLSKey = values[1];
                                        if (values[1].Substring(1, 1) == ":")
                                        {
                                            openvpnConfiguration.TLSKeyFile = File.ReadAllBytes(values[1]);
                                        }
                                        else if (!string.IsNullOrEmpty(values[1]))
                                        {
                                            openvpnConfiguration.TLSKeyFile = File.ReadAllBytes(Path.Combine(fi.DirectoryName, values[1]));
                                        }
                                        // With no direction token, TLSType becomes 2, which Export
                                        // recognises and writes without a direction. For example,
                                        // "tls-auth ta.key 1" gives 1, and "tls-auth ta.key" gives
                                        // 2.
                                        openvpnConfiguration.TLSType = values.Length > 2 ? Convert.ToInt32(values[2]) : 2;
                                        break;
                                    case "verb":
                                        openvpnConfiguration.Verb = Convert.ToInt32(values[1]);
                                        break;
                                    // Ignored, because Export writes it unconditionally.
                                    case "client":
                                        break;
                                    case "remote":
                                        // 1194 is used when the remote line carries no port.
                                        int port = 1194;

                                        if (values.Length > 2)
                                        {
                                            port = Convert.ToInt32(values[2]);
                                        }

                                        // Inside a block, remote fills the entry that the start
                                        // marker created; a second remote in the same block
                                        // overwrites it. Outside any block, every remote line adds
                                        // a new host.
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].Host = values[1];
                                            openvpnConfiguration.HostConfigurations[hostIndex].Port = port;
                                        }
                                        else
                                        {
                                            openvpnConfiguration.HostConfigurations.Add(new OpenVPNConnection(values[1], port));
                                        }
                                        break;
                                    // From here on, each case writes to the open host block when
                                    // first is true, and to the matching global field otherwise.
                                    case "nobind":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].NoBind = true;
                                        }
                                        else
                                        {
                                            openvpnConfiguration.NoBind = true;
                                        }
                                        break;
                                    case "proto":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].Proto = values[1];
                                        }
                                        else
                                        {
                                            openvpnConfiguration.Protocol = values[1];
                                        }
                                        break;
                                    case "connect-retry":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].ConnectRetry = Convert.ToInt32(values[1]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.ConnectRetry = Convert.ToInt32(values[1]);
                                        }
                                        break;
                                    case "connect-retry-max":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].ConnectRetryMax = Convert.ToInt32(values[1]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.ConnectRetryMax = Convert.ToInt32(values[1]);
                                        }
                                        break;
                                    case "float":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].AllowFloat = true;
                                        }
                                        else
                                        {
                                            openvpnConfiguration.AllowFloat = true;
                                        }
                                        break;
                                    case "http-proxy":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].HttpProxyHost = values[1];
                                            // Inside a block the port must be present and numeric;
                                            // otherwise the exception aborts the import.
                                            openvpnConfiguration.HostConfigurations[hostIndex].HttpProxyHostPort = Convert.ToInt32(values[2]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.HttpProxy = values[1];
                                            // The global proxy port is kept as unparsed text,
                                            // matching the string field that Export writes back.
                                            openvpnConfiguration.HttpProxyPort = values[2];
                                        }
                                        break;
                                    case "http-proxy-retry":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].HttpProxyRetry = true;
                                        }
                                        else
                                        {
                                            openvpnConfiguration.HttpProxyRetry = true;
                                        }
                                        break;
                                    case "http-proxy-timeout":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].HttpProxyTimeout = Convert.ToInt32(values[1]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.HttpProxyTimeout = Convert.ToInt32(values[1]);
                                        }
                                        break;
                                    case "lport":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].LPort = Convert.ToInt32(values[1]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.LocalPort = Convert.ToInt32(values[1]);
                                        }
                                        break;
                                    case "socks-proxy":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].SocksProxyHost = values[1];
                                            openvpnConfiguration.HostConfigurations[hostIndex].SocksProxyHostPort = Convert.ToInt32(values[2]);
                                        }
                                        else
                                        {
                                            openvpnConfiguration.SocksProxy = values[1];
                                            openvpnConfiguration.SocksProxyPort = values[2];
                                        }
                                        break;
                                    case "socks-proxy-retry":
                                        if (first)
                                        {
                                            openvpnConfiguration.HostConfigurations[hostIndex].SocksProxyRetry = true;
                                        }
                                        else
                                        {
                                            openvpnConfiguration.SocksProxyRetry = true;
                                        }
                                        break;
                                    default:
                                        // Unrecognised tokens are compared against the same
                                        // string-table entries Export uses as block markers.
                                        if (values[0] == App.StringTable.DecodeString(9758))
                                        {
                                            // start of a connection block
                                            first = true; hostIndex = openvpnConfiguration.HostConfigurations.Count;
                                            // The start marker creates an empty entry and points
                                            // hostIndex at it. Directives inside the block fill it
                                            // until the end marker.
                                            openvpnConfiguration.HostConfigurations.Add(new OpenVPNConnection());
                                        }
                                        else if (values[0] == App.StringTable.DecodeString(9783))
                                        {
                                            // end of a connection block
                                            first = false;
                                            hostIndex++;
                                        }
                                        else
                                        {
                                            // Unknown directives outside a block are kept for
                                            // Export to write back; unknown directives inside a
                                            // block are dropped.
                                            if(!first)
                                                openvpnConfiguration.AdditionalParameters.Add(line);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // The name comes from the first host when one exists, otherwise from the file
                // path. readFile cannot be null here, so the null check below can only trigger
                // through the first host's Host.
                if (openvpnConfiguration.HostConfigurations.Count > 0)
                    openvpnConfiguration.Name = openvpnConfiguration.HostConfigurations[0].Host;
                else
                    openvpnConfiguration.Name = readFile;

                if (openvpnConfiguration.Name == null)
                {
                    App.Diagnostics2.Dialogs.LogError(OpenVPNResources.ImportFailedVerifyThatAtLeastOneRemoteLineExistsInTheFileAndTryAgain, false);
                    stream.Close();
                    return null;
                }

                // Success is announced here, so callers do not need to show their own message.
                App.Diagnostics2.Dialogs.ShowInformation(OpenVPNResources.ImportSuccessful);

                stream.Close();
                return openvpnConfiguration;
            }
            catch(Exception ex)
            {
                // A generic failure message is logged first, then the full exception text; the
                // caller receives null.
                App.Diagnostics2.Dialogs.LogError(OpenVPNResources.ImportFailedPleaseReportThisErrorToUs, false);
                stream.Close();

                App.Diagnostics2.Dialogs.LogError(ex.ToString(), false);
                return null;
            }
        }

        /// <summary>
        /// Removes, rather than replaces, every character that is invalid in a file name, and turns
        /// null into an empty string. For example, "my:ca.crt" becomes "myca.crt".
        /// </summary>
        public static string RemoveIllegalPathCharacters(string path)
        {
            if (path == null)
                path = string.Empty;

            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                path = path.Replace(c.ToString(), string.Empty);

            return path;
        }

        public static void SendCredentials(OpenVPNConfiguration configuration, OpenVPNCredentialsParameters parameters)
        {
        }

        /// <summary>
        /// Splits a directive into tokens while keeping quoted arguments whole. Each double quote
        /// toggles a quoted state, and spaces inside quotes are masked with '?' before splitting.
        /// For example, `ca "my certs\ca.crt"` becomes `ca "my?certs\ca.crt"`, which splits into
        /// two tokens that restore to "ca" and "my certs\ca.crt".
        /// </summary>
        private static string[] SplitOvpnLine(string line)
        {
            bool quoted = false;
            string newLine = string.Empty;
            foreach (char c in line)
            {
                if (c == '"')
                    quoted = !quoted;

                // mask spaces inside quotes
                if (quoted == true && c == ' ')
                {
                    newLine = newLine + "?";
                }
                else
                {
                    newLine = newLine + c.ToString();
                }
            }

            // Import has already collapsed whitespace, so consecutive spaces, and the empty tokens
            // they would cause, do not occur here.
            var values = newLine.Split(new[] { ' ' });

            for (int i = 0; i < values.Length; i++)
            {
                // Turns every '?' back into a space and removes all double quotes, so tokens come
                // out without their quoting.
                values[i] = values[i].Replace('?', ' ').Replace(@"""", string.Empty);
            }

            return values;
        }

    }
}
