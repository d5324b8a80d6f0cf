using System;
using System.Linq;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the application's description (<see cref="ApplicationBase"/>): the names, folders, files,
	/// registry keys and placeholder icons worked out from the application's title, short name, type and
	/// web site.
	/// </summary>
	public abstract class ApplicationInfo
	{
		private ImageResource emptyIcon;
		private ImageResource errorIcon;
		private ImageResource loadingIcon;
		private ImageResource placeholderIcon;
		private ImageResource unknownConnectionIcon;

		private ApplicationBase Application => (ApplicationBase)this;

		#region Names

		/// <summary>The product's name (the vault has its own title).</summary>
		public string ProductName => Application.Type == ApplicationType.Vault ? Application.Title : StringTable.DecodeString(35100);

		/// <summary>The product's code used by licences.</summary>
		public string ProductCode => Application.ShortName;

		/// <summary>The application's name shown to the user.</summary>
		public string ApplicationName => Application.Title;

		/// <summary>The tag of the application (its short name).</summary>
		public string ApplicationTag => Application.ShortName;

		/// <summary>The bundle identifier of the application.</summary>
		public string BundleIdentifier => Foundation.NSBundle.MainBundle.BundleIdentifier;

		/// <summary>The application's version.</summary>
		public string ApplicationVersion => Diagnostics2.AppInfo.VersionText;

		/// <summary>The platform of the client.</summary>
		public ApplicationPlatform ClientPlatform => Application.Platform;

		/// <summary>The operating system.</summary>
		public PlatformID SystemPlatform => Environment.OSVersion.Platform;

		/// <summary>The product type of enterprise licence keys.</summary>
		public ApplicationEdition EnterpriseProductType => ApplicationEdition.Enterprise;

		/// <summary>The product type of the online licences the application uses (enterprise).</summary>
		public SubscriptionProductType OnlineLicenseType => SubscriptionProductType.ENTERPRISE;

		/// <summary>The title of the export prompt.</summary>
		public string ExportDialogTitle => "Export - " + Application.Title;

		/// <summary>The extension of the entry files.</summary>
		public string FileExtension => StringTable.DecodeString(16633);

		#endregion

		#region Folders, files, registry

		/// <summary>The folder of the application's data.</summary>
		public string ApplicationFolderName => ProductName;

		/// <summary>The suffix of the data folder (the vault's data is kept apart).</summary>
		public string DataFolderSuffix => Application.Type == ApplicationType.Vault ? " " + Application.ShortName : string.Empty;

		/// <summary>The data folder's name.</summary>
		public string DataFolderName => StringTable.DecodeString(35100) + DataFolderSuffix;

		/// <summary>The folder of the product's files in the options folder.</summary>
		public string ProductFolder => ProductName;

		/// <summary>The folder of the default files beside the executable.</summary>
		public string DefaultsFolderName => "Defaults";

		/// <summary>The folder of the profiles.</summary>
		public string ProfilesFolderName => "Profiles";

		/// <summary>The folder of the templates.</summary>
		public string TemplatesFolderName => "Templates";

		/// <summary>The settings file's name.</summary>
		public string SettingsFileName => ProductName.Replace(" ", string.Empty) + ".cfg";

		/// <summary>The registry key of the application.</summary>
		public string RegistryKeyPath => @"Software\Daldevel\" + ProductName;

		/// <summary>The registry key of the application's options.</summary>
		public string RegistryPath => RegistryKeyPath;

		#endregion

		#region Web pages

		/// <summary>The page that compares the editions.</summary>
		public string EditionUsageUrl => Application.BaseUrl + "editions";

		/// <summary>The page to renew an expired upgrade period.</summary>
		public string InvalidUpgradeUrl => Application.BaseUrl + "renew";

		#endregion

		#region Machine

		/// <summary>The hardware address of the first working network interface.</summary>
		public PhysicalAddress MacAddress
		{
			get
			{
				NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
					.Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					.FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
				return adapter == null ? PhysicalAddress.None : adapter.GetPhysicalAddress();
			}
		}

		#endregion

		#region Icons (blank placeholders)

		/// <summary>Icon of an empty entry.</summary>
		public ImageResource EmptyIcon => emptyIcon ?? (emptyIcon = new TaggedImage { Tag = nameof(EmptyIcon) });

		/// <summary>Icon of an entry in error.</summary>
		public ImageResource ErrorIcon => errorIcon ?? (errorIcon = new TaggedImage { Tag = nameof(ErrorIcon) });

		/// <summary>Icon of an entry being loaded.</summary>
		public ImageResource LoadingIcon => loadingIcon ?? (loadingIcon = new TaggedImage { Tag = nameof(LoadingIcon) });

		/// <summary>Icon shown until an entry's own icon is there.</summary>
		public ImageResource PlaceholderIcon => placeholderIcon ?? (placeholderIcon = new TaggedImage { Tag = nameof(PlaceholderIcon) });

		/// <summary>Icon of an entry of an unknown type.</summary>
		public ImageResource UnknownConnectionIcon => unknownConnectionIcon ?? (unknownConnectionIcon = new TaggedImage { Tag = nameof(UnknownConnectionIcon) });

		#endregion
	}
}
