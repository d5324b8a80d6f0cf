/*
 * Gives one object through which the application's option settings are read and written, passing
 * each call through to OptionManager and keeping no copy of its own. Most properties use
 * OptionManager.CurrentOption. HttpBrowserLinkerApplicationKey, SelectHostByOptionMac and
 * Extension use OptionManager.CurrentOptionExtension instead, and DisplayName comes from the
 * string table. Setters only change the current option object; Flush calls
 * OptionManager.ApplyRuntimeSettings and Save calls OptionManager.SaveOptions, and callers must
 * invoke these themselves after setting values. Because nothing is cached, an instance created
 * early still sees a CurrentOption that OptionManager later replaces.
 */
using System;
using System.Security.Cryptography;
using System.Net.Sockets;


using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Logger;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Cloud;
namespace App
{
    /// <summary>
    /// Declares no fields, so every instance shares the single state held by OptionManager and any
    /// number of them behave the same. Settings that are read-only here can still be changed
    /// through Store or Extension.
    /// </summary>
    public sealed class OptionsFacade : BaseOptions, IConnectionType
    {
        /// <summary>
        /// This constructor reads no option state; OptionManager is looked up again on each member
        /// access.
        /// </summary>
        public OptionsFacade()
        {
        }

        /// <summary>
        /// Like the other getter-only properties, it returns the value at the moment of the call,
        /// so a caller that keeps the result will not see later changes.
        /// </summary>
        public bool AllowTabArrangement
        {
            get
            {
                return OptionManager.CurrentOption.AllowTabArrangement;
            }
        }

        public bool AllowTabUndocking
        {
            get
            {
                return OptionManager.CurrentOption.AllowTabUndocking;
            }
        }

        public bool CheckForUpdateIncludeBeta
        {
            get
            {
                return OptionManager.CurrentOption.CheckForUpdateIncludeBeta;
            }
        }

        /// <summary>
        /// Gets the check for update type.
        /// </summary>
        /// <value>The check for update type.</value>
        public Daldevel.RemoteDesktopManager.AutoUpdateType CheckForUpdateType
        {
            get
            {
                return OptionManager.CurrentOption.CheckForUpdateType;
            }
        }

        public int CommandLineCodePage
        {
            get
            {
                return OptionManager.CurrentOption.CommandLineCodePage;
            }
        }

        /// <summary>
        /// Neither accessor does a null check or validation in this class; any rule on the IDs lies
        /// in the option property it forwards to.
        /// </summary>
        public String[] ConnectionStatusReportSelectedStatusIDs
        {
            get
            {
                return OptionManager.CurrentOption.ConnectionStatusReportSelectedStatusIDs;
            }
            set
            {
                OptionManager.CurrentOption.ConnectionStatusReportSelectedStatusIDs = value;
            }
        }

        public ConnectionMergeOptions CopyOptionParameters
        {
            get
            {
                return OptionManager.CurrentOption.CopyOptionParameters;
            }
            // Writes straight into CurrentOption. Nothing here applies or stores the change; that
            // waits for Flush or Save.
            set
            {
                OptionManager.CurrentOption.CopyOptionParameters = value;
            }
        }

        public bool CopyOptionResolveVariables
        {
            get
            {
                return OptionManager.CurrentOption.CopyOptionResolveVariables;
            }
            set
            {
                OptionManager.CurrentOption.CopyOptionResolveVariables = value;
            }
        }

        public Daldevel.RemoteDesktopManager.FtpApplication DefaultFtpApplication
        {
            get
            {
                return OptionManager.CurrentOption.DefaultFtpApplication;
            }
        }

        public WebBrowserApplication DefaultLogMeInApplication
        {
            get
            {
                return OptionManager.CurrentOption.DefaultLogMeInApplication;
            }
        }

        public bool DefaultOpenEmbedded
        {
            get
            {
                return OptionManager.CurrentOption.DefaultOpenEmbedded;
            }
        }

        public Daldevel.RemoteDesktopManager.VNCType DefaultVNCApplication
        {
            get
            {
                return OptionManager.CurrentOption.DefaultVNCApplication;
            }
        }

        public Daldevel.RemoteDesktopManager.VNCSelectDisplayMode DefaultVNCSelectDisplayMode
        {
            get
            {
                return OptionManager.CurrentOption.DefaultVNCSelectDisplayMode;
            }
        }

        public WebBrowserApplication DefaultWebBrowserApplication
        {
            get
            {
                return OptionManager.CurrentOption.DefaultWebBrowserApplication;
            }
        }

        public Boolean DisableAppleScript
        {
            get
            {
                return OptionManager.CurrentOption.DisableAppleScript;
            }
        }

        public Boolean DisableExecuteTypingMacroBalloon
        {
            get
            {
                return OptionManager.CurrentOption.DisableExecuteTypingMacroBalloon;
            }
        }

        public bool DisableFooterMac
        {
            get
            {
                return OptionManager.CurrentOption.DisableFooterMac;
            }
        }

        public bool DisableMultiThreadLoading
        {
            get
            {
                return OptionManager.CurrentOption.DisableMultiThreadLoading;
            }
            // Writes to whichever object CurrentOption returns at that moment. A value set before
            // OptionManager switches to another option object stays with the old object.
            set
            {
                OptionManager.CurrentOption.DisableMultiThreadLoading = value;
            }
        }

        public bool DisableRibbonMac
        {
            get
            {
                return OptionManager.CurrentOption.DisableRibbonMac;
            }
        }

        /// <summary>
        /// Gets the engine mac.
        /// </summary>
        /// <value>The engine mac.</value>
        public Daldevel.RemoteDesktopManager.RDPEngineMac EngineMac
        {
            get
            {
                return OptionManager.CurrentOption.EngineMac;
            }
        }

        public bool EnsurePasswordVaultManagerPresent
        {
            get
            {
                return OptionManager.CurrentOption.EnsurePasswordVaultManagerPresent;
            }
        }
        
        public FreeRDPCodecLevel FreeRDPCodecLevel
        {
            get
            {
                return OptionManager.CurrentOption.FreeRDPCodecLevel;
            }
        }
        
        public FreeRDPGatewayTransport FreeRDPGatewayTransport
        {
            get
            {
                return OptionManager.CurrentOption.FreeRDPGatewayTransport;
            }
        }

        /// <summary>
        /// Returned as stored, with no check here for null or empty text, so callers must handle
        /// both.
        /// </summary>
        public string GoogleAuthenticatorAccountNameOverride
        {
            get
            {
                return OptionManager.CurrentOption.GoogleAuthenticatorAccountNameOverride;
            }
        }

        /// <summary>
        /// Gets the http browser linker application key.
        /// </summary>
        /// <value>The http browser linker application key.</value>
        public string HttpBrowserLinkerApplicationKey
        {
            get
            {
                // Read from the extension object, not CurrentOption. Moving this setting between
                // the two objects means changing which one is read here.
                return OptionManager.CurrentOptionExtension.HttpBrowserLinkerApplicationKey;
            }
        }

        public int KeePassDelay
        {
            get
            {
                return OptionManager.CurrentOption.KeePassDelay;
            }
        }

        public int LogMeInProcessTime
        {
            get
            {
                return OptionManager.CurrentOption.LogMeInProcessTime;
            }
        }

        /// <summary>
        /// Gets the MRU password pattern max item.
        /// </summary>
        /// <value>The MRU password pattern max item.</value>
        public int MRUPasswordPatternMaxItem
        {
            get
            {
                return OptionManager.CurrentOption.MRUPasswordPatternMaxItem;
            }
        }

        public int NotificationExpiringDays
        {
            get
            {
                return OptionManager.CurrentOption.NotificationExpiringDays;
            }
        }

        public int NotificationExpiringPassportDays
        {
            get
            {
                return OptionManager.CurrentOption.NotificationExpiringPassportDays;
            }
            set
            {
                // Stored as given, with no range check, so zero or a negative number of days
                // passes through this class unchanged.
                OptionManager.CurrentOption.NotificationExpiringPassportDays = value;
            }
        }

        public int NotificationExpiringSoftwareRenewalDays
        {
            get
            {
                return OptionManager.CurrentOption.NotificationExpiringSoftwareRenewalDays;
            }
            set
            {
                OptionManager.CurrentOption.NotificationExpiringSoftwareRenewalDays = value;
            }
        }

        public int NotificationExpiringWarrantyDays
        {
            get
            {
                return OptionManager.CurrentOption.NotificationExpiringWarrantyDays;
            }
        }
        
        public Daldevel.RemoteDesktopManager.OfflineSecurity OfflineSecurity
        {
            get
            {
                return OptionManager.CurrentOption.OfflineSecurity;
            }
        }

        /// <summary>
        /// Gets the option extension.
        /// </summary>
        /// <value>The option extension.</value>
        public OptionExtension Extension
        {
            get
            {
                // Exposes the whole extension object so callers can reach settings that have no
                // property here. Changes made through it bypass this class, but they land on the
                // same object that the extension-backed properties read.
                return OptionManager.CurrentOptionExtension;
            }
        }

        public Option Store
        {
            get
            {
                // Hands callers the object behind nearly every property here. They use it for
                // settings this class leaves out or exposes read-only.
                return OptionManager.CurrentOption;
            }
        }

        public Daldevel.RemoteDesktopManager.PingConnectionMethod PingConnectionMethod
        {
            get
            {
                return OptionManager.CurrentOption.PingConnectionMethod;
            }
            set
            {
                OptionManager.CurrentOption.PingConnectionMethod = value;
            }
        }

        public int PingTimeout
        {
            get
            {
                return OptionManager.CurrentOption.PingTimeout;
            }
            set
            {
                // Stored as given; this class does not reject a zero or negative timeout.
                OptionManager.CurrentOption.PingTimeout = value;
            }
        }

        public string RDPApplicationPathOverride
        {
            get
            {
                return OptionManager.CurrentOption.RDPApplicationPathOverride;
            }
        }

        /// <summary>
        /// The host and port are read in separate calls. A caller that reads both while
        /// CurrentOption is being replaced could get a host from one option object and a port from
        /// another.
        /// </summary>
        public string RemoteToolsCustomProxyServerHost
        {
            get
            {
                return OptionManager.CurrentOption.RemoteToolsCustomProxyServerHost;
            }
        }

        public int RemoteToolsCustomProxyServerPort
        {
            get
            {
                return OptionManager.CurrentOption.RemoteToolsCustomProxyServerPort;
            }
        }

        public Daldevel.RemoteDesktopManager.RemoteCommandMode RemoteToolsMode
        {
            get
            {
                return OptionManager.CurrentOption.RemoteToolsMode;
            }
        }

        /// <summary>
        /// Gets the screen connect version.
        /// </summary>
        /// <value>The screen connect version.</value>
        public Daldevel.RemoteDesktopManager.ScreenConnectVersion ScreenConnectVersion
        {
            get
            {
                return OptionManager.CurrentOption.ScreenConnectVersion;
            }
        }

        /// <summary>
        /// Gets or sets the select host by option mac.
        /// </summary>
        /// <value>The select host by option mac.</value>
        public Daldevel.RemoteDesktopManager.HostValue SelectHostByOptionMac
        {
            get
            {
                // Both accessors go to CurrentOptionExtension, so this value is kept with the
                // extension settings and not with the CurrentOption settings around it.
                return OptionManager.CurrentOptionExtension.SelectHostByOptionMac;
            }
            set
            {
                OptionManager.CurrentOptionExtension.SelectHostByOptionMac = value;
            }
        }

        public string DisplayName
        {
            get
            {
                // Not part of either option object. It is resolved on every read by
                // StringTable.DecodeString from a fixed key, so it cannot be changed through Store
                // or Extension.
                return StringTable.DecodeString(951286);
            }
        }

        public int ServicesSearchTimeout
        {
            get
            {
                return OptionManager.CurrentOption.ServicesSearchTimeout;
            }
        }

        public bool ShowTabsOnUndockedWindows
        {
            get
            {
                return OptionManager.CurrentOption.ShowTabsOnUndockedWindows;
            }
        }

        public bool UseSecretServerLegacyInterface
        {
            get
            {
                return OptionManager.CurrentOption.UseSecretServerLegacyInterface;
            }
        }

        public bool IsDebugLevelEnabled(DebugLevel leveL)
        {
            // Passes the level through unchanged; how levels are compared is decided by the option
            // object.
            return OptionManager.CurrentOption.IsDebugLevelEnabled(leveL);
        }

        public void Flush()
        {
            // Only asks OptionManager to apply runtime settings. It does not call SaveOptions, so
            // Save is also needed when values should be stored.
            OptionManager.ApplyRuntimeSettings();
        }

        public void Save()
        {
            // Always passes false to SaveOptions and does not call ApplyRuntimeSettings itself.
            // Callers that want both steps must call Flush and Save.
            OptionManager.SaveOptions(false);
        }
    }
}
