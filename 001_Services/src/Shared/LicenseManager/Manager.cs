/*
 * Works out the application's licensing state from a stored serial and keeps the result in static
 * fields that the public properties read. ValidateStoredSerial checks the serial first as a legacy
 * serial and then as a license key. Each check resets the registered, trial, subscription and
 * upgrade-expiration state and sets it again from the parsed serial. When a trial has expired or
 * the license predates the build cutoff, a check can also rewrite and save the stored options.
 * IsEnterpriseLicensed runs validation on first read while no result is cached. A separate online
 * check posts an encrypted request and, if the serial is rejected, schedules a prompt that can
 * call AppEnvironment.ReleaseResources.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.Utils;

// ReSharper disable LocalizableElement

namespace App
{
    public static class LicenseManager
    {
        /// <summary>
        /// Product name and code that the legacy compatibility check also accepts, but only for a
        /// secondary application type or the free edition.
        /// </summary>
        private static readonly EditionNames editionNames;
        /// <summary>
        /// Cutoff set by Init. A paid license whose upgrade expiration falls before this date is
        /// rejected with ApplicationExpired, and a legacy non-trial serial is given no expiration.
        /// </summary>
        private static DateTime ApplicationBuildDate;
        /// <summary>
        /// Cached validation result. Null means no validation has stored a result yet, and
        /// IsEnterpriseLicensed then validates on demand.
        /// </summary>
        private static bool? registered;
        private static bool IsSubscriptionInternal;
        private static bool IsTrialInternal;
        private static DateTime? UpgradeExpirationInternal;

        /// <summary>
        /// The static constructor runs before any member is first used. editionNames and the build
        /// cutoff are therefore ready, and the blacklist is initialized, before any serial is
        /// checked.
        /// </summary>
        static LicenseManager()
        {
            editionNames = new EditionNames();
            Init();
            SerialBlacklist.Initialize();
        }

        public static string EditionLabel => IsFreeEdition ? LabelSource.gbFreeEdition : LabelSource.gbEnterpriseEdition;
        public static string EnterpriseEditionName => ApplicationLabels.ApplicationEdition_Enterprise;
        public static bool IsBeta { get; set; }
        /// <summary>
        /// Days left in the 30-day evaluation, counted from the options' creation date. Created 10
        /// days ago gives 20; created 30 days ago gives 0; created 31 or more days ago is clamped
        /// to 0.
        /// </summary>
        public static int RemainingEvaluationDays
        {
            get
            {
                TimeSpan dateDiff = DateTime.Today - OptionManager.CurrentOption.CreationDate;
                if (dateDiff.Days > 30)
                {
                    return 0;
                }
                else
                {
                    return 30 - dateDiff.Days;
                }
            }
        }

        public static bool IsPaidEdition {
            get => !IsFreeEdition;
        }

        public static bool IsFreeEdition { get; set; }

        /// <summary>
        /// False unless enterprise licensed. The upgrade expiration goes through
        /// DateUtils.GetEndOfDay before it is compared with the current time, unlike
        /// IsUpgradeWithinPeriod, which compares the raw value.
        /// </summary>
        public static bool IsUpgradeExpired
        {
            get
            {
                if (!IsEnterpriseLicensed)
                {
                    return false;
                }

                if (UpgradeExpiration != null)
                {
                    return DateUtils.GetEndOfDay(UpgradeExpiration.Value) < DateTime.Now;
                }
                return false;
            }

        }
        public static bool IsFreeOrLicensed => IsFreeEdition || IsEnterpriseLicensed;
        
        /// <summary>
        /// The free edition is never reported as enterprise licensed. Reading this property can
        /// trigger a full ValidateStoredSerial(true), including dialogs and options writes.
        /// </summary>
        public static bool IsEnterpriseLicensed
        {
            get
            {
                if (IsFreeEdition)
                    return false;

                if (!registered.HasValue)
                {
                    // ValidateStoredSerial returns early for application types that are neither
                    // main nor secondary, without touching registered. The value then stays null,
                    // this property returns false, and the next read validates again.
                    ValidateStoredSerial(true);
                }

                if (registered.HasValue)
                {
                    return registered.Value;
                }
                
                return false;
            }
        }

        /// <summary>
        /// True only when a serial is stored and it passes either the legacy check or the
        /// license-key check.
        /// </summary>
        public static bool HasValidSerial
        {
            get
            {
                if (string.IsNullOrEmpty(OptionManager.CurrentOption.RegistrationSerial))
                    return false;

                return IsSerialValid(OptionManager.CurrentOption.RegistrationSerial);
            }
        }

        public static bool IsCommercialEdition => IsPaidEdition;
        public static bool IsSubscription
        {
            get { return IsSubscriptionInternal; }
            private set
            {
                IsSubscriptionInternal = value;
            }
        }
        public static bool IsTrial
        {
            get { return IsTrialInternal; }
            private set
            {
                IsTrialInternal = value;
            }
        }
        /// <summary>
        /// Checks IsTrial first. TrialExpiration is not cleared when a later validation finds a
        /// non-trial serial, so a stale value must not count once IsTrial is false.
        /// </summary>
        public static bool IsTrialExpired
        {
            get
            {
                if (!IsTrial)
                {
                    return false;
                }

                return TrialExpiration < DateTime.Now;
            }
        }

        public static DateTime TrialExpiration { get; private set; }

        /// <summary>
        /// TimeSpan.Days truncates, so a trial ending in 2 days and 23 hours reports 2.
        /// </summary>
        public static int TrialDaysRemaining
        {
            get
            {
                if (IsTrialExpired || !IsTrial)
                {
                    return 0;
                }

                return (TrialExpiration - DateTime.Now).Days;
            }
        }

        public static DateTime? UpgradeExpiration
        {
            get
            {
                return UpgradeExpirationInternal;
            }
            private set
            {
                UpgradeExpirationInternal = value;
            }
        }
        public static void ReportEditionUsage()
        {
            UrlHelper.OpenUrl(AppEnvironment.AppInfo.EditionUsageUrl, UrlHelper.Text09);
        }

        /// <summary>
        /// Returns true when nothing is known: either not enterprise licensed or no upgrade
        /// expiration. It returns false only once the stored expiration instant has passed.
        /// </summary>
        public static bool IsUpgradeWithinPeriod()
        {
            if (!IsEnterpriseLicensed || !UpgradeExpiration.HasValue)
                return true;

            if (UpgradeExpiration.Value < DateTime.Now)
                return false;

            return true;
        }

        /// <summary>
        /// Checks a default options file at AppDirectories.ExecutableSupportFolder. The file's MD5
        /// is stored in the options, so the same file contents are processed only once.
        /// </summary>
        public static void ImportLicenseFile()
        {
            if (!File.Exists(AppDirectories.ExecutableSupportFolder))
                return;

            string defMD5 = AppDirectories.ComputeFileMd5(AppDirectories.ExecutableSupportFolder);

            // An empty hash, or a hash equal to the one already recorded, means there is nothing
            // new to import.
            if (String.IsNullOrEmpty(defMD5) || defMD5 == OptionManager.CurrentOption.DefaultMD5Hash)
                return;

            try
            {
                // The file is deserialized as a full Option. Load and parse failures are caught
                // here, so the policy step below still runs.
                Option ext = (Option)ObjectSerializer.LoadFromFile(AppDirectories.ExecutableSupportFolder, typeof(Option));
                if (!String.IsNullOrEmpty(ext.RegistrationSerial))
                {
                    GetSerialExpiration(ext.RegistrationSerial, true);
                    GetSerialExpiration(OptionManager.CurrentOption.RegistrationSerial, true);
                }
            }
            catch (Exception ex)
            {
                Logger.IsRetryable(ex);
            }

            // When policy forces default configuration, the current options are backed up and
            // replaced by the defaults, and the serial from those defaults is validated with the
            // data-source fallback disabled.
            if (AppConfiguration.Policy.ForceDefaultConfigurationLoading)
            {
                Logger.LogInfo(StringTable.DecodeString(880123));
                OptionManager.BackupOptionsFile();
                OptionManager.LoadDefaultOptions();
                ValidateStoredSerial(false);
                // The hash is set after LoadDefaultOptions, so it is recorded on the options that
                // are current after the reload.
                OptionManager.CurrentOption.DefaultMD5Hash = defMD5;
                return;
            }

            OptionManager.CurrentOption.DefaultMD5Hash = defMD5;
        }


        /// <summary>
        /// Acts only for the free edition without a valid serial. If no message has been shown yet,
        /// resources are released.
        /// </summary>
        public static void PromptFreeRegistration()
        {
            if (!IsFreeEdition || HasValidSerial)
                return;

            if (!WasMessageShown())
                AppEnvironment.ReleaseResources();
        }

        /// <summary>
        /// Application types other than main and secondary skip licensing and count as Succeed.
        /// Succeed and SerialInvalid from the legacy check are final. Any other legacy result, such
        /// as OfflineSerialMissing for a serial that is not legacy, falls through to the
        /// license-key check, which resets the state again.
        /// </summary>
        public static RegistrationError ValidateStoredSerial(bool useDataSourceSerial = true)
        {
            if (!AppEnvironment.IsMainApplicationType && !AppEnvironment.IsSecondaryApplicationType)
                return RegistrationError.Succeed;

            Diagnostics2.Dialogs.BeginRegistrationCheck();

            RegistrationError error = ValidateLegacySerial(useDataSourceSerial);
            switch (error)
            {
                case RegistrationError.Succeed:
                case RegistrationError.SerialInvalid:
                    return error;
            }

            return ValidateLicenseKey(useDataSourceSerial);
        }

        /// <summary>
        /// Every edition other than Enterprise maps to the free label.
        /// </summary>
        public static string GetEditionName(ApplicationEdition edition)
        {
            if (edition != ApplicationEdition.Enterprise)
                return ApplicationLabels.ApplicationEdition_Free;
            else
                return ApplicationLabels.ApplicationEdition_Enterprise;
        }

        /// <summary>
        /// A blacklisted serial yields null before any parsing. Otherwise the legacy expiration is
        /// tried first, and the license-key expiration is used only when the legacy one is null.
        /// With includeTrial false, trial serials give null.
        /// </summary>
        public static DateTime? GetSerialExpiration(string serial, bool includeTrial = true)
        {
            if (SerialBlacklist.IsBlacklisted(serial))
            {
                // Only the last four characters of the serial reach the debug output, through
                // MaskSerial.
                Diagnostics2.Dialogs.DebugAddLine(Messages.SerialIsBlackListed + StringTable.DecodeString(28754) + MaskSerial(serial));
                return null;
            }
        
            DateTime? currentVersion = GetLegacyExpiration(serial, includeTrial);

            if (currentVersion == null)
                currentVersion = GetLicenseKeyExpiration(serial, includeTrial);

            return currentVersion;
        }

        /// <summary>
        /// A subscription has no end date to show. The dated message needs an upgrade expiration,
        /// which only a paid validation sets.
        /// </summary>
        public static string GetUpgradeMessage()
        {
            if (IsSubscription)
                return LabelSource.lblNoExpirationSubscriptionLicense;

            if (UpgradeExpiration == null)
                return string.Empty;

            return String.Format(LabelSource.lblFreeUpgradeUntilX, UpgradeExpiration.Value.ToLongDateString());
        }

        /// <summary>
        /// The legacy product wins. The serial is parsed as a license key only when the legacy
        /// lookup returns null.
        /// </summary>
        public static Product GetProduct(string serial)
        {
            var result = GetLegacyProduct(serial);
            if (result == null)
            {
                result = GetLicenseKeyProduct(serial);
            }

            return result;
        }

        public static string GetTrialMessage()
        {
            if (!IsTrial)
                return string.Empty;

            if (IsTrialExpired)
                return LabelSource.lblExpired;

            return String.Format(Messages.ExpireInXDays, TrialDaysRemaining);
        }

        /// <summary>
        /// Dashes and spaces don't count as content. For example, "-- -" becomes empty after the
        /// replacements and counts as blank.
        /// </summary>
        public static bool IsSerialBlank(string serial)
        {
            if (String.IsNullOrEmpty(serial))
                return true;

            serial = serial.Replace("-", string.Empty).Replace(@" ", string.Empty).Trim();

            return string.IsNullOrEmpty(serial);
        }

        /// <summary>
        /// Despite its name, this returns true only for trial serials: a legacy trial for this
        /// product, or a compatible license key marked as trial. A paid non-trial serial returns
        /// false.
        /// </summary>
        public static bool IsEnterpriseSerial(string serial)
        {
            if (LegacyLicense.IsTrial(serial, AppEnvironment.AppInfo.ProductName, AppEnvironment.AppInfo.ProductCode))
                return true;

            LicenseKey key = LicenseKey.LoadFromSerial(serial);
            if (IsSerialValid(key))
            {
                if (key.IsTrial)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Valid if either format accepts it. Both checks include the product and version
        /// compatibility rules below.
        /// </summary>
        public static bool IsSerialValid(string serial)
        {
            bool valid = IsLegacySerialValid(serial);
            if (!valid)
            {
                valid = IsLicenseKeyValid(serial);
            }
            return valid;
        }

        public static void ReportInvalidUpgrade()
        {
            UrlHelper.OpenUrl(AppEnvironment.AppInfo.InvalidUpgradeUrl, UrlHelper.Text09);
        }

        /// <summary>
        /// Returns false whether or not the dialog is shown. CanUseEnterprise passes this value on,
        /// so an unlicensed caller always gets false.
        /// </summary>
        public static bool ShowMessage()
        {
            if (!Diagnostics2.Dialogs.CanShowMessage)
                return false;

            Diagnostics2.Dialogs.ShowMessage();
            return false;
        }

        public static bool ShowMessage(string message, bool isWarning)
        {
            Diagnostics2.Dialogs.ShowMessage(message, isWarning);
            return false;
        }

        public static bool ShowMessage(string message)
        {
            return ShowMessage(message, false);
        }

        /// <summary>
        /// Skipped for the free edition and when the user has turned this notice off in the
        /// options.
        /// </summary>
        public static void ShowFreeUpgradePeriodOver()
        {
            if (IsFreeEdition || OptionManager.CurrentOption.DontShowFreeUpgradePeriodOver)
                return;

            Diagnostics2.Dialogs.ShowFreeUpgradePeriodOver();
        }

        /// <summary>
        /// MessageShown is set before anything else, so WasMessageShown-based prompts are
        /// suppressed even on the early-return path.
        /// </summary>
        public static bool CheckRegistrationStatus(bool attemptOnlineRegistration)
        {
            Diagnostics2.Dialogs.MessageShown = true;

            // When GetMessageSettings reports false, no validation happens. If an online
            // registration was requested and the product is not enterprise licensed, resources are
            // released, and the method returns false.
            if (!Diagnostics2.Dialogs.GetMessageSettings(out bool isForced))
            {
                if (attemptOnlineRegistration)
                {
                    if (!IsEnterpriseLicensed)
                    {
                        AppEnvironment.ReleaseResources();
                    }
                }
                return false;
            }

            // Revalidates with the data-source fallback enabled and then saves the options,
            // because validation may have changed the stored name or serial.
            ValidateStoredSerial(true);

            OptionManager.SaveOptions(true);

            // The thank-you dialog appears only for a forced check on a non-trial license whose
            // upgrade expiration is still in the future. Subscriptions get the message without a
            // date.
            if (isForced)
            {
                if (!IsTrial)
                {
                    bool upgradeExpirationNull = !UpgradeExpiration.HasValue;
                    if (!upgradeExpirationNull && UpgradeExpiration > DateTime.Now)
                    {
                        if (IsSubscription)
                        {
                            Diagnostics2.Dialogs.MessageBoxShow(Messages.ThankYouYourFreeUpgradePeriodWillEndWithYourSubscription);
                        }
                        else
                        {
                            Diagnostics2.Dialogs.MessageBoxShow( String.Format(Messages.ThankYouYourFreeUpgradePeriodWillEndOnX, UpgradeExpiration.Value.ToLongDateString()));
                        }
                    }
                }
            }

            // After the registration state may have changed, connection items, the expired-message
            // box and the trial-expired notice are refreshed in this order.
            ConnectionNotifications.RefreshConnectionItems();

            Diagnostics2.Dialogs.ConnectionNotifier.UpdateExpiredMessageBox();

            TrialNotifier.ShowTrialExpiredNotice();

            return true;
        }   

        public static bool WasMessageShown()
        {
            return Diagnostics2.Dialogs.WasMessageShown();
        }

        /// <summary>
        /// The online check runs only for a paid, non-trial edition with analytics enabled. Only
        /// SerialInvalid and SerialIncompatibleVersion lead to action; None, Succeed and any other
        /// result are ignored.
        /// </summary>
        public static void SendUsageAnalytics()
        {
            if (IsFreeEdition || IsTrial || OptionManager.CurrentOption.DisableAnalytics)
                return;

            var registered = CheckRegistration(OptionManager.CurrentOption.RegistrationSerial);
            switch (registered)
            {
                case RegistrationError.SerialInvalid:
                case RegistrationError.SerialIncompatibleVersion:
                    Logger.HandleError(string.Format(StringTable.DecodeString(880180), registered, MaskSerial(OptionManager.CurrentOption.RegistrationSerial)), DebugLevel.Debug, false);
                    var currentTicks = Scheduler.TickCount;
                    // Random.Next excludes its upper bound, so PromptForSerial is scheduled at a
                    // tick from current to current + 14.
                    Scheduler.Schedule(new Random().Next(currentTicks, currentTicks + 15), PromptForSerial, false);
                    return;

                default:
                    return;
            }
        }

        public static bool CanUseEnterprise()
        {
            if (IsEnterpriseLicensed)
                return true;

            return ShowMessage();
        }

        #region Internal
        /// <summary>
        /// Has no effect except on a development computer.
        /// </summary>
        internal static void ToggleFreeEdition()
        {
            if (!AppInfo.IsDevelopmentComputer)
                return;

            IsFreeEdition = !IsFreeEdition;
        }

        /// <summary>
        /// Development only. A cached true becomes false. A cached false or null becomes null, so
        /// the next IsEnterpriseLicensed read validates again.
        /// </summary>
        internal static void ResetRegistrationState()
        {
            if (!AppInfo.IsDevelopmentComputer)
                return;

            if (registered.HasValue)
            {
                if (registered.Value)
                {
                    registered = false;
                    return;
                }
            }

            registered = null;
        }
        #endregion

        /// <summary>
        /// If the user declines to enter a new serial, resources are released. The registration
        /// dialog then runs without the online attempt, and the new serial is checked online again;
        /// a still-rejected serial is logged and resources are released.
        /// </summary>
        private static void PromptForSerial()
        {
            if (Diagnostics2.Dialogs.ShowQuestion(Messages.YourSerialNumberIsNoLongerValidDoYouWantToEnterANewSerialNumber) == DialogResult.No)
            {
                AppEnvironment.ReleaseResources();
            }

            CheckRegistrationStatus(false);

            RegistrationError error = CheckRegistration(OptionManager.CurrentOption.RegistrationSerial);
            if (error == RegistrationError.SerialInvalid || error == RegistrationError.SerialIncompatibleVersion)
            {
                Diagnostics2.Dialogs.LogError(Messages.YourSerialNumberIsNotValidTheApplicationWillNowClose, false);
                AppEnvironment.ReleaseResources();
            }
        }

        /// <summary>
        /// Keeps the last four characters. "ABCD-1234" becomes "****1234", and null or a serial of
        /// 4 characters or fewer becomes "****".
        /// </summary>
        private static string MaskSerial(string serial)
        {
            if (string.IsNullOrEmpty(serial) || serial.Length <= 4)
                return "****";

            return "****" + serial.Substring(serial.Length - 4);
        }

        /// <summary>
        /// An empty serial counts as Succeed without any request. Only the first character of the
        /// response matters: '0', '1' and '2' map to Succeed, SerialInvalid and
        /// SerialIncompatibleVersion. An empty body, a null stream, any other first character or
        /// any exception gives None.
        /// </summary>
        private static RegistrationError CheckRegistration(string serial)
        {
            if (string.IsNullOrEmpty(serial))
                return RegistrationError.Succeed;

            try
            {
                string requestBody = GetMessageBody(serial);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(StringTable.DecodeString(880235));
                // The encrypted body is written and its writer disposed before GetResponse is
                // called, so the request is complete when the response is requested.
                request.KeepAlive = false;
                request.Method = StringTable.DecodeString(30223);
                request.ContentType = StringTable.DecodeString(880324);

                using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(requestBody);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();

                            if (String.IsNullOrEmpty(content))
                                return RegistrationError.None;

                            switch (content[0])
                            {
                                case '0':
                                    return RegistrationError.Succeed;
                                case '1':
                                    return RegistrationError.SerialInvalid;
                                case '2':
                                    return RegistrationError.SerialIncompatibleVersion;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }

            return RegistrationError.None;
        }

        /// <summary>
        /// Formats the serial, the bundle version and the options UUID into one string and encrypts
        /// it. The key is built by joining four table strings, with the first and third reversed.
        /// </summary>
        private static string GetMessageBody(string serial)
        {
            return EncryptionUtils.Encrypt(
                string.Format(StringTable.DecodeString(880343), serial, AppInfo.BundleVersion, OptionManager.CurrentOptionExtension.UUID),
                StringUtils.Reverse(StringTable.DecodeString(880366)) + StringTable.DecodeString(880407) + StringUtils.Reverse(StringTable.DecodeString(880448)) + StringTable.DecodeString(880489));
        }

        /// <summary>
        /// Returns an empty string, so an empty stored serial stays empty and goes on to the
        /// blacklist and parse steps.
        /// </summary>
        private static string GetSuperTempSerial()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sets the fixed build cutoff used by both validation paths and GetLegacyExpiration, and
        /// clears IsBeta.
        /// </summary>
        private static void Init()
        {
            ApplicationBuildDate = new DateTime(2018, 11, 1);
            LicenseManager.IsBeta = false;

        }

        /// <summary>
        /// Null is returned as false when the serial doesn't parse as a license key.
        /// </summary>
        public static bool HasEnterpriseFeatures(string serial)
        {
            var data = LicenseKey.LoadFromSerial(serial);
            if (data != null)
            {
                return data.HasEnterpriseFeatures();
            }
            return false;
        }

        /// <summary>
        /// Parses the stored serial as a license key. Enterprise-product trials are handled
        /// separately. Every other compatible key goes through the build-cutoff check and ends
        /// registered with its subscription flag.
        /// </summary>
        private static RegistrationError ValidateLicenseKey(bool useDataSourceSerial)
        {
            // The state is reset before any early return, so a blacklisted, missing or
            // incompatible key leaves registered false rather than a value from an earlier
            // validation.
            registered = false;
            IsTrial = false;
            IsSubscription = false;
            UpgradeExpiration = null;

            string serial = OptionManager.CurrentOption.RegistrationSerial;

            if (string.IsNullOrEmpty(serial))
            {
                serial = GetSuperTempSerial();
            }

            if (SerialBlacklist.IsBlacklisted(serial))
            {
                Diagnostics2.Dialogs.DebugAddLine(Messages.SerialIsBlackListed + StringTable.DecodeString(28754) + MaskSerial(serial));
                return RegistrationError.SerialInvalid;
            }

            LicenseKey sd = LicenseKey.LoadFromSerial(serial);
            if (sd == null)
            {
                return RegistrationError.OfflineSerialMissing;
            }

            // check version compatibility
            if (!CheckVersionCompatibility(sd))
            {
                return RegistrationError.SerialIncompatibleVersion;
            }

            // Trial handling applies only to the enterprise product type. A trial key of another
            // product type falls through to the paid path below.
            if (sd.ProductType == AppEnvironment.AppInfo.EnterpriseProductType)
            {
                // trial
                if (sd.IsTrial)
                {
                    IsTrial = true;
                    OptionManager.CurrentOption.RegistrationName = StringTable.DecodeString(880112);
                    TrialExpiration = sd.GetExpirationDate();

                    if (IsTrialExpired)
                    {
                        try
                        {
                            DataSourceBase context = DataSourceManager.GetDefaultDataSource();
                            // The non-short-circuit & still evaluates both sides, and the fallback
                            // requires both: an advanced default data source and
                            // useDataSourceSerial true.
                            if ((context != null && context.IsAdvancedDataSource) & useDataSourceSerial)
                            {
                                DataSourceSettings advancedDataSource = context.GetDataSourceSettings();
                                if (advancedDataSource != null)
                                {
                                    if (string.IsNullOrEmpty(advancedDataSource.Serial) == false)
                                    {
                                        var oldSerial = serial;
                                        OptionManager.CurrentOption.RegistrationSerial = advancedDataSource.Serial;

                                        // The nested call passes false, which stops the fallback
                                        // from recursing again. The data-source serial is kept and
                                        // saved only when it validates as Succeed; otherwise the
                                        // previous serial is put back. Either way, the nested
                                        // result is returned.
                                        var retvalAdvanced = ValidateStoredSerial(false);
                                        if (retvalAdvanced == RegistrationError.Succeed)
                                        {
                                            OptionManager.SaveOptions(false);
                                        }
                                        else
                                        {
                                            OptionManager.CurrentOption.RegistrationSerial = oldSerial;
                                        }

                                        return retvalAdvanced;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.HandleError(ex);
                        }

                        // Without a usable fallback, the expired trial serial and the registration
                        // name are cleared and saved, so the trial is not accepted on later runs.
                        OptionManager.CurrentOption.RegistrationName = string.Empty;
                        OptionManager.CurrentOption.RegistrationSerial = string.Empty;
                        OptionManager.SaveOptions(false);
                        registered = false;

                        return RegistrationError.SerialExpired;
                    }

                    registered = true;
                    return RegistrationError.Succeed;
                }
            }

            UpgradeExpiration = sd.GetExpirationDate();
            // A paid key whose upgrade expiration predates the build cutoff is rejected. Its name
            // and serial are saved to a side file before being cleared from the options.
            if (UpgradeExpiration != null && UpgradeExpiration < LicenseManager.ApplicationBuildDate)
            {
                ShowMessage(String.Format(Messages.SorryYourLicenseIsOnlyValidForAnOlderVersion, UpgradeExpiration.Value.ToString(DateFormats.GetDateFormat(false))));

                // ChangeExtension gives the cache directory path with a ".lic" extension; for
                // example, "…\Cache" becomes "…\Cache.lic". The empty check guards the write.
                string file = Path.ChangeExtension(AppDirectories.CacheDirectory, ".lic");
                string infos = OptionManager.CurrentOption.RegistrationName + Environment.NewLine + serial;

                if (!String.IsNullOrEmpty(file))
                    File.WriteAllText(file, infos);

                OptionManager.CurrentOption.RegistrationName = string.Empty;
                OptionManager.CurrentOption.RegistrationSerial = string.Empty;
                OptionManager.SaveOptions(false);

                return RegistrationError.ApplicationExpired;
            }

            IsTrial = false;
            registered = true;
            IsSubscription = sd.IsSubscription;

            // registered is already true here. A key with enterprise features returns
            // EnterpriseFeaturesRequired rather than Succeed, and ValidateStoredSerial passes that
            // value on to its caller.
            if (!sd.HasEnterpriseFeatures())
            {
                return RegistrationError.Succeed;
            }
            return RegistrationError.EnterpriseFeaturesRequired;
        }

        /// <summary>
        /// Null for a key that fails to parse or fails compatibility, and for a trial key when
        /// trials are excluded.
        /// </summary>
        private static DateTime? GetLicenseKeyExpiration(string serial, bool includeTrial)
        {
            LicenseKey data = LicenseKey.LoadFromSerial(serial);
            if (!IsSerialValid(data) || (data.IsTrial && !includeTrial))
            {
                return null;
            }

            return data.GetExpirationDate();
        }

        private static Product GetLicenseKeyProduct(string serial)
        {
            LicenseKey sd = LicenseKey.LoadFromSerial(serial);
            if (sd != null)
            {
                return sd.GetProduct();
            }
            return null;
        }

        private static bool IsSerialValid(LicenseKey sd)
        {
            if (sd != null)
            {
                return CheckVersionCompatibility(sd);
            }
            return false;
        }

        private static bool IsLicenseKeyValid(string serial)
        {
            return IsSerialValid(LicenseKey.LoadFromSerial(serial));
        }

        /// <summary>
        /// A valid key passes without a product match for a secondary application type, or for the
        /// free edition when the key allows it. Otherwise the key's product name must equal the
        /// running product's name, and a key without a product fails.
        /// </summary>
        private static bool CheckVersionCompatibility(LicenseKey sd)
        {
            if (sd != null)
            {
                if (sd.IsValid && (AppEnvironment.IsSecondaryApplicationType || (IsFreeEdition && sd.AllowWhenFree)))
                {
                    return true;
                }
                Product data = sd.GetProduct();
                if (data == null)
                {
                    return false;
                }

                return data.Name == AppEnvironment.AppInfo.ProductName;
            }
            return false;
        }

        private static Product GetLegacyProduct(string serial)
        {
            return LegacyLicense.GetProduct(serial);
        }

        private static bool IsLegacySerialValid(string serial)
        {
            LegacyLicense data = LegacyLicense.LoadFromSerial(serial);
            if ((data == null) || (string.IsNullOrEmpty(data.SerialString)) || !CheckVersionCompatibility(data))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Two products are accepted only for a secondary application type or the free edition. In
        /// every case, a serial valid for the running product and code passes.
        /// </summary>
        private static bool CheckVersionCompatibility(LegacyLicense data)
        {
            if (AppEnvironment.IsSecondaryApplicationType || IsFreeEdition)
            {
                if (data.IsValidFor(editionNames.ProductName, editionNames.ProductCode))
                {
                    return true;
                }
            }

            return data.IsValidFor(AppEnvironment.AppInfo.ProductName, AppEnvironment.AppInfo.ProductCode);
        }

        /// <summary>
        /// A trial gives its trial end date only while that date has not passed. A non-trial gives
        /// the creation date plus 13 months, or null if that falls before the build cutoff. For
        /// example, a serial created 6 months before the cutoff expires 7 months after it.
        /// </summary>
        private static DateTime? GetLegacyExpiration(string serial, bool includeTrial)
        {
            LegacyLicense data = LegacyLicense.LoadFromSerial(serial);
            if ((data == null) || (string.IsNullOrEmpty(data.SerialString)))
            {
                return null;
            }

            if (!CheckVersionCompatibility(data))
            {
                return null;
            }

            if (data.IsTrial(AppEnvironment.AppInfo.ProductName, AppEnvironment.AppInfo.ProductCode))
            {
                if (!includeTrial)
                {
                    return null;
                }

                DateTime trialExpiration = LegacyLicense.GetTrialExpiration(data);
                if (trialExpiration >= DateTime.Now)
                {
                    return trialExpiration;
                }

                return null;
            }

            DateTime expire = data.CreationDate.AddMonths(13);
            if (expire < ApplicationBuildDate)
            {
                return null;
            }

            return expire;
        }

        /// <summary>
        /// Mirrors ValidateLicenseKey for legacy serials. It differs in three ways: any legacy
        /// trial for this product counts regardless of product type, the upgrade expiration is the
        /// creation date plus 13 months, and there is no enterprise-features result.
        /// </summary>
        private static RegistrationError ValidateLegacySerial(bool useDataSourceSerial)
        {
            registered = false;
            IsTrial = false;
            IsSubscription = false;
            UpgradeExpiration = null;

            string serial = OptionManager.CurrentOption.RegistrationSerial;

            if (string.IsNullOrEmpty(serial))
            {
                serial = GetSuperTempSerial();
            }

            if (SerialBlacklist.IsBlacklisted(serial))
            {
                Diagnostics2.Dialogs.DebugAddLine(Messages.SerialIsBlackListed + StringTable.DecodeString(28754) + MaskSerial(serial));
                return RegistrationError.SerialInvalid;
            }

            LegacyLicense sd = LegacyLicense.LoadFromSerial(serial);
            // A missing or empty parse returns OfflineSerialMissing, which makes
            // ValidateStoredSerial fall through to the license-key check.
            if (sd == null || string.IsNullOrEmpty(sd.SerialString))
            {
                return RegistrationError.OfflineSerialMissing;
            }

            // check version compatibility
            if (!CheckVersionCompatibility(sd))
            {
                return RegistrationError.SerialIncompatibleVersion;
            }

            // trial
            if (sd.IsTrial(AppEnvironment.AppInfo.ProductName, AppEnvironment.AppInfo.ProductCode))
            {
                IsTrial = true;
                OptionManager.CurrentOption.RegistrationName = StringTable.DecodeString(880112);
                TrialExpiration = LegacyLicense.GetTrialExpiration(sd);

                if (IsTrialExpired)
                {
                    try
                    {
                        DataSourceBase context = DataSourceManager.GetDefaultDataSource();
                        if ((context != null && context.IsAdvancedDataSource) & useDataSourceSerial)
                        {
                            DataSourceSettings advancedDataSource = context.GetDataSourceSettings();
                            if (advancedDataSource != null)
                            {
                                if (string.IsNullOrEmpty(advancedDataSource.Serial) == false)
                                {
                                    var oldSerial = serial;
                                    OptionManager.CurrentOption.RegistrationSerial = advancedDataSource.Serial;

                                    var retvalAdvanced = ValidateStoredSerial(false);
                                    if (retvalAdvanced == RegistrationError.Succeed)
                                    {
                                        OptionManager.SaveOptions(false);
                                    }
                                    else
                                    {
                                        OptionManager.CurrentOption.RegistrationSerial = oldSerial;
                                    }

                                    return retvalAdvanced;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.HandleError(ex);
                    }

                    OptionManager.CurrentOption.RegistrationName = string.Empty;
                    OptionManager.CurrentOption.RegistrationSerial = string.Empty;
                    OptionManager.SaveOptions(false);
                    registered = false;

                    return RegistrationError.SerialExpired;
                }

                registered = true;
                return RegistrationError.Succeed;
            }

            // For example, a serial created 14 months before the build cutoff gets an expiration
            // one month before the cutoff, and the branch below rejects it.
            UpgradeExpiration = sd.CreationDate.AddMonths(13);
            if (UpgradeExpiration != null && UpgradeExpiration < LicenseManager.ApplicationBuildDate)
            {
                ShowMessage(String.Format(Messages.SorryYourLicenseIsOnlyValidForAnOlderVersion, UpgradeExpiration.Value.ToString(DateFormats.GetDateFormat(false))));

                string file = Path.ChangeExtension(AppDirectories.CacheDirectory, ".lic");
                string infos = OptionManager.CurrentOption.RegistrationName + Environment.NewLine + serial;

                if (!String.IsNullOrEmpty(file))
                    File.WriteAllText(file, infos);

                OptionManager.CurrentOption.RegistrationName = string.Empty;
                OptionManager.CurrentOption.RegistrationSerial = string.Empty;
                OptionManager.SaveOptions(false);

                return RegistrationError.ApplicationExpired;
            }

            IsTrial = false;
            registered = true;
            IsSubscription = sd.IsSubscription;
            return RegistrationError.Succeed;
        }
    }
}
