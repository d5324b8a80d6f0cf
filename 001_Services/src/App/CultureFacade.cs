using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Logic;
using System.Globalization;

namespace App
{
    public sealed class CultureFacade : ICultureProvider, IConnectionType
    {

        public string UnknownLabel
        {
            get { return LabelSource.lblUnknown; }
        }

        public CultureInfo CurrentCulture
        {
            get { return Localization.InitialCulture; }
        }

        public CultureInfo FallbackCulture
        {
            get { return Localization.StartupCulture; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950417); }
        }

        public ConfigSource ConfigSource
        {
            get { return Localization.Translator; }
        }

        public string ResourceNameOne
        {
            get { return Localization.ResourceLookup.UnableToConnectSonicWallVpn; }
        }

        public string ResourceNameTwo
        {
            get { return Localization.ResourceLookup.UnableToDisconnectSonicWallVpn; }
        }

        public string ResourceNameThree
        {
            get { return Localization.ResourceLookup.UnableToOpenCommunicationSessionContinue; }
        }

        public string ResourceNameFour
        {
            get { return Localization.ResourceLookup.UnableToOpenVpnContinue; }
        }
    
        #region Utils
        
        public CultureInfo GetCulture(string name)
        {
            return Localization.GetCulture(name);
        }

        public string GetResourceName<T>(T value)
        {
            return Localization.LocalizeEnum<T>(value);
        }

        public string GetFormatName(bool value)
        {
            return Localization.YesNo(value);
        }
        
        #endregion

        
    }
}
