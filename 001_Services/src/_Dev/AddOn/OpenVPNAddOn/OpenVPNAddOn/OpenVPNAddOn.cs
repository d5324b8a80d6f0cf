/*
 * Opens OpenVPN connections on macOS by driving the Tunnelblick app rather than running OpenVPN
 * itself. Each method receives its connection settings as an XML string and parses it with
 * OpenVPNConfiguration.FromXml. The credential setters return re-serialized XML instead of keeping
 * state. Open exports the settings into a .tblk bundle, copies it to Tunnelblick's per-user
 * folder, quits Tunnelblick, edits its preference plist and then asks it to connect. The
 * authorization dialogs that follow are answered by a generated AppleScript that fills
 * SecurityAgent fields and clicks Continue, so each secret is escaped before it is placed in
 * script text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using App;
using Foundation;
using RemoteDesktopManager.AddOn.Interface;
using RemoteDesktopManager.DataStructure.InOut;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
    /// <summary>
    /// Holds no state apart from the two fixed Tunnelblick paths; every override re-parses the
    /// parameters string it is given, so callers may invoke them in any order.
    /// </summary>
    public class OpenVPNAddOn : BaseVPNAddOn3
    {
        /// <summary>
        /// Folder where Open writes the exported .tblk bundle; $HOME is expanded once per instance
        /// when the field is initialised.
        /// </summary>
        private readonly string configurationsDirectoryPath = FrameworkExtensions.ExpandHomePath("$HOME/Library/Application Support/Tunnelblick/Configurations");
        /// <summary>
        /// Tunnelblick's preference plist, read and rewritten by SkipWarningAboutDownroot; a
        /// missing file is treated as an empty dictionary.
        /// </summary>
        private readonly string preferencesPath = FrameworkExtensions.ExpandHomePath("$HOME/Library/Preferences/net.tunnelblick.tunnelblick.plist");

        public OpenVPNAddOn()
        {

        }

        /// <summary>
        /// Holds the same text as the Guid returned by AddOnID and as the literal passed to every
        /// Encrypt and Decrypt call in this class.
        /// </summary>
        public static string ADDON_ID = "3ebd21c9-9109-4149-a6f2-746a12339862";
        private static string APPLICATION_EXECUTABLE = "Tunnelblick.app";
        private static string APPLICATION_NAME = "Tunnelblick";
        private static string DEFAULT_PATH = "$LIBRARY_PATH:$HOME/Library/Application Support";

        public override string AddOnDescription => "This addon connects to OpenVPN servers by invoking the Tunnelblick application.";

        public override Guid AddOnID => new Guid("3ebd21c9-9109-4149-a6f2-746a12339862");

        /// <summary>
        /// Reports the version of the assembly that contains this class, formatted by
        /// Version.ToString.
        /// </summary>
        public override string AddOnVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override ImageResource LargeImage => ImageLoader.LoadImage(ImageKey.OpenVPNLarge);

        public override string Name => "OpenVPN add-on";

        public override ImageResource SmallImage => ImageLoader.LoadImage(ImageKey.OpenVPNSmall);

        public override bool SupportCredentials => true;

        public override bool Close(string vpnName, string parameters)
        {
            return true;
        }

        /// <summary>
        /// Exposes the HideConnectStatus flag of the parsed XML without any other processing.
        /// </summary>
        public bool GetHideConnectStatus(string parameter)
        {
            var config = OpenVPNConfiguration.FromXml(parameter);
            return config.HideConnectStatus;
        }

        /// <summary>
        /// The configuration name serves as the host, and Open also builds the Tunnelblick
        /// configuration name from it.
        /// </summary>
        public override string GetHost(string parameters)
        {
            var config = OpenVPNConfiguration.FromXml(parameters);
            return config.Name;
        }

        /// <summary>
        /// Returns null when the user chose not to store credentials, even if an encrypted password
        /// is present; otherwise it decrypts with the same key string SetPassword encrypts with, so
        /// the two must stay in step.
        /// </summary>
        public override string GetPassword(string parameters)
        {
            var config = OpenVPNConfiguration.FromXml(parameters);

            if (!config.AuthStoreCredentials)
                return null;

            return Diagnostics2.Cryptography.Decrypt(config.AuthPasswordEncrypted, "3ebd21c9-9109-4149-a6f2-746a12339862");
        }

        /// <summary>
        /// Follows the same rule as GetPassword: the stored user name is withheld whenever
        /// AuthStoreCredentials is false.
        /// </summary>
        public override string GetUserName(string parameters)
        {
            var config = OpenVPNConfiguration.FromXml(parameters);

            if (!config.AuthStoreCredentials)
                return null;


            return config.AuthUserName;
        }

        /// <summary>
        /// Returns null on every path here, both after a failed precondition and after the
        /// connection steps, so callers never get a result object from this add-on.
        /// </summary>
        public override OpenResult2 Open(string parameters)
        {
            var applicationPath = Diagnostics2.RegistryAccess.GetApplicationPath(APPLICATION_NAME);

            // A path that is empty, contains only whitespace, or contains the text "is damaged"
            // counts as not installed; the error is logged and nothing is written to disk.
            if (string.IsNullOrEmpty(applicationPath) || applicationPath.Trim().Length == 0 || applicationPath.Contains("is damaged"))
            {
                var message = Diagnostics2.Dialogs.LogError(string.Format(Messages.UnableToFindTheXApplicationMakeSureItSInstalled, APPLICATION_NAME), false);
                return null;
            }

            // This check runs before any file is written, so a refusal leaves no bundle or
            // preference changes behind.
            if (!AppEnvironment.CheckAccessibilityTrusted())
                return null;

            var configuration = OpenVPNConfiguration.FromXml(parameters);
            // For a configuration Name "Office" this gives "azw-Office", and the bundle folder
            // becomes "azw-Office.tblk".
            var configurationName = $"azw-{configuration.Name}";
            var configurationFolderName = $"{configurationName}.tblk";
            // The bundle is exported into its Contents/Resources subfolder, so the bundle root
            // sits two levels above this path.
            var configurationFilePath = Path.Combine(this.configurationsDirectoryPath, configurationFolderName, "Contents", "Resources");
            var exportResult = OpenVPNHelper.Export(configuration, configurationFilePath, false);

            NSError error;
            // Copies the whole bundle, not just Resources, into the shared Tunnelblick Users
            // folder named after the current identity.
            bool success = NSFileManager.DefaultManager.Copy(Path.Combine(this.configurationsDirectoryPath, configurationFolderName), Path.Combine($"/Library/Application Support/Tunnelblick/Users/{WindowsIdentity.GetCurrent().Name}", configurationFolderName), out error);

            // Tunnelblick is quit before its plist is edited, so the edit happens while it is not
            // running; the connect command below then starts it again.
            this.QuitTunnelblick();

            this.SkipWarningAboutDownroot(configurationName, true);

            // The count is sampled before connecting, so it includes only SecurityAgent windows
            // that are already open; it is 0 if the script fails.
            var securityAgentWindowsCount = this.GetSecurityAgentWindowsCount();

            this.ConnectTunnelblick(configurationName);

            // The arguments are, in order, the admin password, the auth user name, the decrypted
            // auth password and the decrypted private key passphrase. Both secrets are decrypted
            // even when AuthStoreCredentials is false, unlike in GetPassword.
            this.HandleConnectionSteps("<ADMIN_PASSWORD>", configuration.AuthUserName, Diagnostics2.Cryptography.Decrypt(configuration.AuthPasswordEncrypted, "3ebd21c9-9109-4149-a6f2-746a12339862"), Diagnostics2.Cryptography.Decrypt(configuration.KeyPasswordEncrypted, "3ebd21c9-9109-4149-a6f2-746a12339862"), securityAgentWindowsCount);

            return null;
        }

        /// <summary>
        /// Stored state is not modified; the caller must keep the returned XML, in which the
        /// password is encrypted with the class's fixed key string.
        /// </summary>
        public override string SetPassword(string parameters, string password)
        {
            var config = OpenVPNConfiguration.FromXml(parameters);
            config.AuthPasswordEncrypted = Diagnostics2.Cryptography.Encrypt(password, "3ebd21c9-9109-4149-a6f2-746a12339862");

            return config.ToXml();
        }

        /// <summary>
        /// Returns the updated XML with the user name stored as plain text, unlike the password.
        /// </summary>
        public override string SetUserName(string parameters, string userName)
        {
            var config = OpenVPNConfiguration.FromXml(parameters);
            config.AuthUserName = userName;

            return config.ToXml();
        }

        /// <summary>
        /// Backslashes are escaped before quotes, so the backslashes added for quotes are not
        /// doubled: a"b\ becomes a\"b\\. Null stays null, which C# interpolation then renders as an
        /// empty string.
        /// </summary>
        private static string EscapeAppleScriptText(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Asks Tunnelblick to quit only if it is running, then polls System Events without delay
        /// until the process is gone or no longer visible; if neither happens, the script does not
        /// return.
        /// </summary>
        private void QuitTunnelblick()
        {
            var script = new StringBuilder();

            script.AppendLine(@"tell application ""System Events""");
            script.AppendLine(@"	if exists process ""Tunnelblick"" then");
            script.AppendLine(@"		tell application ""Tunnelblick"" to quit");

            script.AppendLine(@"		set continueWaiting to true");

            script.AppendLine(@"		repeat while continueWaiting");
            script.AppendLine(@"			tell application ""System Events""");
            script.AppendLine(@"				if not (exists process ""Tunnelblick"") or not (visible of process ""Tunnelblick"") then");
            script.AppendLine(@"					set continueWaiting to false");
            script.AppendLine(@"				end if");
            script.AppendLine(@"			end tell");
            script.AppendLine(@"		end repeat");
            script.AppendLine(@"	end if");
            script.AppendLine(@"end tell");

            NSDictionary errorInfo;

            NSAppleScript appleScript = new NSAppleScript(script.ToString());
            NSAppleEventDescriptor response = appleScript.ExecuteAndReturnError(out errorInfo);
        }

        /// <summary>
        /// Sends a single connect command for the named configuration; the name is escaped because
        /// it is placed inside an AppleScript string literal.
        /// </summary>
        private void ConnectTunnelblick(string configurationName)
        {
            NSDictionary errorInfo;

            NSAppleScript appleScript = new NSAppleScript($@"tell application ""Tunnelblick"" to connect ""{EscapeAppleScriptText(configurationName)}""");
            NSAppleEventDescriptor response = appleScript.ExecuteAndReturnError(out errorInfo);
        }

        /// <summary>
        /// Builds one AppleScript that walks through the dialogs in order: clicking Continue on
        /// SecurityAgent windows, closing System Preferences, filling user name and password,
        /// filling the admin password, quitting Tunnelblick five times, entering the key
        /// passphrase, and then waiting until SecurityAgent exits. Each field is filled only if it
        /// exists, so configurations without one of these prompts skip that step.
        /// </summary>
        private void HandleConnectionSteps(string adminPassword, string username, string password, string passphrase, int securityAgentWindowsCount)
        {
            var script = new StringBuilder();
            // The count is interpolated twice, as the loop bound and as the window index, so with
            // 2 windows the loop clicks Continue on window 2 twice.
            script.AppendLine($@"set repeatCount to {securityAgentWindowsCount}");
            script.AppendLine($@"repeat while repeatCount > 0");
            script.AppendLine($@"	tell application ""SecurityAgent"" to click button ""Continue"" of window {securityAgentWindowsCount} of application process ""SecurityAgent""");
            script.AppendLine($@"	set repeatCount to repeatCount - 1");
            script.AppendLine($@"end repeat");
            script.AppendLine(@"delay 0.25");
            script.AppendLine();
            script.AppendLine(@"tell application ""System Events""");
            // System Preferences is quit and then polled without delay until its process
            // disappears, before any SecurityAgent field is touched.
            script.AppendLine(@"	if exists process ""System Preferences"" then");
            script.AppendLine(@"		tell application ""System Preferences"" to quit");
            script.AppendLine();
            script.AppendLine(@"		repeat while exists process ""System Preferences""");
            script.AppendLine(@"		end repeat");
            script.AppendLine(@"	end if");
            script.AppendLine(@"end tell");
            script.AppendLine(@"delay 0.25");

            // This section checks whether the SecurityAgent requests a username and a password, also asking for an admin password. Some VPN configurations won't require a username and a password, only the admin password
            script.AppendLine(@"tell application ""System Events""");
            script.AppendLine(@"	if exists process ""SecurityAgent"" then");
            script.AppendLine(@"		tell application ""System Events"" to tell process ""SecurityAgent""");
            script.AppendLine(@"			if exists (text field 2 of window 1 whose attribute ""AXDescription"" is ""name"") then");
            script.AppendLine($@"				set value of text field 2 of window 1 whose attribute ""AXDescription"" is ""name"" to ""{EscapeAppleScriptText(username)}""");
            script.AppendLine(@"			end if");
            script.AppendLine();
            script.AppendLine(@"			if exists (secure text field 2 of window 1 whose attribute ""AXDescription"" is ""password"") then");
            script.AppendLine($@"				set value of secure text field 2 of window 1 whose attribute ""AXDescription"" is ""password"" to ""{EscapeAppleScriptText(password)}""");
            script.AppendLine(@"			end if");
            script.AppendLine(@"			delay 0.25");
            script.AppendLine(@"		end tell");
            script.AppendLine(@"	end if");
            script.AppendLine(@"");
            script.AppendLine(@"	tell process ""SecurityAgent"" to click button ""Continue"" of window 1");
            // This section may seem useless, but it analyzes the reactions of the VPN configurations after the username and password are sent. Continue button can be a little jumpy, so simply adding delays on the main script will not resolve this
            script.AppendLine(@"	repeat until exists process ""SecurityAgent""");
            script.AppendLine(@"	end repeat");
            script.AppendLine(@"");
            script.AppendLine(@"	repeat until exists process ""SecurityAgent""");
            script.AppendLine(@"		delay 0.25");
            script.AppendLine(@"	end repeat");
            script.AppendLine(@"");
            // The admin password goes into secure text field 3 of the same window, and that field
            // is filled and Continue clicked only when the field exists.
            script.AppendLine(@"	if exists process ""SecurityAgent"" then");
            script.AppendLine(@"		tell application ""System Events"" to tell process ""SecurityAgent""");
            script.AppendLine(@"			if exists (secure text field 3 of window 1 whose attribute ""AXDescription"" is ""admin password"") then");
            script.AppendLine($@"				set value of secure text field 3 of window 1 whose attribute ""AXDescription"" is ""admin password"" to ""{EscapeAppleScriptText(adminPassword)}""");
            script.AppendLine(@"				click button ""Continue"" of window 1");
            script.AppendLine(@"			end if");
            script.AppendLine(@"		end tell");
            script.AppendLine(@"	end if");
            script.AppendLine(@"end tell");
            script.AppendLine();
            script.AppendLine(@"delay 0.25");
            script.AppendLine();
            // Runs five rounds of quit-then-wait; each round polls until Tunnelblick is gone or
            // hidden before the counter is decremented.
            script.AppendLine(@"set repeatCount to 5");
            script.AppendLine(@"repeat while repeatCount > 0");
            script.AppendLine(@"	tell application ""Tunnelblick"" to quit");

            script.AppendLine(@"	set continueWaiting to true");

            script.AppendLine($@"	repeat while continueWaiting");
            script.AppendLine(@"		tell application ""System Events""");
            script.AppendLine(@"			if not (exists process ""Tunnelblick"") or not (visible of process ""Tunnelblick"") then");
            script.AppendLine(@"				set continueWaiting to false");
            script.AppendLine(@"			end if");
            script.AppendLine(@"		end tell");
            script.AppendLine(@"	end repeat");
            script.AppendLine();
            script.AppendLine(@"	set repeatCount to repeatCount - 1");
            script.AppendLine(@"end repeat");
            script.AppendLine();
            // The private key passphrase goes into the field described as "password box".
            // Afterwards the script blocks until the SecurityAgent process has exited, so the C#
            // call returns only then.
            script.AppendLine(@"tell application ""System Events""");
            script.AppendLine(@"	if exists process ""SecurityAgent"" then");
            script.AppendLine(@"		tell application ""System Events"" to tell process ""SecurityAgent""");
            script.AppendLine(@"			if exists (secure text field 1 of window 1 whose attribute ""AXDescription"" is ""password box"") then");
            script.AppendLine($@"				set value of secure text field 1 of window 1 whose attribute ""AXDescription"" is ""password box"" to ""{EscapeAppleScriptText(passphrase)}""");
            script.AppendLine(@"				delay 0.25");
            script.AppendLine(@"				click button ""Continue"" of window 1");
            script.AppendLine(@"			end if");
            script.AppendLine(@"		end tell");
            script.AppendLine(@"	end if");
            script.AppendLine(@"");
            script.AppendLine(@"	repeat while exists process ""SecurityAgent""");
            script.AppendLine(@"	end repeat");
            script.AppendLine(@"end tell");

            NSDictionary errorInfo;

            NSAppleScript appleScript = new NSAppleScript(script.ToString());
            NSAppleEventDescriptor response = appleScript.ExecuteAndReturnError(out errorInfo);
        }

        /// <summary>
        /// Counts SecurityAgent windows through AppleScript; any script error yields 0, in which
        /// case the first loop in HandleConnectionSteps clicks nothing.
        /// </summary>
        private int GetSecurityAgentWindowsCount()
        {
            var countScript = new StringBuilder();
            countScript.AppendLine(@"tell application ""System Events""");
            countScript.AppendLine(@"	tell application ""SecurityAgent""");
            countScript.AppendLine(@"		count windows");
            countScript.AppendLine(@"	end tell");
            countScript.AppendLine(@"end tell");

            NSDictionary errorInfo;

            NSAppleScript appleScript = new NSAppleScript(countScript.ToString());
            NSAppleEventDescriptor response = appleScript.ExecuteAndReturnError(out errorInfo);

            if (errorInfo == null)
                return response.Int32Value;
            else
                return 0;
        }

        /// <summary>
        /// Sets two per-configuration flags in Tunnelblick's plist: the skip-warning key is always
        /// true, and the down-root key takes the argument, which Open passes as true. Existing keys
        /// are overwritten and missing ones added, so repeated calls leave one entry each. The
        /// whole dictionary is then written back atomically, so other preferences loaded from the
        /// file are kept.
        /// </summary>
        private void SkipWarningAboutDownroot(string configurationName, bool useDownRootPlugin)
        {
            // If UseDownRootPlugin is YES, Tunnelblick will not show a warning dialog about the files downroot plugin after the connection with the server has been established
            var configurationKey = new NSString($"-skipWarningAboutCustomOpenvpnRootNotSecured-{configurationName}");
            var useDownRootPluginKey = new NSString($"-UseDownRootPlugin-{configurationName}");

            NSMutableDictionary preferences;
            if (File.Exists(this.preferencesPath))
            {
                preferences = new NSMutableDictionary(this.preferencesPath);
            }
            else
            {
                preferences = new NSMutableDictionary();
            }
            if (preferences.ContainsKey(configurationKey))
                preferences.SetValueForKey(NSNumber.FromBoolean(true), configurationKey);
            else
                preferences.Add(configurationKey, NSNumber.FromBoolean(true));

            if (preferences.ContainsKey(useDownRootPluginKey))
                preferences.SetValueForKey(NSNumber.FromBoolean(useDownRootPlugin), useDownRootPluginKey);
            else
                preferences.Add(useDownRootPluginKey, NSNumber.FromBoolean(useDownRootPlugin));

            // <key>-skipWarningAboutCustomOpenvpnRootNotSecured-[connection name]</key>
            // <key>-UseDownRootPlugin-[connection name]</key>
            var success = preferences.WriteToFile(this.preferencesPath, true);
        }

        /// <summary>
        /// Maps the credential type to a parameters object: UserPass sends the auth user name and
        /// decrypted password, and Pem sends an empty user name and the decrypted key password.
        /// Both carry SendCredentialsTimeout, and any other type passes a default-constructed
        /// object to SendCredentials.
        /// </summary>
        private void SendKeys(OpenVPNConfiguration configuration, OpenVPNCredentialTypes type)
        {
            var parameters = new OpenVPNCredentialsParameters();

            switch (type)
            {
                case OpenVPNCredentialTypes.UserPass:
                    parameters.UserName = configuration.AuthUserName;
                    parameters.Password = Diagnostics2.Cryptography.Decrypt(configuration.AuthPasswordEncrypted, "3ebd21c9-9109-4149-a6f2-746a12339862");
                    parameters.Timeout = configuration.SendCredentialsTimeout;
                    parameters.Type = OpenVPNCredentialTypes.UserPass;
                    break;

                case OpenVPNCredentialTypes.Pem:
                    parameters.UserName = string.Empty;
                    parameters.Password = Diagnostics2.Cryptography.Decrypt(configuration.KeyPasswordEncrypted, "3ebd21c9-9109-4149-a6f2-746a12339862");
                    parameters.Timeout = configuration.SendCredentialsTimeout;
                    parameters.Type = OpenVPNCredentialTypes.Pem;
                    break;
            }

            OpenVPNHelper.SendCredentials(configuration, parameters);
        }
    }
}
