/*
 * Tracks whether the application UI is locked and which second-factor and stamp settings guard it.
 * The settings live on OptionManager.CurrentOption.DataSources: each setter writes its value to
 * every data source, while HasDuo, HasYubikey, HasGoogleAuthenticator and UsesFingerprint read
 * only the first one. The version stamp is stored as an MD5 hash, and HasVersionStamp and
 * IsVersionStampValid cache their results in nullable fields that ClearVersionStamp and
 * SetVersionStamp reset to null. The static constructor subscribes to Windows session-switch and
 * power-mode events so that a session lock or a suspend can call LockApplication;
 * UnsubscribeSystemEvents detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
    internal static class LockManager
    {
        public static string PendingMessage;
        /// <summary>
        /// Null means not yet computed; the next read of HasVersionStamp fills it.
        /// </summary>
        private static bool? _isApplicationCredentialsSet = null;
        private static bool? _isVersionStampValid = null;
        private static string _duo = null;
        private static string _googleAuthenticator = null;
        /// <summary>
        /// Holds the hash behind VersionStampHash; it is computed on first use and then kept for
        /// the life of the process.
        /// </summary>
        private static string _expectedStamp = null;
        private static bool _protectWithFingerprint = false;
        private static string _yubikey = string.Empty;

        /// <summary>
        /// These handlers are static, so they stay attached until UnsubscribeSystemEvents removes
        /// them.
        /// </summary>
        static LockManager()
        {
            Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(OnSessionSwitch);
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerModeChanged);
        }

        public static bool CheckApplicationLogon { get; set; } = true;

        /// <summary>
        /// Clear permanently the application credential.
        /// </summary>
        public static void ClearVersionStamp()
        {
            // Empties the static stamp and each data source's copy. SaveOptions is not called
            // here, unlike in SetVersionStamp.
            VersionStamp = string.Empty;
            foreach (var tmp in OptionManager.CurrentOption.DataSources)
            {
                tmp.VersionStamp = string.Empty;
            }

            // Clearing both caches makes the next reads of HasVersionStamp and IsVersionStampValid
            // look at the data sources again.
            _isApplicationCredentialsSet = null;
            _isVersionStampValid = null;
        }

        public static bool HasVersionStamp
        {
            get
            {
                // Computed only once; a stamp written to the data sources by other code is not
                // seen until a cache reset.
                if (!_isApplicationCredentialsSet.HasValue)
                {
                    GetApplicationCredential(out var applicationCredential);
                    _isApplicationCredentialsSet = !String.IsNullOrEmpty(applicationCredential);
                }

                return _isApplicationCredentialsSet.GetValueOrDefault(false);
            }
        }

        public static string StoredVersionStamp
        {
            get
            {
                // Not cached: each read goes through GetApplicationCredential, which also
                // overwrites the VersionStamp property.
                GetApplicationCredential(out var applicationCredential);
                if (string.IsNullOrEmpty(applicationCredential))
                {
                    return string.Empty;
                }

                return applicationCredential;
            }
        }

        public static bool IsTwoFactorRequired
        {
            get
            {
                // True if any one of these holds; LockApplication and both system-event handlers
                // return early when it is false.
                return IsLockAllowed
                    || HasVersionStamp
                    || HasYubikey
                    || HasGoogleAuthenticator
                    || IsTwoFactorConfigured
                    || UsesFingerprint;
            }
        }

        public static bool IsTwoFactorAvailable()
        {
            // A data source with two-factor turned off counts as available; otherwise availability
            // waits on CheckTwoFactorCompleted.
            if (!DataSourceManager.CurrentDataSource.IsTwoFactorEnabled)
            {
                return true;
            }

            if (!ConnectionService2.CurrentDataSource.CheckTwoFactorCompleted())
            {
                return false;
            }

            return true;
        }

        public static bool IsLockAllowed
        {
            get
            {
                // Returns false while ConnectionService2 has no current data source.
                if (ConnectionService2.CurrentDataSource == null)
                {
                    return false;
                }

                return DataSourceManager.CurrentDataSource.AllowLock;
            }
        }

        public static bool IsTwoFactorConfigured
        {
            get
            {
                if (ConnectionService2.CurrentDataSource == null)
                {
                    return false;
                }

                return DataSourceManager.CurrentDataSource.TwoFactorInfo.IsConfigured;
            }
        }

        public static bool HasDuo
        {
            get
            {
                var dataSources = OptionManager.CurrentOption.DataSources;

                // Each Has* check returns false on an empty data source array, and otherwise reads
                // index 0 only.
                if (dataSources.Length == 0)
                {
                    return false;
                }

                return !String.IsNullOrEmpty(dataSources[0].Duo);
            }
        }

        public static bool UsesFingerprint
        {
            get
            {
                var dataSources = OptionManager.CurrentOption.DataSources;

                if (dataSources.Length == 0)
                {
                    return false;
                }

                return dataSources[0].ProtectWithFingerprint;
            }
        }

        public static bool HasGoogleAuthenticator
        {
            get
            {
                var dataSources = OptionManager.CurrentOption.DataSources;

                if (dataSources.Length == 0)
                {
                    return false;
                }

                return !String.IsNullOrEmpty(dataSources[0].GoogleAuthenticator);
            }
        }

        public static bool HasYubikey
        {
            get
            {
                var dataSources = OptionManager.CurrentOption.DataSources;

                if (dataSources.Length == 0)
                {
                    return false;
                }

                return !String.IsNullOrEmpty(dataSources[0].Yubikey);
            }
        }

        public static bool IsVersionStampValid
        {
            get
            {
                // Without a stamp this returns false and leaves the cache untouched. Otherwise the
                // stored hash is compared with VersionStampHash once and the result is cached.
                if (!HasVersionStamp)
                {
                    return false;
                }

                if (!_isVersionStampValid.HasValue)
                {
                    GetApplicationCredential(out var applicationCredential);
                    _isVersionStampValid = MatchesExpectedStamp(applicationCredential);
                }

                return _isVersionStampValid.GetValueOrDefault(false);
            }
        }

        public static bool IsRegistryLockEnabled
        {
            get
            {
                try
                {
                    // Reads an integer under the current user's application key. Any exception
                    // gives false.
                    int? value = Daldevel.Utils.RegistryUtils.GetIntegerValue(Microsoft.Win32.Registry.CurrentUser, AppEnvironment.AppInfo.RegistryKeyPath, StringTable.DecodeString(881438));
                    // A lifted comparison of null with 0 is false, so a missing value counts as
                    // disabled.
                    return value > 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// LockApplication sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public static bool IsLocked { get; set; } = false;

        public static string VersionStamp { get; set; }

        /// <summary>
        /// Prevent the user from accessing the ui without password confirmation .
        /// </summary>
        public static void LockApplication(bool saveDataImmediately)
        {
            // The IsLocked guard makes repeated calls, for example a suspend following a session
            // lock, do nothing after the first. The flag is set before the data source is locked
            // and the lock screen is shown.
            if (!IsTwoFactorRequired)
            {
                return;
            }

            if (IsLocked)
            {
                return;
            }

            IsLocked = true;
            ConnectionService2.CurrentDataSource.UserCancelled = false;
            ConnectionService2.CurrentDataSource.LockDataSource();

            Diagnostics2.Dialogs.ShowLockScreen();
        }

        public static string Duo
        {
            // The getter returns only the static field, so it can differ from HasDuo, which reads
            // the first data source.
            get { return _duo; }
            set
            {
                _duo = value;
                foreach (var ds in OptionManager.CurrentOption.DataSources)
                {
                    ds.Duo = value;
                }
            }
        }

        public static string GoogleAuthenticator
        {
            get { return _googleAuthenticator; }
            set
            {
                _googleAuthenticator = value;
                foreach (var ds in OptionManager.CurrentOption.DataSources)
                {
                    ds.GoogleAuthenticator = value;
                }
            }
        }

        public static string Yubikey
        {
            get { return _yubikey; }
            set
            {
                _yubikey = value;
                foreach (var ds in OptionManager.CurrentOption.DataSources)
                {
                    ds.Yubikey = value;
                }
            }
        }

        public static bool ProtectWithFingerprint
        {
            get { return _protectWithFingerprint; }
            set
            {
                _protectWithFingerprint = value;
                foreach (var ds in OptionManager.CurrentOption.DataSources)
                {
                    ds.ProtectWithFingerprint = value;
                }
            }
        }

        private static void GetApplicationCredential(out string applicationCredential)
        {
            // Stays empty when there are no data sources or the first one has an empty stamp. As a
            // side effect, VersionStamp is set to that stamp, which may be null.
            applicationCredential = string.Empty;

            var dataSources = OptionManager.CurrentOption.DataSources;
            if (dataSources.Length == 0)
            {
                return;
            }

            VersionStamp = dataSources[0].VersionStamp;
            if (string.IsNullOrEmpty(VersionStamp))
            {
                return;
            }

            applicationCredential = VersionStamp;
        }

        private static string VersionStampHash
        {
            get
            {
                // Lazily computed and never reset, since the input never changes.
                if (_expectedStamp == null)
                {
                    _expectedStamp = StringCipher.ComputeMd5(StringTable.DecodeString(881459));
                }
                return _expectedStamp;
            }
        }

        public static void EnsureStampRecorded()
        {
            // Only when the registry flag is enabled and no stamp is stored. SetVersionStamp then
            // stores MD5 of the same decoded string that VersionStampHash hashes, so
            // IsVersionStampValid turns true afterwards.
            if (IsRegistryLockEnabled)
            {
                if (string.IsNullOrEmpty(StoredVersionStamp))
                {
                    SetVersionStamp(StringTable.DecodeString(881459));
                }
            }
        }

        public static void Initialize()
        {
            EnsureStampRecorded();
        }

        public static bool MatchesExpectedStamp(string stamp)
        {
            // A plain case-sensitive string comparison of two hashes; an empty input or empty hash
            // gives false.
            if (string.IsNullOrEmpty(stamp) || string.IsNullOrEmpty(VersionStampHash))
            {
                return false;
            }

            return stamp == VersionStampHash;
        }

        public static void SetVersionStamp(string credential)
        {
            // Hashes the credential, copies the hash to every data source, saves the options, then
            // resets both caches so later reads see the new stamp.
            VersionStamp = StringCipher.ComputeMd5(credential);
            foreach (var ds in OptionManager.CurrentOption.DataSources)
            {
                ds.VersionStamp = VersionStamp;
            }
            OptionManager.SaveOptions(false);

            _isApplicationCredentialsSet = null;
            _isVersionStampValid = null;
        }

        public static void UnsubscribeSystemEvents()
        {
            // Unregister Events
            Microsoft.Win32.SystemEvents.SessionSwitch -= OnSessionSwitch;
            Microsoft.Win32.SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        }

        public static bool IsVersionStampEqual(string credential)
        {
            // Hashes the input and compares it with the first data source's stored hash;
            // NullToEmpty makes null and empty compare equal.
            credential = StringCipher.ComputeMd5(credential);
            GetApplicationCredential(out var applicationCredential);
            return Daldevel.Utils.StringUtils.NullToEmpty(credential) == Daldevel.Utils.StringUtils.NullToEmpty(applicationCredential);
        }

        public static bool VerifyCredentials(string userName, string password)
        {
            return Diagnostics2.Logon.ValidateCredentials(userName, password);
        }

        private static void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Locks only on Suspend; Resume and status changes are ignored, as is a Suspend when
            // AutoLockOnStandby is off.
            if (!IsTwoFactorRequired || !OptionManager.CurrentOption.AutoLockOnStandby || e.Mode != Microsoft.Win32.PowerModes.Suspend)
            {
                return;
            }

            LockApplication(true);
        }

        private static void OnSessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            // Reacts only to SessionLock, and only when AutoLockOnWindowsLock is set; unlocks and
            // other switch reasons do nothing.
            if (!IsTwoFactorRequired || !OptionManager.CurrentOption.AutoLockOnWindowsLock || e.Reason != Microsoft.Win32.SessionSwitchReason.SessionLock)
            {
                return;
            }

            LockApplication(true);
        }

        internal enum LogonProvider : int
        {
            Default = 0,
            WinNT35 = 1,
            WinNT40 = 2,
            WinNT50 = 3,
        }

        internal enum LogonType : int
        {
            Interactive = 2,
            Network = 3,
            Batch = 4,
            Service = 5,
            Unlock = 7,
            NetworkClearText = 8,
            NewCredentials = 9,
        }
    }
}
