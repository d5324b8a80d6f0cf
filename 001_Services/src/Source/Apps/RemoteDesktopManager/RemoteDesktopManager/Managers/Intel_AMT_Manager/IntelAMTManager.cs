/*
 * Sends power and boot-device commands to a machine's AMT redirection web service over HTTP or
 * HTTPS, using Digest authentication. SendPowerCommand first checks the edition gate in
 * IsAmtAvailable. Inside a wait-progress dialog it then splits a combined state such as
 * ResetToCdRom into a base power state and a PowerOption. It builds an AmtEndpoint from the
 * connection's host and AMT credentials, and posts the boot configuration before the power state,
 * so the boot device is set before the machine powers on or resets. Every post goes through
 * PostResponse to the same redirection resource.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PowerState = Daldevel.RemoteDesktopManager.Managers.PowerState;
using System.Net;
using System.IO;

namespace App
{
    public static class IntelAmtPowerHelper
    {
        /// <summary>
        /// Only selects which of the two port pairs GetPortNumber returns; the numeric values are
        /// not sent anywhere.
        /// </summary>
        private enum PortType
        {
            KVM = 0,
            WEB = 1
        }

        /// <summary>
        /// Boot target derived from a combined PowerState; PostSetBootConfig turns it into the mask
        /// and flag values of the boot configuration body.
        /// </summary>
        private enum PowerOption
        {
            None = 0,
            BootToBios = 1,
            BootToFloppy = 2,
            BootToCDRom = 3,
            BootToPxe = 4
        }
        /// <summary>
        /// Holds the host, the credentials and the TLS choice for one command sequence; values are
        /// set once in the constructor and are read-only afterwards.
        /// </summary>
        private sealed class AmtEndpoint
        {
            /// <summary>
            /// Fixed AMT ports: the web pair serves every request here, and the KVM pair is only
            /// reachable through GetPortNumber.
            /// </summary>
            private static readonly int s_WEB_HTTP = 16992;
            private static readonly int s_WEB_HTTPS = 16993;
            private static readonly int s_KVM_HTTP = 16994;
            private static readonly int s_KVM_HTTPS = 16995;

            private string m_host;
            private string m_password;
            private string m_username;
            private bool m_useTls;

            public AmtEndpoint(string host, string username, string password, bool useTls)
            {
                this.Host = host;
                this.Username = username;
                this.Password = password;
                this.UseTls = useTls;
            }

            public string Host { get { return this.m_host; } private set { this.m_host = value; } }
            public string Password { get { return this.m_password; } private set { this.m_password = value; } }
            public string Username { get { return this.m_username; } private set { this.m_username = value; } }
            public bool UseTls { get { return this.m_useTls; } private set { this.m_useTls = value; } }

            /// <summary>
            /// Picks the TLS or plain port of the requested pair, e.g. UseTls true with KVM gives
            /// 16995; an undefined PortType gives 0.
            /// </summary>
            public int GetPortNumber(IntelAmtPowerHelper.PortType type)
            {
                switch (type)
                {
                    case IntelAmtPowerHelper.PortType.KVM:
                        return this.UseTls ? s_KVM_HTTPS : s_KVM_HTTP;
                    case IntelAmtPowerHelper.PortType.WEB:
                        return this.UseTls ? s_WEB_HTTPS : s_WEB_HTTP;
                    default:
                        return 0;
                }
            }

            internal Uri BuildUri(string resource)
            {
                string protocol = this.UseTls ? "https" : "http";
                return new Uri(string.Format("{0}://{1}:{2}{3}", protocol, this.Host, this.GetPortNumber(PortType.WEB), resource));
            }
        }

        /// <summary>
        /// Shows the edition message to the user and returns false when the license is not a paid
        /// edition; callers stop without contacting the machine.
        /// </summary>
        public static bool IsAmtAvailable()
        {
            if (!LicenseManager.IsPaidEdition)
            {
                Diagnostics2.Dialogs.ShowMessage(String.Format(Messages.TheIntelAMTIsOnlyAvailableInTheXEdition, LicenseManager.EnterpriseEditionName));
                return false;
            }

            return true;
        }

        public static void SendPowerCommand(Connection connection, PowerState state, string actionDescription)
        {
            // Copy used as the switch key, because the lambda overwrites the captured state
            // parameter with the base power state.
            var passedState = state;

            if (!IsAmtAvailable())
                return;

            var host = ConnectionHandlerRegistry.GetHostName2(connection);
            string title = string.Format(Messages.IntelAMTSendingCommand, actionDescription);

            Diagnostics2.Dialogs.ShowWaitProgress(title, () =>
            {
                var option = PowerOption.None;
                // States without a boot target fall through unchanged with PowerOption.None. For
                // example, ResetToPxe becomes Reset with BootToPxe.
                switch (passedState)
                {
                    case PowerState.PowerToBios:
                        state = PowerState.PowerOn;
                        option = PowerOption.BootToBios;
                        break;
                        
                    case PowerState.ResetToBios:
                        state = PowerState.Reset;
                        option = PowerOption.BootToBios;
                        break;
                        
                    case PowerState.PowerToFloppy:
                        state = PowerState.PowerOn;
                        option = PowerOption.BootToFloppy;
                        break;
                        
                    case PowerState.ResetToFloppy:
                        state = PowerState.Reset;
                        option = PowerOption.BootToFloppy;
                        break;
                        
                    case PowerState.PowerToCdRom:
                        state = PowerState.PowerOn;
                        option = PowerOption.BootToCDRom;
                        break;
                        
                    case PowerState.ResetToCdRom:
                        state = PowerState.Reset;
                        option = PowerOption.BootToCDRom;
                        break;
                        
                    case PowerState.PowerToPxe:
                        state = PowerState.PowerOn;
                        option = PowerOption.BootToPxe;
                        break;
                        
                    case PowerState.ResetToPxe:
                        state = PowerState.Reset;
                        option = PowerOption.BootToPxe;
                        break;
                        
                };
                // TLS follows the global AMT web security option rather than anything stored on
                // the connection.
                var client = new AmtEndpoint(host, connection.Intel.Username, connection.Intel.Password, (OptionManager.CurrentOption.AMTWebSecurityType == IntelAMTWebSecurityType.HTTPS));
                // Must run before the power-state post, so the device boots with the chosen
                // configuration.
                PostSetBootConfig(client, option);

                // The JSON body carries the power state as its integer enum value, e.g.
                // {"powerstate":N}.
                String message = string.Format("{{\"powerstate\":{1}}}", client.BuildUri("/RedirectionService/ss"), (int)state);
                PostResponse(client, message);
            }, (WaitProgressOptions)null);

        }

        private static String PostResponse(AmtEndpoint client, String message)
        {
            // The Digest credentials are registered for the base URI without a resource, which
            // covers the redirection path on the same host and port.
            CredentialCache crmyCache = new CredentialCache();
            Uri url = client.BuildUri(String.Empty);
            NetworkCredential nc = new NetworkCredential(client.Username, client.Password);
            crmyCache.Add(url, "Digest", nc);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(client.BuildUri("/RedirectionService/ss"));
            req.Method = "POST";
            req.Credentials = crmyCache;
            // Sent as a fixed user-agent string on every request.
            req.UserAgent = "Mozilla/4.0 (compatible; Intel(R) Active Management Technology 13.0.6.5118; Windows NT 10.0.10586 64-bit)";
            req.KeepAlive = true;
            req.ContentType = "text/html;charset=utf-8";
            req.Timeout = 10000;
            // The body is encoded as ASCII, so characters outside ASCII in the message would not
            // arrive unchanged.
            byte[] payload = Encoding.ASCII.GetBytes(message);
            req.ContentLength = payload.Length;
            // Sits outside the try, so connection failures while the request stream is opened
            // propagate to the caller.
            Stream datastream = req.GetRequestStream();
            datastream.Write(payload, 0, payload.Length);
            datastream.Close();
            String test = string.Empty;
            try
            {
                var stream = req.GetResponse().GetResponseStream();
                var s = new StreamReader(stream);
                char[] buff = new char[256];

                StringBuilder str = new StringBuilder();
                // Reads the response in 256-character chunks until Read returns 0.
                for (int read = s.Read(buff, 0, 256); read > 0; read = s.Read(buff, 0, 256))
                {
                    String temp = new String(buff, 0, read);
                    str.Append(temp);
                }

                test = str.ToString();
                s.Close();
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
            }

            return test;
        }

        private static void PostSetBootConfig(AmtEndpoint client, PowerOption option)
        {
            // The flags follow the option, e.g. BootToCDRom gives returntobios 0, vhdmask 1 and
            // useSOL "announce", while None and BootToPxe give 0, 0 and "none".
            String biosMask = (option == PowerOption.BootToBios ? "1" : "0");
            String vhdMask = (option == PowerOption.BootToFloppy || option == PowerOption.BootToCDRom ? "1" : "0");
            String useSol = (option == PowerOption.BootToCDRom) ? "announce" : "none";
            String message = string.Format("{{\"ciraconfigurations\":false,\"biosconfigurations\":false,\"biospassword\":\"\",\"nextboot\":{{\"bootflags\":4,\"returntobios\":{1},\"useSOL\":\"{2}\",\"userEnforceSecureBoot\":false,\"useSafeMode\":false,\"usePxeBoot\":false,\"useWinREBoot\":false,\"vhdmask\":{3}}},\"eventvalue\":0}}", client.BuildUri("/RedirectionService/ss"), biosMask, useSol, vhdMask);
            // The responses are assigned but never inspected, so a failed step does not stop the
            // later posts.
            String response = PostResponse(client, message);

            // Second step: the boot-config request, with the hostname field filled from the
            // endpoint's redirection URI string.
            message = string.Format("{{\"issecureerase\":false,\"isbootconfig\":true,\"hostname\":\"{0}\"}}", client.BuildUri("/RedirectionService/ss"));
            response = PostResponse(client, message);

            // PXE ends with the literal PXE_BOOT_REQUEST body instead of the final transaction.
            if (option == PowerOption.BootToPxe)
            {
                message = string.Format("PXE_BOOT_REQUEST", client.BuildUri("/RedirectionService/ss"));
                response = PostResponse(client, message);
                return;
            }

            // Closes the sequence for every option other than PXE.
            message = string.Format("{{\"mode\":\"finaltransaction\"}}", client.BuildUri("/RedirectionService/ss"));
            response = PostResponse(client, message);
        }
    }
}
