/*
 * Converts connection settings between enum values and the numeric or text codes used for session
 * settings, and inspects the program found at a resolved path. SettingsFilePath builds that path
 * from ExecutableLocator and the connection template's first check file name, and
 * HasSupportedKeychainVersion and ApplicationVersion both read from it. CopyGatewayCredentials
 * looks up another RDP connection by path, prepares it with current credentials and copies its
 * gateway settings onto the given connection. The only mutable state is ClearCredentialsDelay,
 * which stays at -1 until ResetClearCredentialsDelay runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace App
{
    internal static class ClientHelper
    {
        /// <summary>
        /// The value 120 that ResetClearCredentialsDelay copies into ClearCredentialsDelay.
        /// </summary>
        public static readonly int DefaultClearCredentialsDelay = 120;

        /// <summary>
        /// Runs before first use of the class, so ClearCredentialsDelay reads -1, not the 120
        /// default, until ResetClearCredentialsDelay is called.
        /// </summary>
        static ClientHelper()
        {
            ClearCredentialsDelay = -1;
        }

        /// <summary>
        /// Only this class can assign it; the static constructor sets -1 and
        /// ResetClearCredentialsDelay sets the default.
        /// </summary>
        public static int ClearCredentialsDelay { get; private set; }

        public static bool HasSupportedKeychainVersion
        {
            get
            {
                // When no directory exists at SettingsFilePath the check reports false without
                // reading anything.
                if (!Directory.Exists(SettingsFilePath))
                {
                    return false;
                }
                // The file name taken from StringTable is appended directly to SettingsFilePath
                // with no separator added; a missing or unreadable file yields null.
                NSDictionary info = NSDictionary.FromFile(SettingsFilePath + StringTable.DecodeString(925870));
                if (info == null)
                {
                    Diagnostics2.DebugLogger.Log(StringTable.DecodeString(925911));
                    return false;
                }
                NSObject version;
                // The version key comes from StringTable; a missing entry is logged and treated as
                // unsupported.
                if (!info.TryGetValue(new NSString(StringTable.DecodeString(926016)), out version))
                {
                    Diagnostics2.DebugLogger.Log(StringTable.DecodeString(926069));
                    return false;
                }
                // Only the major component counts: a stored 6.0 or 12.3 gives true, 5.9 gives
                // false.
                return Version.Parse(version.ToString()).Major >= 6;
            }
        }

        public static string SettingsFilePath
        {
            get
            {
                // Recomputed on every read, so each caller gets the current ExecutableLocator
                // result; CheckFileNames needs at least one entry or the indexing throws.
                return Path.Combine(ExecutableLocator.ResolveExecutablePath(AzureStorageConnectionInfo.ConnectionTemplate.Name, true, true, false), AzureStorageConnectionInfo.ConnectionTemplate.CheckFileNames[0]);
            }
        }

        public static string ApplicationVersion
        {
            get
            {
                // Returns an empty string, not null, when no file exists at the path; otherwise
                // the file's ProductVersion, which can itself be null.
                if (!File.Exists(SettingsFilePath))
                {
                    return string.Empty;
                }
                return FileVersionInfo.GetVersionInfo(SettingsFilePath).ProductVersion;
            }
        }

        public static string ApplyPathPrefix(string path)
        {
            // Null and empty inputs come back as they are; anything else is normalized by
            // PathJoiner and prefixed with text from StringTable.
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return StringTable.DecodeString(926168) + PathJoiner.Normalize(path);
        }

        public static void ResetClearCredentialsDelay()
        {
            ClearCredentialsDelay = DefaultClearCredentialsDelay;
        }

        /// <summary>
        /// Codes 1 and 2 map to their levels; 0 and any other value, e.g. 7, fall back to
        /// DoNotAuthentificate, which ToAuthentificationCode turns into 0.
        /// </summary>
        public static AuthentificationLevel ToAuthentificationLevel(uint value)
        {
            if (value == 1)
            {
                return AuthentificationLevel.AuthentificateUnlessTryingToAuthenticate;
            }
            if (value == 2)
            {
                return AuthentificationLevel.DoNotUseUnlessAuthentication;
            }
            return AuthentificationLevel.DoNotAuthentificate;
        }

        /// <summary>
        /// Text form of ToAuthentificationCode, e.g. DoNotUseUnlessAuthentication becomes "2".
        /// </summary>
        public static string ToAuthentificationLevelText(AuthentificationLevel value)
        {
            return ((ClientHelper.ToAuthentificationCode(value)).ToString());
        }

        /// <summary>
        /// Inverse of ToAuthentificationLevel for the three named levels; any other enum value
        /// gives 0.
        /// </summary>
        public static uint ToAuthentificationCode(AuthentificationLevel value)
        {
            switch (value)
            {
                case AuthentificationLevel.DoNotAuthentificate:
                    return 0;
                case AuthentificationLevel.AuthentificateUnlessTryingToAuthenticate:
                    return 1;
                case AuthentificationLevel.DoNotUseUnlessAuthentication:
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// Only DefaultBoolean.True produces the StringTable text; every other value produces "0".
        /// </summary>
        public static string DefaultBooleanToText(DefaultBoolean value)
        {
            return (value == DefaultBoolean.True) ? StringTable.DecodeString(23802) : "0";
        }

        /// <summary>
        /// Uses the same StringTable entry as DefaultBooleanToText for true, so both write
        /// identical text for a true setting.
        /// </summary>
        public static string BoolToText(bool value)
        {
            return value ? StringTable.DecodeString(23802) : "0";
        }

        /// <summary>
        /// Maps colour counts to bits per pixel, e.g. ScreenColor._65535 gives 16; any value not
        /// listed falls back to 24.
        /// </summary>
        public static int ScreenColorToBitDepth(ScreenColor value)
        {
            switch (value)
            {
                case ScreenColor._256:
                    return 8;
                case ScreenColor._32767:
                    return 15;
                case ScreenColor._65535:
                    return 16;
                case ScreenColor._16777215:
                    return 24;
                case ScreenColor._4294967295:
                    return 32;
            }
            return 24;
        }

        public static string ScreenColorToBitDepthText(ScreenColor value)
        {
            return ((ClientHelper.ScreenColorToBitDepth(value)).ToString());
        }

        /// <summary>
        /// These overloads cast the enum directly, so the result is the member's underlying number
        /// and changes if the enum is renumbered.
        /// </summary>
        public static int ConvertToInt(RDPNetworkConnectionType value)
        {
            return (int)value;
        }

        public static int ConvertToInt(RDPGatewayCredentialsSource value)
        {
            return (int)value;
        }

        public static int ConvertToInt(RDPGatewayUsageMethod value)
        {
            return (int)value;
        }

        public static int ConvertToInt(RDPVideoPlaybackMode value)
        {
            return (int)value;
        }

        public static int ConvertToInt(RDPGatewayProfileUsageMethod value)
        {
            return (int)value;
        }

        /// <summary>
        /// Cases are not in numeric order: Local is 0, RemoteSession 1, OnRemoteSession 2, and any
        /// other value also yields 2.
        /// </summary>
        public static int KeyboardHookToCode(KeyboardHook value)
        {
            switch (value)
            {
                case KeyboardHook.OnRemoteSession:
                    return 2;
                case KeyboardHook.Local:
                    return 0;
                case KeyboardHook.RemoteSession:
                    return 1;
            }
            return 2;
        }

        public static string KeyboardHookToText(KeyboardHook value)
        {
            return ((ClientHelper.KeyboardHookToCode(value)).ToString());
        }

        /// <summary>
        /// Row values are filled by position: the first column gets the layout ID as hex, "Code"
        /// gets the display name and "Name" gets the culture name.
        /// </summary>
        public static DataTableCopy BuildCultureTable()
        {
            DataTableCopy data = new DataTableCopy();
            data.Columns.Add(StringTable.DecodeString(926185), typeof(string));
            data.Columns.Add("Code", typeof(string));
            data.Columns.Add("Name", typeof(string));
            foreach (System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures))
            {
                // X8 already gives eight uppercase hex digits for any int, so padding keeps that
                // width; a layout ID of 1033 becomes 00000409. Cultures sharing an ID produce
                // separate rows with the same first value.
                data.Rows.Add(new object[] { culture.KeyboardLayoutId.ToString("X8").PadLeft(8, "0".ToCharArray()[0]), culture.DisplayName, culture.Name });
            }
            return data;
        }

        /// <summary>
        /// Expects the hex text built by BuildCultureTable; the comparison is case-sensitive, so
        /// "0000040c" never matches "0000040C". The first culture in GetCultures order wins; empty
        /// input or no match gives the invariant culture's ID.
        /// </summary>
        public static int FindKeyboardLayoutId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return System.Globalization.CultureInfo.InvariantCulture.KeyboardLayoutId;
            }
            foreach (System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures))
            {
                if (culture.KeyboardLayoutId.ToString("X8").PadLeft(8, "0".ToCharArray()[0]) == name)
                {
                    return culture.KeyboardLayoutId;
                }
            }
            return System.Globalization.CultureInfo.InvariantCulture.KeyboardLayoutId;
        }

        /// <summary>
        /// Same matching as FindKeyboardLayoutId, but returns the first match's display name, or
        /// LabelSource.lblDefault for empty input or no match.
        /// </summary>
        public static string FindKeyboardLayoutName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return LabelSource.lblDefault;
            }
            foreach (System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures))
            {
                if (culture.KeyboardLayoutId.ToString("X8").PadLeft(8, "0".ToCharArray()[0]) == name)
                {
                    return culture.DisplayName;
                }
            }
            return LabelSource.lblDefault;
        }

        public static string GetEmptyText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Codes 1 and 2 select the two named hooks; 0 and any other value, e.g. -1, give
        /// BringToThisComputer, which SoundHookToCode turns back into 0.
        /// </summary>
        public static SoundHook ToSoundHook(int value)
        {
            if (value == 1)
            {
                return SoundHook.AlwaysPlaySoundOnLocalComputer;
            }
            if (value == 2)
            {
                return SoundHook.LeaveAtRemoteComputer;
            }
            return SoundHook.BringToThisComputer;
        }

        public static int SoundHookToCode(SoundHook value)
        {
            switch (value)
            {
                case SoundHook.BringToThisComputer:
                    return 0;
                case SoundHook.AlwaysPlaySoundOnLocalComputer:
                    return 1;
                case SoundHook.LeaveAtRemoteComputer:
                    return 2;
            }
            return 0;
        }

        public static string SoundHookToText(SoundHook value)
        {
            return ((ClientHelper.SoundHookToCode(value)).ToString());
        }

        /// <summary>
        /// Reads the window position text from the connection's RDP settings; connection.RDP must
        /// be non-null.
        /// </summary>
        public static string GetWindowPosition(Connection connection, OpenConnectionMode mode)
        {
            return connection.RDP.Winposstr;
        }

        /// <summary>
        /// Fill some RDP gateway properties:
        /// GatewayCredentialsSource,GatewayDomain,GatewayHostname,GatewayPassword,GatewayUsageMethod,GatewayUserName
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="originalLocationPath"></param>
        public static void CopyGatewayCredentials(Connection connection, string originalLocationPath)
        {
            // Nothing is copied when no source path is given or the target has no RDP settings.
            if (string.IsNullOrEmpty(originalLocationPath) || connection.RDP == null)
            {
                return;
            }
            Connection sessionTmp = ConnectionService2.FindConnection(originalLocationPath);
            // Only an RDP-configured connection found at the path serves as source; any other type
            // or a failed lookup leaves the target unchanged.
            if (sessionTmp == null || sessionTmp.ConnectionType != ConnectionType.RDPConfigured)
            {
                return;
            }
            // The values copied below come from the connection PrepareConnection returns, not from
            // the one found by path.
            sessionTmp = Diagnostics2.ConnectionService.PrepareConnection(sessionTmp, true, false, false, true, true, CredentialResolveMode.GetCurrentCredential);
            connection.RDP.GatewayCredentialConnectionID = sessionTmp.RDP.GatewayCredentialConnectionID;
            connection.RDP.GatewayCredentialsSource = sessionTmp.RDP.GatewayCredentialsSource;
            connection.RDP.GatewayDomain = sessionTmp.RDP.GatewayDomain;
            connection.RDP.GatewayHostname = sessionTmp.RDP.GatewayHostname;
            connection.RDP.GatewayPassword = sessionTmp.RDP.GatewayPassword;
            connection.RDP.GatewayPersonalConnectionID = sessionTmp.RDP.GatewayPersonalConnectionID;
            connection.RDP.GatewayProfileUsageMethod = sessionTmp.RDP.GatewayProfileUsageMethod;
            connection.RDP.GatewayUsageMethod = sessionTmp.RDP.GatewayUsageMethod;
            connection.RDP.GatewayUserName = sessionTmp.RDP.GatewayUserName;
            connection.RDP.PingForGateway = sessionTmp.RDP.PingForGateway;
            // The gateway fields above are always overwritten, but these three merge: a true
            // UseRedirectionServerName on the target is kept, and LoadBalanceInfo and WorkspaceId
            // come from the source only when the target's are null or empty.
            if (!connection.RDP.UseRedirectionServerName)
            {
                connection.RDP.UseRedirectionServerName = sessionTmp.RDP.UseRedirectionServerName;
            }
            if (string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
            {
                connection.RDP.LoadBalanceInfo = sessionTmp.RDP.LoadBalanceInfo;
            }
            if (string.IsNullOrEmpty(connection.RDP.WorkspaceId))
            {
                connection.RDP.WorkspaceId = sessionTmp.RDP.WorkspaceId;
            }
        }

        /// <summary>
        /// RDPClientSpec._6_1 maps to v7 and _6_2 to v8; every other spec falls back to v6.
        /// </summary>
        public static Core.ClientSpec ToClientSpec(RDPClientSpec spec)
        {
            switch (spec)
            {
                case RDPClientSpec._6_1:
                    return Core.ClientSpec.v7;
                case RDPClientSpec._6_2:
                    return Core.ClientSpec.v8;
            }
            return Core.ClientSpec.v6;
        }

        public sealed class ServerCredential
        {
            public ServerCredential()
            {
            }
            public string ServerName { get; set; }

            public string UserName { get; set; }
        }

    }
}
