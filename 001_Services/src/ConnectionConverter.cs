/*
 * Builds a new connection whose ITerm settings are filled from the source connection's terminal
 * settings. Each port forward becomes one text entry. Only the host and host port are copied
 * outside the ITerm block; every other field of the result keeps its default. Some ITerm fields
 * get fixed values no matter what the source holds.
 */
using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static class ConnectionConverter
    {
        /// <summary>
        /// Reads through connection.Terminal on every forward and on most assignments, so the
        /// source must have a non-null Terminal or the method throws.
        /// </summary>
        public static Connection CreateITermConnection(Connection connection)
        {
            Connection result = new Connection();
            result.Host = connection.Host;
            result.HostPort = connection.HostPort;

            List<string> portForwardings = new List<string>();

            // Entries keep the order of PortForwards. Each entry is a shared prefix, then a mode
            // marker (one for local, one for remote, one for any other mode), then the source
            // port.
            foreach (PortForward portForward in connection.Terminal.PortForwards)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(StringTable.DecodeString(949369));

                if (portForward.Mode == PortForwardMode.Local)
                    builder.Append(StringTable.DecodeString(13464));
                else if (portForward.Mode == PortForwardMode.Remote)
                    builder.Append(StringTable.DecodeString(949372));
                else
                    builder.Append(StringTable.DecodeString(106693));

                builder.Append(portForward.SourcePort);

                // Only local forwards carry a destination port, added through a format string
                // after the source port.
                if (portForward.Mode == PortForwardMode.Local)
                    builder.AppendFormat(StringTable.DecodeString(949375), portForward.DestinationPort);

                portForwardings.Add(builder.ToString());
            }

            result.ITerm.PortForwardings = portForwardings.ToArray();
            result.ITerm.CloseWindowOnDisconnect = connection.Terminal.CloseOnDisconnect;
            result.ITerm.CustomCommand = connection.Terminal.ProxyTelnetCommand;
            result.ITerm.FontAntiAliased = connection.FontSmoothing;
            result.ITerm.FontName = connection.Terminal.Font;
            result.ITerm.FontSize = connection.Terminal.FontSize;
            result.ITerm.LogDirectory = connection.Terminal.LogPath;
            result.ITerm.LogSessions = connection.Terminal.EnableLogging;
            // The non-ASCII font has no setting of its own in the source, so it reuses the main
            // font name and size.
            result.ITerm.NonAsciiFontName = connection.Terminal.Font;
            result.ITerm.NonAsciiFontSize = connection.Terminal.FontSize;
            // Both option keys, scrollback and (below) the protocol are fixed here rather than
            // taken from the source.
            result.ITerm.OptionLeft = ITermOptionKeyType.Normal;
            result.ITerm.OptionRight = ITermOptionKeyType.Normal;
            // The port name comes from Terminal.HostPort as text, while result.HostPort above
            // copies the connection-level HostPort.
            result.ITerm.PortName = connection.Terminal.HostPort.ToString();
            result.ITerm.SafePassword = connection.Terminal.SafePassword;
            result.ITerm.Password = connection.Terminal.Password;
            result.ITerm.SshX11Forwarding = connection.Terminal.UseX11Forwarding;
            result.ITerm.TerminalName = connection.Terminal.OverrideTerminalName;
            result.ITerm.UnlimitedScrollback = false;
            result.ITerm.UserName = connection.Terminal.Username;
            result.ITerm.ProtocolType = ITermProtocolType.Ssh;
            result.ITerm.PrivateKeyType = connection.Terminal.PrivateKeyType;
            result.ITerm.PrivateKeyFileName = connection.Terminal.PrivateKeyFileName;
            result.ITerm.PrivateKeyPassPhrase = connection.Terminal.PrivateKeyPassPhrase;

            return result;
        }
    }
}
