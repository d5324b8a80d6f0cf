using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
    internal sealed class LicenseFacade : ILicenseInfo, IConnectionType
    {
        public string ProductName
        {
            get { return LicenseManager.EditionLabel ; }
        }

        public string ProductVersion
        {
            get { return LicenseManager.EnterpriseEditionName ; }
        }

        public int LicenseType
        {
            get { return LicenseManager.RemainingEvaluationDays ; }
        }

        public bool IsBeta
        {
            get { return LicenseManager.IsBeta; }   
        }

        public bool IsActivated
        {
            get { return LicenseManager.IsPaidEdition; }
        }

        public bool IsFreeEdition
        {
            get { return LicenseManager.IsFreeEdition; }
            set { LicenseManager.IsFreeEdition = value; }
        }

        public bool IsPortable
        {
            get { return LicenseManager.IsFreeOrLicensed; }
        }

        public bool IsOffline
        {
            get { return LicenseManager.HasValidSerial; }
        }

        public bool IsEvaluation
        {
            get { return LicenseManager.IsCommercialEdition; }
        }

        public bool IsTrial
        {
            get { return LicenseManager.IsTrial; }
        }

        public bool IsExpired
        {
            get { return LicenseManager.IsTrialExpired; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950250); }
        }

        public int RemainingDays
        {
            get { return LicenseManager.TrialDaysRemaining; }
        }

        public DateTime? UpgradeExpiration
        {
            get { return LicenseManager.UpgradeExpiration; }
        }

        #region Utils

        public void Refresh()
        {
            LicenseManager.ReportEditionUsage();
        }

        public bool CanActivate()
        {
            return LicenseManager.IsUpgradeWithinPeriod();
        }

        public RegistrationError GetRegistrationError()
        {
            return LicenseManager.ValidateStoredSerial(true);
        }

        public string GetEditionName(ApplicationEdition edition)
        {
            return LicenseManager.GetEditionName(edition);
        }

        public DateTime? GetExpiration(string serial)
        {
            return LicenseManager.GetSerialExpiration(serial, true);
        }

        public string GetLicenseKey()
        {
            return LicenseManager.GetUpgradeMessage();
        }

        public string GetLicenseOwner()
        {
            return LicenseManager.GetTrialMessage();
        }

        public bool IsFeatureEnabled(string key)
        {
            return LicenseManager.IsSerialValid(key);
        }

        public void Activate()
        {
            LicenseManager.ReportInvalidUpgrade();
        }

        public void Deactivate()
        {
            LicenseManager.ShowFreeUpgradePeriodOver();
        }

        public bool Validate(bool showMessages, bool forceCheck = false)
        {
            return LicenseManager.CheckRegistrationStatus(showMessages);
        }

        public bool IsLicensed()
        {
            return LicenseManager.WasMessageShown();
        }

        public bool IsSubscribed()
        {
            return LicenseManager.CanUseEnterprise();
        }


        #endregion


    }
}
