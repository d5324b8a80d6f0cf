/*
 * Describes one application to the rest of the program. Subclasses supply the title, product,
 * type, source, base URLs and icons, and this class derives display text, help, forum, docs,
 * install and update links, the browser-link port and icon fallbacks from them. No value is
 * cached: getters recompute on each access from string-table entries, the subclass values and the
 * current license and option state, so a switch between free and paid edition changes their
 * results at once. URL getters build on BaseUrl or AppendBaseUrl, whose output depends on whether
 * the edition is free.
 */
using System;

namespace App
{
	/// <summary>
	/// Abstract members must be supplied by each subclass; the virtual ones carry defaults that a
	/// subclass can override one by one.
	/// </summary>
	public abstract class ApplicationBase : ApplicationInfo
	{
		public abstract string Title { get; }

		public abstract Product.ProductNames Product { get; }

		public abstract string ShortName { get; }

		public abstract Daldevel.RemoteDesktopManager.ApplicationType Type { get; }

		public abstract string WebsiteUrl { get; }

		public abstract string SupportUrl { get; }

		public abstract Daldevel.RemoteDesktopManager.ApplicationSource Source { get; }

		public abstract string ApiUrl { get; }

		public abstract string ConfigUrl { get; }

		public abstract string BaseUrl { get; }

		public abstract ImageResource IconLarge { get; }

		public abstract ImageResource IconSmall { get; }

		public abstract ImageResource IconMedium { get; }

		public abstract ImageResource IconCompact { get; }

		public string DisplayName
		{
			get
			{
				// Strips every occurrence of one string-table substring from Title, so DisplayName
				// follows whichever title the subclass returns for the current edition.
				return this.Title.Replace(StringTable.DecodeString(1181), string.Empty);
			}
		}

		public virtual string Description
		{
			get
			{
				return StringTable.DecodeString(16633);
			}
		}

		public string CompanyUrl
		{
			get
			{
				// Concatenates BaseUrl, a fixed segment, the bundle version with one substring
				// removed, and a trailing segment; InstallerUrl reuses that same trailing segment
				// without the version part.
				return this.BaseUrl + StringTable.DecodeString(16642) + AppInfo.BundleVersion.Replace(StringTable.DecodeString(16655), string.Empty) + StringTable.DecodeString(16658);
			}
		}

		public virtual int HttpBrowserPort
		{
			get
			{
				// A configured port of zero or less counts as unset, so a negative option value
				// yields 19443 rather than an invalid port.
				return (OptionManager.CurrentOption.HttpBrowserLinkerRDMPort <= 0) ? 19443 : OptionManager.CurrentOption.HttpBrowserLinkerRDMPort;
			}
		}

		public virtual bool IsAvailable
		{
			get
			{
				return true;
			}
		}

		public virtual string EditionName
		{
			get
			{
				// Chosen per call from the license state: one string-table entry for a paid
				// edition, another for the free one.
				return (!LicenseManager.IsFreeEdition) ? StringTable.DecodeString(16732) : StringTable.DecodeString(16667);
			}
		}

		public virtual string Tagline
		{
			get
			{
				return StringTable.DecodeString(16787);
			}
		}

		public virtual string Copyright
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string Notice
		{
			get
			{
				return string.Empty;
			}
		}

		public string HelpUrl
		{
			get
			{
				// HelpUrl, ForumUrl and DocsUrl each append a fixed segment to BaseUrl, so they
				// inherit whatever edition suffix BaseUrl carries.
				return this.BaseUrl + StringTable.DecodeString(16794);
			}
		}

		public string ForumUrl
		{
			get
			{
				return this.BaseUrl + StringTable.DecodeString(16803);
			}
		}

		public string DocsUrl
		{
			get
			{
				return this.BaseUrl + StringTable.DecodeString(16812);
			}
		}

		public virtual string Vendor
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string ProxyUrl
		{
			get
			{
				return null;
			}
		}

		public virtual string Manifest
		{
			get
			{
				return null;
			}
		}

		public string ShortKey
		{
			get
			{
				return this.ShortName;
			}
		}

		public virtual string DefaultFolder
		{
			get
			{
				return StringTable.DecodeString(16821);
			}
		}

		public string TempUrl
		{
			get
			{
				// TempUrl, InstallUrl and UpdateUrl pass ShortName through AppendBaseUrl before
				// adding their segment, so in the free edition the short name loses a trailing
				// slash and gains the edition suffix first.
				return this.AppendBaseUrl(this.ShortName) + StringTable.DecodeString(16828);
			}
		}

		public string InstallUrl
		{
			get
			{
				return this.AppendBaseUrl(this.ShortName) + StringTable.DecodeString(16845);
			}
		}

		public string UpdateUrl
		{
			get
			{
				return this.AppendBaseUrl(this.ShortName) + StringTable.DecodeString(16862);
			}
		}

		public virtual string ProgramName
		{
			get
			{
				return StringTable.DecodeString(16887);
			}
		}

		public virtual string LicenseFile
		{
			get
			{
				return null;
			}
		}

		public virtual string Publisher
		{
			get
			{
				return StringTable.DecodeString(16946);
			}
		}

		public virtual string Website
		{
			get
			{
				return StringTable.DecodeString(17047);
			}
		}

		public virtual string HelpFile
		{
			get
			{
				return null;
			}
		}

		public virtual string Changelog
		{
			get
			{
				return null;
			}
		}

		public virtual string Series
		{
			get
			{
				return StringTable.DecodeString(17156);
			}
		}

		public virtual string Arguments
		{
			get
			{
				return StringTable.DecodeString(17213);
			}
		}

		public virtual string Label
		{
			get
			{
				return StringTable.DecodeString(17278);
			}
		}

		public virtual string Caption
		{
			get
			{
				return StringTable.DecodeString(17335);
			}
		}

		public virtual string Hint
		{
			get
			{
				return StringTable.DecodeString(17400);
			}
		}

		public virtual string Summary
		{
			get
			{
				return StringTable.DecodeString(17459);
			}
		}

		public virtual string Banner
		{
			get
			{
				return StringTable.DecodeString(17522);
			}
		}

		public virtual string Logo
		{
			get
			{
				return StringTable.DecodeString(17585);
			}
		}

		public virtual string Splash
		{
			get
			{
				return null;
			}
		}

		public virtual string Channel
		{
			get
			{
				return StringTable.DecodeString(17642);
			}
		}

		public virtual string Feature
		{
			get
			{
				return StringTable.DecodeString(17715);
			}
		}

		public virtual string Edition
		{
			get
			{
				return StringTable.DecodeString(17812);
			}
		}

		public virtual string Footer
		{
			get
			{
				return StringTable.DecodeString(17939);
			}
		}

		public virtual string Tooltip
		{
			get
			{
				return null;
			}
		}

		public virtual string Subtitle
		{
			get
			{
				return null;
			}
		}

		public virtual string Prefix
		{
			get
			{
				return null;
			}
		}

		public virtual string Slogan
		{
			get
			{
				return StringTable.DecodeString(18034);
			}
		}

		public virtual string Category
		{
			get
			{
				return StringTable.DecodeString(18081);
			}
		}

		public virtual Daldevel.RemoteDesktopManager.UserLicenseType LicenseType
		{
			get
			{
				return Daldevel.RemoteDesktopManager.UserLicenseType.Default;
			}
		}

		public virtual bool SupportsConnectionType(Daldevel.RemoteDesktopManager.ConnectionType connectionType)
		{
			// By default no connection type is supported; subclasses opt in to specific types.
			return false;
		}

		/// <summary>
		/// Empty hook for subclasses that need setup work.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Used to adjust a URL or name for the current edition; callers pass an empty string when
		/// they want only the edition part.
		/// </summary>
		protected string AppendBaseUrl(string url = "")
		{
			if (LicenseManager.IsFreeEdition)
			{
				// Free edition: null becomes empty, one trailing slash is removed and a fixed
				// suffix is appended, so for an empty input the result is just that suffix.
				return Daldevel.Utils.StringUtils.RemoveTraillingSlash(Daldevel.Utils.StringUtils.NullToEmpty(url)) + StringTable.DecodeString(18174);
			}
			// Paid edition returns the input untouched, including null.
			return url;
		}

		public virtual ImageResource IconTray
		{
			get
			{
				// Falls back to the small icon unless a subclass supplies a dedicated tray image;
				// IconDefault likewise falls back to IconMedium.
				return this.IconSmall;
			}
		}

		public Daldevel.RemoteDesktopManager.ApplicationPlatform Platform
		{
			get
			{
				// Not virtual, so every subclass reports the Mac platform.
				return Daldevel.RemoteDesktopManager.ApplicationPlatform.Mac;
			}
		}

		public virtual ImageResource IconDefault
		{
			get
			{
				return this.IconMedium;
			}
		}

		public virtual string[] Tags
		{
			get
			{
				// A new array on each call, so a caller that edits it does not affect later reads;
				// it holds the same entry as the default DefaultFolder.
				return new string[]
				{
					StringTable.DecodeString(16821)
				};
			}
		}

		public virtual ImageResource DefaultIcon
		{
			get
			{
				return DataSourceImages.DefaultIcon;
			}
		}

		public virtual string[] Aliases
		{
			get
			{
				return new string[0];
			}
		}

		public string InstallerUrl
		{
			get
			{
				return this.BaseUrl + StringTable.DecodeString(16658);
			}
		}

		public virtual string Codename
		{
			get
			{
				return StringTable.DecodeString(18183);
			}
		}

		public string FormattedUrl
		{
			get
			{
				// FormattedUrl and FormattedBaseUrl insert into the same format template, the
				// first with BaseUrl plus an extra segment, the second with BaseUrl alone.
				return string.Format(StringTable.DecodeString(18240), this.BaseUrl + StringTable.DecodeString(18335));
			}
		}

		public string FormattedBaseUrl
		{
			get
			{
				return string.Format(StringTable.DecodeString(18240), this.BaseUrl);
			}
		}
	}
}
