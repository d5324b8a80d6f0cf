/*
 * XML-serializable settings classes. One holds certificate provider settings: a hash, a thumbprint
 * and a store that defaults to the current user's personal store. The other is the legacy shared
 * password configuration holding a passphrase stamp.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CertificateSecurityProviderConfiguration
    {
        public CertificateSecurityProviderConfiguration()
        {
            this.StoreName = StoreName.My;
            this.StoreLocation = StoreLocation.CurrentUser;
        }

        public string Hash { get; set; }

        /// <summary>
        /// The DefaultValue matches the constructor value, so XmlSerializer omits the element when
        /// the value is unchanged.
        /// </summary>
        [DefaultValue(StoreLocation.CurrentUser)]
        public StoreLocation StoreLocation { get; set; }

        [DefaultValue(StoreName.My)]
        public StoreName StoreName { get; set; }

        public string Thumbprint { get; set; }

    }

    /// <summary>
    /// XmlRoot keeps the element name SharedPasswordSecurityProviderConfiguration rather than the
    /// class name.
    /// </summary>
    [XmlRoot("SharedPasswordSecurityProviderConfiguration")]
    public class SharedPasswordSecurityProviderConfigurationLegacy
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public SharedPasswordSecurityProviderConfigurationLegacy()
        {
        }
        public SharedPasswordSecurityProviderConfigurationLegacy(string passphraseStamp)
        {
            this.PassphraseStamp = passphraseStamp;
        }

        [XmlElement("PassphraseStamp")]
        public string PassphraseStamp { get; set; }
    }
}
