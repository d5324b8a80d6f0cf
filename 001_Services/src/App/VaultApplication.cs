/*
 * Fills in ApplicationBase for the application whose Type is Vault and whose Source is Standalone.
 * Most overrides return fixed string-table entries; the URL overrides route through AppendBaseUrl,
 * so links, title, edition name, license type and license file all change with the free or paid
 * edition. It also gives this application its own browser-link port option and default, its icons,
 * and a narrow set of supported connection types. Icon getters load an image on each read rather
 * than holding one.
 */
using System;

namespace App
{
	public sealed class VaultApplication : ApplicationBase
	{
		public override string Title
		{
			get
			{
				// Paid and free editions get different titles, and DisplayName in the base class
				// strips its substring from whichever one applies.
				return (!LicenseManager.IsFreeEdition) ? StringTable.DecodeString(18399) : StringTable.DecodeString(18344);
			}
		}

		public override Product.ProductNames Product
		{
			get
			{
				return App.Product.ProductNames.ProductVault;
			}
		}

		public override string ShortName
		{
			get
			{
				return StringTable.DecodeString(18444);
			}
		}

		public override Daldevel.RemoteDesktopManager.ApplicationType Type
		{
			get
			{
				return Daldevel.RemoteDesktopManager.ApplicationType.Vault;
			}
		}

		public override string WebsiteUrl
		{
			get
			{
				// AppendBaseUrl("") gives the bare edition suffix in the free edition and an empty
				// string otherwise; that value fills the format template, and the result goes
				// through UrlHelper.BuildUrl with UrlHelper.Text02. SupportUrl follows the same
				// steps with a different template.
				return UrlHelper.BuildUrl(string.Format(StringTable.DecodeString(18451), this.AppendBaseUrl("")), UrlHelper.Text02);
			}
		}

		public override string SupportUrl
		{
			get
			{
				return UrlHelper.BuildUrl(string.Format(StringTable.DecodeString(18576), this.AppendBaseUrl("")), UrlHelper.Text02);
			}
		}

		public override Daldevel.RemoteDesktopManager.ApplicationSource Source
		{
			get
			{
				return Daldevel.RemoteDesktopManager.ApplicationSource.Standalone;
			}
		}

		public override string Description
		{
			get
			{
				return StringTable.DecodeString(18693);
			}
		}

		public override string ApiUrl
		{
			get
			{
				// Same string as BaseUrl with one more segment appended, so both carry the edition
				// suffix in the free edition.
				return this.AppendBaseUrl(StringTable.DecodeString(18702)) + StringTable.DecodeString(18743);
			}
		}

		public override int HttpBrowserPort
		{
			get
			{
				// Reads its own option rather than the one the base class uses, and falls back to
				// 19444 when that option is zero or less, so both applications keep distinct
				// default ports.
				return (OptionManager.CurrentOption.HttpBrowserLinkerPVMPort <= 0) ? 19444 : OptionManager.CurrentOption.HttpBrowserLinkerPVMPort;
			}
		}

		public override string EditionName
		{
			get
			{
				return (!LicenseManager.IsFreeEdition) ? StringTable.DecodeString(18817) : StringTable.DecodeString(18752);
			}
		}

		public override string Tagline
		{
			get
			{
				return StringTable.DecodeString(18872);
			}
		}

		public override string ConfigUrl
		{
			get
			{
				// ConfigUrl and ProxyUrl each pass a fixed entry through AppendBaseUrl, gaining
				// the edition suffix only in the free edition.
				return this.AppendBaseUrl(StringTable.DecodeString(18879));
			}
		}

		public override string BaseUrl
		{
			get
			{
				// Every inherited link built on BaseUrl (help, forum, docs, company, installer,
				// formatted URLs) picks up the edition suffix through this value.
				return this.AppendBaseUrl(StringTable.DecodeString(18702));
			}
		}

		public override string Vendor
		{
			get
			{
				return StringTable.DecodeString(18944);
			}
		}

		public override string ProxyUrl
		{
			get
			{
				return this.AppendBaseUrl(StringTable.DecodeString(19063));
			}
		}

		public override string Manifest
		{
			get
			{
				return StringTable.DecodeString(19122);
			}
		}

		public override string DefaultFolder
		{
			get
			{
				return StringTable.DecodeString(19223);
			}
		}

		public override string Codename
		{
			get
			{
				return StringTable.DecodeString(19230);
			}
		}

		public override Daldevel.RemoteDesktopManager.UserLicenseType LicenseType
		{
			get
			{
				// Standard for a paid edition, Free otherwise; the base default is never returned
				// here.
				return (!LicenseManager.IsFreeEdition) ? Daldevel.RemoteDesktopManager.UserLicenseType.Standard : Daldevel.RemoteDesktopManager.UserLicenseType.Free;
			}
		}

		public override string Publisher
		{
			get
			{
				return StringTable.DecodeString(19261);
			}
		}

		public override string Website
		{
			get
			{
				return StringTable.DecodeString(19360);
			}
		}

		public override string HelpFile
		{
			get
			{
				return StringTable.DecodeString(19469);
			}
		}

		public override string Changelog
		{
			get
			{
				return StringTable.DecodeString(19560);
			}
		}

		public override string Series
		{
			get
			{
				return StringTable.DecodeString(17156);
			}
		}

		public override string Channel
		{
			get
			{
				return StringTable.DecodeString(19651);
			}
		}

		public override string Footer
		{
			get
			{
				return StringTable.DecodeString(19722);
			}
		}

		public override string Category
		{
			get
			{
				return StringTable.DecodeString(19841);
			}
		}

		public override bool SupportsConnectionType(Daldevel.RemoteDesktopManager.ConnectionType connectionType)
		{
			// Only the three container-like types return true; every other connection type is
			// reported as unsupported.
			return connectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group || connectionType == Daldevel.RemoteDesktopManager.ConnectionType.Container || connectionType == Daldevel.RemoteDesktopManager.ConnectionType.Folder;
		}

		public override ImageResource IconLarge
		{
			get
			{
				// Each icon getter calls ImageLoader.LoadImage on every read; IconSmall and
				// IconCompact use the same image key.
				return ImageLoader.LoadImage(ImageKey.ApplicationVault48x48);
			}
		}

		public override ImageResource IconSmall
		{
			get
			{
				return ImageLoader.LoadImage(ImageKey.ApplicationVaultSmall);
			}
		}

		public override ImageResource IconMedium
		{
			get
			{
				return ImageLoader.LoadImage(ImageKey.ApplicationVaultLarge);
			}
		}

		public override ImageResource IconCompact
		{
			get
			{
				return ImageLoader.LoadImage(ImageKey.ApplicationVaultSmall);
			}
		}

		public override ImageResource IconTray
		{
			get
			{
				// Replaces the base fallback to IconSmall with a dedicated tray template image.
				return ImageLoader.LoadImage(ImageKey.ApplicationVaultTrayTemplate);
			}
		}

		public override string[] Tags
		{
			get
			{
				// Tags and Aliases each return a fresh one-element array holding the same entry as
				// DefaultFolder.
				return new string[]
				{
					StringTable.DecodeString(19223)
				};
			}
		}

		public override string[] Aliases
		{
			get
			{
				return new string[]
				{
					StringTable.DecodeString(19223)
				};
			}
		}

		public override string Copyright
		{
			get
			{
				return StringTable.DecodeString(19932);
			}
		}

		public override string Notice
		{
			get
			{
				return StringTable.DecodeString(20033);
			}
		}

		public override string Logo
		{
			get
			{
				return StringTable.DecodeString(20122);
			}
		}

		public override string Splash
		{
			get
			{
				return StringTable.DecodeString(20197);
			}
		}

		public override string LicenseFile
		{
			get
			{
				// Like Title, the license file entry is chosen per call from the current edition.
				return (!LicenseManager.IsFreeEdition) ? StringTable.DecodeString(20501) : StringTable.DecodeString(20347);
			}
		}
	}
}
