/*
 * Drives the Cisco AnyConnect desktop client through AppleScript so that a VPN entry can be opened
 * and closed from the app. Connection settings travel as an XML string. Each Get method parses it
 * with CiscoAnyConnectVPNConfiguration.FromXml, and each Set method returns a re-serialized copy
 * instead of changing anything in place. Open and Close first look up the client's install path
 * and require accessibility trust. They then build a script as text, run it with NSAppleScript and
 * send any error entry to the error dialog log. Open's script types the host, can confirm a
 * Connect Anyway prompt, then fills group, user name and password before clicking Connect.
 */
using App;
using Daldevel;
using Foundation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RemoteDesktopManager.AddOn.VPNAddOn
{
    public class CiscoAnyConnectVPNAddOn : BaseVPNAddOn3
    {
        #region Static Fields

        /// <summary>
        /// Holds the same 32 hex digits that AddOnID parses into a Guid, so keep the two in step
        /// when changing either one.
        /// </summary>
        public static string ADDON_ID = "DB98F632529D4897B869E7C51E704189";
        private static string APPLICATION_EXECUTABLE = "vpnui";
        private static string APPLICATION_NAME = "Cisco AnyConnect Secure Mobility Client";

        /// <summary>
        /// Static initializers run in textual order, so the two constants above are already set
        /// when this path is composed; if this line moved above them, their parts would be null and
        /// the interpolated path would have empty segments.
        /// </summary>
        private static string DEFAULT_PATH = $"/Applications/Cisco/{APPLICATION_NAME}.app/Contents/MacOS/{APPLICATION_EXECUTABLE}";

        #endregion Static Fields

        #region Constructors

        public CiscoAnyConnectVPNAddOn()
            : base ()
        {
        }

        #endregion Constructors

        #region Public Properties

        public override string AddOnDescription
        {
            get
            {
                return @"Cisco AnyConnect Secure Mobility Client is a leading enterprise VPN application for remote workers, 
        partners, and mobile users. It provides an always-connected VPN experience with its on-demand and trusted network detection capabilities.";
            }
        }

        public override Guid AddOnID
        {
            get
            {
                return new Guid("DB98F632529D4897B869E7C51E704189");
            }
        }

        public override string AddOnVersion
        {
            get
            {
                // Reports the version of the assembly that contains this add-on, so it follows the
                // build rather than a value fixed here.
                return GetType().Assembly.GetName().Version.ToString();
            }
        }

        public override ImageResource LargeImage
        {
            get
            {
                return ImageLoader.LoadImage(ImageKey.CiscoAnyConnectVPNLarge);
            }
        }

        public override string Name
        {
            get
            {
                return "Cisco AnyConnect Secure Mobility Client";
            }
        }

        public override ImageResource SmallImage
        {
            get
            {
                return ImageLoader.LoadImage(ImageKey.CiscoAnyConnectVPNSmall);
            }
        }

        public override bool SupportCredentials
        {
            get
            {
                // Tells the host that this add-on takes user name, password and domain, which are
                // read and written through the Get and Set methods below.
                return true;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A null process counts as exited. Otherwise Refresh clears cached process state before
        /// HasExited is read, so the answer reflects the live process.
        /// </summary>
        public static bool HasExited(Process process)
        {
            if (process == null)
            {
                return true;
            }

            try
            {
                process.Refresh();

                return process.HasExited;
            }
            catch (Exception ex)
            {
                // Any failure while querying the process goes to the logger and is then counted as
                // exited, so the method returns true instead of throwing.
                var ignored = Diagnostics2.DebugLogger.IsFatal(ex);
                return true;
            }
        }

        public override bool Close(string vpnName, string parameters)
        {
            // An empty or blank path, or one that contains AppDelegate.cs, is taken to mean the
            // client is not installed; the user sees an error and Close returns false.
            string p = Diagnostics2.RegistryAccess.GetPath(CiscoAnyConnectVPNAddOn.APPLICATION_NAME);

            if (string.IsNullOrEmpty(p) || p.Trim().Length == 0 || p.Contains("AppDelegate.cs"))
            {
                var ok = Diagnostics2.Dialogs.LogError(String.Format(Messages.UnableToFindTheXApplicationMakeSureItSInstalled, CiscoAnyConnectVPNAddOn.APPLICATION_NAME), false);
                return false;
            }

            // The System Events part of the script needs accessibility trust, so without it Close
            // stops here and returns false.
            if (!AppEnvironment.CheckAccessibilityTrusted()) return false;

            // Quitting takes two steps: the tell to the app bundle sends quit, then the System
            // Events block presses the Quit button on sheet 1 of the client's window 1.
            var sb = new StringBuilder();
            sb.AppendLine(@"tell application ""/Applications/Cisco/Cisco AnyConnect Secure Mobility Client.app""");
            sb.AppendLine("     quit");
            sb.AppendLine("end tell");
            sb.AppendLine();
            sb.AppendLine("tell application \"System Events\"");
            sb.AppendLine("     tell process \"Cisco AnyConnect Secure Mobility Client\"");
            sb.AppendLine("         click button \"Quit\" of sheet 1 of window 1");
            sb.AppendLine("         delay 1");
            sb.AppendLine("     delay 1");
            sb.AppendLine("     end tell");
            sb.AppendLine("end tell");

            NSDictionary dico;
            var appleScript = new NSAppleScript(sb.ToString());

            // ExecuteAndReturnError fills dico only when the script fails; the entry under
            // FrameworkSymbols.Symbol08 is then logged as the error text.
            var returnvalue = appleScript.ExecuteAndReturnError(out dico);

            if (dico != null)
            {
                var error = dico.ValueForKey(FrameworkSymbols.Symbol08).ToString();
                var ok = Diagnostics2.Dialogs.LogError(error, false);
            }

            // Returns true once the script has run, even if an error was logged above; false comes
            // only from the two checks at the top.
            return true;
        }

        public override string GetDomain(string parameters)
        {
            // Each getter parses the whole XML again and reads one field, and nothing is cached
            // between calls.
            return CiscoAnyConnectVPNConfiguration.FromXml(parameters).Domain;
        }

        public override string GetHost(string parameters)
        {
            return CiscoAnyConnectVPNConfiguration.FromXml(parameters).Host;
        }

        public override string GetPassword(string parameters)
        {
            return CiscoAnyConnectVPNConfiguration.FromXml(parameters).Password;
        }

        public override string GetUserName(string parameters)
        {
            return CiscoAnyConnectVPNConfiguration.FromXml(parameters).UserName;
        }

        /// <summary>
        /// Every path returns null, so callers cannot tell from the result whether the client
        /// connected; failures show up only in the logged dialogs.
        /// </summary>
        public override OpenResult2 Open(string parameters)
        {
            string p = Diagnostics2.RegistryAccess.GetPath(CiscoAnyConnectVPNAddOn.APPLICATION_NAME);
            if (string.IsNullOrEmpty(p) || p.Trim().Length == 0 || p.Contains("AppDelegate.cs"))
            {
                var ok = Diagnostics2.Dialogs.LogError(String.Format(Messages.UnableToFindTheXApplicationMakeSureItSInstalled, CiscoAnyConnectVPNAddOn.APPLICATION_NAME), false);
                return null;
            }

            if (!AppEnvironment.CheckAccessibilityTrusted()) return null;

            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(parameters);

            // Open also depends on the parsed configuration, and a null result from FromXml ends
            // the call before any script is built.
            if (configuration == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            sb.AppendLine(@"tell application ""/Applications/Cisco/Cisco AnyConnect Secure Mobility Client.app""");
            sb.AppendLine("     launch");
            sb.AppendLine("end tell");
            sb.AppendLine();
            sb.AppendLine("     -- we need to wait until the app is fully loaded. You may need to play with time delays to see what works the best");
            sb.AppendLine();
            // These fixed delays give the client time to start and come to the front before the
            // window polling below begins.
            sb.AppendLine("delay 2");
            sb.AppendLine();
            sb.AppendLine("     -- wait until the app to fully load");
            sb.AppendLine("tell application \"System Events\"");
            sb.AppendLine("     set start_time to current date");
            sb.AppendLine("     tell application \"CiscoAnyConnectSecureMobilityClient\" to activate");
            sb.AppendLine("     delay 2");
            sb.AppendLine();
            sb.AppendLine("     -- wait until the window is visible");
            sb.AppendLine("     delay 1");
            sb.AppendLine();
            // Polls every 2 seconds for the host window. AppleScript date subtraction yields
            // seconds, so with ConnectionTimeout 30 the loop stops once more than 30 seconds have
            // passed since start_time. The script then carries on whether or not the window
            // appeared.
            sb.AppendLine("     repeat");
            sb.AppendLine("         if (exists window " + configuration.HostWindowIndex + ") then");
            sb.AppendLine("delay 1");
            sb.AppendLine("         exit repeat");
            sb.AppendLine("     end if");
            sb.AppendLine();
            sb.AppendLine("         set time_now to current date");
            sb.AppendLine("         if time_now - start_time > " + configuration.ConnectionTimeout.ToString() + " then exit repeat");
            sb.AppendLine("         delay 2");
            sb.AppendLine("     end repeat");
            sb.AppendLine();
            sb.AppendLine("     tell process \"Cisco AnyConnect Secure Mobility Client\"");

            // Host is escaped before it goes inside the quoted AppleScript literal, so a quote or
            // backslash in it cannot end the string early.
            sb.AppendLine(@" set value of text field 1 of window " + configuration.HostWindowIndex + @" to """ + EscapeAppleScript(configuration.Host) + @"""");
            sb.AppendLine("         click button \"Connect\" of window " + configuration.HostWindowIndex);
            sb.AppendLine("     end tell");

            sb.AppendLine();
            // When this option is set, the script waits with the same timeout for the window at
            // ConnectAnywayWindowIndex and presses Connect Anyway before looking for the
            // credentials window.
            if (configuration.ConnectAnywayConfirmation)
            {
                sb.AppendLine();
                sb.AppendLine("     set start_time to current date");
                sb.AppendLine();
                sb.AppendLine("     repeat");
                sb.AppendLine("         if (exists window " + configuration.ConnectAnywayWindowIndex + ") then");
                sb.AppendLine("delay 1");
                sb.AppendLine("         exit repeat");
                sb.AppendLine("     end if");
                sb.AppendLine();
                sb.AppendLine("         set time_now to current date");
                sb.AppendLine("         if time_now - start_time > " + configuration.ConnectionTimeout.ToString() + " then exit repeat");
                sb.AppendLine("         delay 2");
                sb.AppendLine("     end repeat");
                sb.AppendLine();
                sb.AppendLine("     tell process \"Cisco AnyConnect Secure Mobility Client\"");
                sb.AppendLine("         click button \"Connect Anyway\" of window " + configuration.ConnectAnywayWindowIndex);
                sb.AppendLine("         delay 1");
                sb.AppendLine("     delay 1");
                sb.AppendLine("     end tell");
            }

            sb.AppendLine();
            // start_time is reset so that each wait gets its own full ConnectionTimeout instead of
            // sharing the time left from the earlier waits.
            sb.AppendLine("     set start_time to current date");
            sb.AppendLine();
            sb.AppendLine("     repeat");
            sb.AppendLine("         if (exists window " + configuration.CredentialsWindowIndex + ") then");
            sb.AppendLine("delay 1");
            sb.AppendLine("         exit repeat");
            sb.AppendLine("     end if");
            sb.AppendLine();
            sb.AppendLine("         set time_now to current date");
            sb.AppendLine("         if time_now - start_time > " + configuration.ConnectionTimeout.ToString() + " then exit repeat");
            sb.AppendLine("         delay 2");
            sb.AppendLine("     end repeat");
            sb.AppendLine();
            sb.AppendLine("     tell process \"Cisco AnyConnect Secure Mobility Client\"");

            // Each credential is typed only when it has a value, leaving the client's own default
            // otherwise. Group goes to combo box 1, user name to text field 1 and password to text
            // field 2 of the credentials window.
            if (!string.IsNullOrEmpty(configuration.Group))
            {
                sb.AppendLine("         click combo box 1 of window " + configuration.CredentialsWindowIndex);
                sb.AppendLine("         delay 1");
                sb.AppendLine("         delay 1");
                sb.AppendLine("set value of  combo box 1 of window " + configuration.CredentialsWindowIndex + " to \"" + EscapeAppleScript(configuration.Group) + "\" ");
                sb.AppendLine("     delay 1");
            }

            sb.AppendLine();
            sb.AppendLine("delay 1");

            if (!string.IsNullOrEmpty(configuration.UserName))
            {
                sb.AppendLine();
                sb.AppendLine("set value of  text field 1 of window " + configuration.CredentialsWindowIndex + " to \"" + EscapeAppleScript(configuration.UserName) + "\"");
                sb.AppendLine("delay 1");
            }

            if (!string.IsNullOrEmpty(configuration.Password))
            {
                sb.AppendLine();
                sb.AppendLine("set value of  text field 2 of window " + configuration.CredentialsWindowIndex + " to \"" + EscapeAppleScript(configuration.Password) + "\"");
                sb.AppendLine("delay 1");
            }

            sb.AppendLine();
            // The final Connect is clicked whether or not any of the fields above were filled.
            sb.AppendLine("         click button \"Connect\" of window " + configuration.CredentialsWindowIndex);
            sb.AppendLine("     end tell");
            sb.AppendLine("end tell");

            NSDictionary dico;
            var appleScript = new NSAppleScript(sb.ToString());

            var returnvalue = appleScript.ExecuteAndReturnError(out dico);

            if (dico != null)
            {
                var error = dico.ValueForKey(FrameworkSymbols.Symbol08).ToString();
                var ok = Diagnostics2.Dialogs.LogError(error, false);
            }

            return null;
        }

        /// <summary>
        /// Each setter parses the XML, changes one field and serializes it again; the returned XML
        /// is the new value and the string passed in stays unchanged.
        /// </summary>
        public override string SetDomain(string parameters, string domain)
        {
            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(parameters);
            configuration.Domain = domain;
            return configuration.ToXml();
        }

        public override string SetHost(string parameters, string host)
        {
            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(parameters);
            configuration.Host = host;
            return configuration.ToXml();
        }

        public override string SetPassword(string parameters, string password)
        {
            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(parameters);
            configuration.Password = password;
            return configuration.ToXml();
        }

        public override string SetUserName(string parameters, string userName)
        {
            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(parameters);
            configuration.UserName = userName;
            return configuration.ToXml();
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Null and empty values come back as they are. Backslashes are doubled before quotes are
        /// escaped, because in the other order the backslash added before each quote would be
        /// doubled too. For example, a"b\c becomes a\"b\\c.
        /// </summary>
        private static string EscapeAppleScript(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #endregion Private Methods
    }
}
