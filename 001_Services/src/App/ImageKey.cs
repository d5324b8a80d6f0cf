namespace App
{
	/// <summary>
	/// The key of one of the program's built-in icons, as given to <see cref="ImageLoader.LoadImage"/>
	/// (a key converts to its name).
	/// </summary>
	public sealed class ImageKey
	{
		private readonly string name;

		private ImageKey(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The name of the icon.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Returns the name of the icon.
		/// </summary>
		public override string ToString()
		{
			return this.name;
		}

		/// <summary>
		/// Gives the name of the icon.
		/// </summary>
		public static implicit operator string(ImageKey key)
		{
			return key == null ? null : key.name;
		}

		private static readonly System.Lazy<System.Resources.ResourceManager> resourceManager =
			new System.Lazy<System.Resources.ResourceManager>(() => new TextResourceManager(typeof(ImageKey), key => ImageLoader.LoadImage(key as ImageKey)));

		/// <summary>
		/// The icons by key name: <c>GetObject(name)</c> gives the <see cref="ImageResource"/>.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			get { return resourceManager.Value; }
		}

		/// <summary>
		/// Key of the large (32 x 32) icon: Add On Missing.
		/// </summary>
		public static ImageKey AddOnMissingLarge { get; } = new ImageKey("AddOnMissingLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Add On Missing.
		/// </summary>
		public static ImageKey AddOnMissingSmall { get; } = new ImageKey("AddOnMissingSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Adsense.
		/// </summary>
		public static ImageKey AdsenseLarge { get; } = new ImageKey("AdsenseLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Amazon.
		/// </summary>
		public static ImageKey AmazonLarge { get; } = new ImageKey("AmazonLarge");

		/// <summary>ApplicationVault48x48 image.</summary>
		public static ImageKey ApplicationVault48x48 { get; } = new ImageKey("ApplicationVault48x48");

		/// <summary>ApplicationVaultLarge image.</summary>
		public static ImageKey ApplicationVaultLarge { get; } = new ImageKey("ApplicationVaultLarge");

		/// <summary>ApplicationVaultSmall image.</summary>
		public static ImageKey ApplicationVaultSmall { get; } = new ImageKey("ApplicationVaultSmall");

		/// <summary>ApplicationVaultTrayTemplate image.</summary>
		public static ImageKey ApplicationVaultTrayTemplate { get; } = new ImageKey("ApplicationVaultTrayTemplate");

		/// <summary>
		/// Key of the large (32 x 32) icon: Aol.
		/// </summary>
		public static ImageKey AolLarge { get; } = new ImageKey("AolLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Apple.
		/// </summary>
		public static ImageKey AppleLarge { get; } = new ImageKey("AppleLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Bankof America.
		/// </summary>
		public static ImageKey BankofAmericaLarge { get; } = new ImageKey("BankofAmericaLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Barclays.
		/// </summary>
		public static ImageKey BarclaysLarge { get; } = new ImageKey("BarclaysLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Auto Discover Autofill.
		/// </summary>
		public static ImageKey BatchActionAutoDiscoverAutofillLarge { get; } = new ImageKey("BatchActionAutoDiscoverAutofillLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Auto Discover Autofill.
		/// </summary>
		public static ImageKey BatchActionAutoDiscoverAutofillSmall { get; } = new ImageKey("BatchActionAutoDiscoverAutofillSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Automatic Autofill.
		/// </summary>
		public static ImageKey BatchActionAutomaticAutofillLarge { get; } = new ImageKey("BatchActionAutomaticAutofillLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Automatic Autofill.
		/// </summary>
		public static ImageKey BatchActionAutomaticAutofillSmall { get; } = new ImageKey("BatchActionAutomaticAutofillSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Convert Terminal To PuTTY.
		/// </summary>
		public static ImageKey BatchActionConvertDaldevelTerminalToPuttyRebexLarge { get; } = new ImageKey("BatchActionConvertDaldevelTerminalToPuttyRebexLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Convert Terminal To PuTTY.
		/// </summary>
		public static ImageKey BatchActionConvertDaldevelTerminalToPuttyRebexSmall { get; } = new ImageKey("BatchActionConvertDaldevelTerminalToPuttyRebexSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Convert PuTTY To Terminal.
		/// </summary>
		public static ImageKey BatchActionConvertPuttyRebexToDaldevelTerminalLarge { get; } = new ImageKey("BatchActionConvertPuttyRebexToDaldevelTerminalLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Convert PuTTY To Terminal.
		/// </summary>
		public static ImageKey BatchActionConvertPuttyRebexToDaldevelTerminalSmall { get; } = new ImageKey("BatchActionConvertPuttyRebexToDaldevelTerminalSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Custom AppleScript.
		/// </summary>
		public static ImageKey BatchActionCustomAppleScriptLarge { get; } = new ImageKey("BatchActionCustomAppleScriptLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Custom AppleScript.
		/// </summary>
		public static ImageKey BatchActionCustomAppleScriptSmall { get; } = new ImageKey("BatchActionCustomAppleScriptSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Detect MAC Addresses.
		/// </summary>
		public static ImageKey BatchActionDetectMacAddressesLarge { get; } = new ImageKey("BatchActionDetectMacAddressesLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Detect MAC Addresses.
		/// </summary>
		public static ImageKey BatchActionDetectMacAddressesSmall { get; } = new ImageKey("BatchActionDetectMacAddressesSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Blogger.
		/// </summary>
		public static ImageKey BloggerLarge { get; } = new ImageKey("BloggerLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: CIBC.
		/// </summary>
		public static ImageKey CIBCLarge { get; } = new ImageKey("CIBCLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Chase.
		/// </summary>
		public static ImageKey ChaseLarge { get; } = new ImageKey("ChaseLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Cisco Any Connect VPN.
		/// </summary>
		public static ImageKey CiscoAnyConnectVPNLarge { get; } = new ImageKey("CiscoAnyConnectVPNLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Cisco Any Connect VPN.
		/// </summary>
		public static ImageKey CiscoAnyConnectVPNSmall { get; } = new ImageKey("CiscoAnyConnectVPNSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Citigroup.
		/// </summary>
		public static ImageKey CitigroupLarge { get; } = new ImageKey("CitigroupLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Contact Default.
		/// </summary>
		public static ImageKey ContactDefaultLarge { get; } = new ImageKey("ContactDefaultLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Contact Default.
		/// </summary>
		public static ImageKey ContactDefaultSmall { get; } = new ImageKey("ContactDefaultSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Craigslist.
		/// </summary>
		public static ImageKey CraigslistLarge { get; } = new ImageKey("CraigslistLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Credential Default.
		/// </summary>
		public static ImageKey CredentialDefaultLarge { get; } = new ImageKey("CredentialDefaultLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Credential Default.
		/// </summary>
		public static ImageKey CredentialDefaultSmall { get; } = new ImageKey("CredentialDefaultSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Daily Motion.
		/// </summary>
		public static ImageKey DailyMotionLarge { get; } = new ImageKey("DailyMotionLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Dashboard Ftp.
		/// </summary>
		public static ImageKey DashboardFtpLarge { get; } = new ImageKey("DashboardFtpLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Dashboard S Ftp.
		/// </summary>
		public static ImageKey DashboardSFtpLarge { get; } = new ImageKey("DashboardSFtpLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Dashboard Session.
		/// </summary>
		public static ImageKey DashboardSessionLarge { get; } = new ImageKey("DashboardSessionLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Dashboard Session.
		/// </summary>
		public static ImageKey DashboardSessionSmall { get; } = new ImageKey("DashboardSessionSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Data Entry Account.
		/// </summary>
		public static ImageKey DataEntryAccountLarge { get; } = new ImageKey("DataEntryAccountLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Data Entry Account.
		/// </summary>
		public static ImageKey DataEntryAccountSmall { get; } = new ImageKey("DataEntryAccountSmall");

		/// <summary>
		/// Key of the small (16 x 16) icon: Data Entry.
		/// </summary>
		public static ImageKey DataEntrySmall { get; } = new ImageKey("DataEntrySmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Data Source Ftp.
		/// </summary>
		public static ImageKey DataSourceFtpLarge { get; } = new ImageKey("DataSourceFtpLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Data Source Ftp.
		/// </summary>
		public static ImageKey DataSourceFtpSmall { get; } = new ImageKey("DataSourceFtpSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Data Source S Ftp.
		/// </summary>
		public static ImageKey DataSourceSFtpLarge { get; } = new ImageKey("DataSourceSFtpLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Data Source S Ftp.
		/// </summary>
		public static ImageKey DataSourceSFtpSmall { get; } = new ImageKey("DataSourceSFtpSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Dell.
		/// </summary>
		public static ImageKey DellLarge { get; } = new ImageKey("DellLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Digg.
		/// </summary>
		public static ImageKey DiggLarge { get; } = new ImageKey("DiggLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Document Default.
		/// </summary>
		public static ImageKey DocumentDefaultLarge { get; } = new ImageKey("DocumentDefaultLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Document Default.
		/// </summary>
		public static ImageKey DocumentDefaultSmall { get; } = new ImageKey("DocumentDefaultSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Drop Box.
		/// </summary>
		public static ImageKey DropBoxLarge { get; } = new ImageKey("DropBoxLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Ebay.
		/// </summary>
		public static ImageKey EbayLarge { get; } = new ImageKey("EbayLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Evernote.
		/// </summary>
		public static ImageKey EvernoteLarge { get; } = new ImageKey("EvernoteLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Facebook.
		/// </summary>
		public static ImageKey FacebookLarge { get; } = new ImageKey("FacebookLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Flickr.
		/// </summary>
		public static ImageKey FlickrLarge { get; } = new ImageKey("FlickrLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: G Mail.
		/// </summary>
		public static ImageKey GMailLarge { get; } = new ImageKey("GMailLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Go Daddy.
		/// </summary>
		public static ImageKey GoDaddyLarge { get; } = new ImageKey("GoDaddyLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Goldman Sachs.
		/// </summary>
		public static ImageKey GoldmanSachsLarge { get; } = new ImageKey("GoldmanSachsLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Google Apps.
		/// </summary>
		public static ImageKey GoogleAppsLarge { get; } = new ImageKey("GoogleAppsLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Group Folder.
		/// </summary>
		public static ImageKey GroupFolderLarge { get; } = new ImageKey("GroupFolderLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Group Folder.
		/// </summary>
		public static ImageKey GroupFolderSmall { get; } = new ImageKey("GroupFolderSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Group.
		/// </summary>
		public static ImageKey GroupLarge { get; } = new ImageKey("GroupLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Group Root.
		/// </summary>
		public static ImageKey GroupRootLarge { get; } = new ImageKey("GroupRootLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Group Root.
		/// </summary>
		public static ImageKey GroupRootSmall { get; } = new ImageKey("GroupRootSmall");

		/// <summary>
		/// Key of the small (16 x 16) icon: Group.
		/// </summary>
		public static ImageKey GroupSmall { get; } = new ImageKey("GroupSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: HSBC.
		/// </summary>
		public static ImageKey HSBCLarge { get; } = new ImageKey("HSBCLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: I Cloud.
		/// </summary>
		public static ImageKey ICloudLarge { get; } = new ImageKey("ICloudLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: ING.
		/// </summary>
		public static ImageKey INGLarge { get; } = new ImageKey("INGLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Imdb.
		/// </summary>
		public static ImageKey ImdbLarge { get; } = new ImageKey("ImdbLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Itune.
		/// </summary>
		public static ImageKey ItuneLarge { get; } = new ImageKey("ItuneLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Last Fm.
		/// </summary>
		public static ImageKey LastFmLarge { get; } = new ImageKey("LastFmLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Linked In.
		/// </summary>
		public static ImageKey LinkedInLarge { get; } = new ImageKey("LinkedInLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Live.
		/// </summary>
		public static ImageKey LiveLarge { get; } = new ImageKey("LiveLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Live Mail.
		/// </summary>
		public static ImageKey LiveMailLarge { get; } = new ImageKey("LiveMailLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Log Me In.
		/// </summary>
		public static ImageKey LogMeInLarge { get; } = new ImageKey("LogMeInLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: MSDN.
		/// </summary>
		public static ImageKey MSDNLarge { get; } = new ImageKey("MSDNLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Macro Script Session Tool.
		/// </summary>
		public static ImageKey MacroScriptSessionToolLarge { get; } = new ImageKey("MacroScriptSessionToolLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Macro Script Session Tool.
		/// </summary>
		public static ImageKey MacroScriptSessionToolSmall { get; } = new ImageKey("MacroScriptSessionToolSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Metlife.
		/// </summary>
		public static ImageKey MetlifeLarge { get; } = new ImageKey("MetlifeLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Morgan Stanley.
		/// </summary>
		public static ImageKey MorganStanleyLarge { get; } = new ImageKey("MorganStanleyLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: My Space.
		/// </summary>
		public static ImageKey MySpaceLarge { get; } = new ImageKey("MySpaceLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Netflix.
		/// </summary>
		public static ImageKey NetflixLarge { get; } = new ImageKey("NetflixLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Office 365.
		/// </summary>
		public static ImageKey Office365Large { get; } = new ImageKey("Office365Large");

		/// <summary>
		/// Key of the large (32 x 32) icon: Open VPN.
		/// </summary>
		public static ImageKey OpenVPNLarge { get; } = new ImageKey("OpenVPNLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Open VPN.
		/// </summary>
		public static ImageKey OpenVPNSmall { get; } = new ImageKey("OpenVPNSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Pandora.
		/// </summary>
		public static ImageKey PandoraLarge { get; } = new ImageKey("PandoraLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Paypal.
		/// </summary>
		public static ImageKey PaypalLarge { get; } = new ImageKey("PaypalLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Picasa.
		/// </summary>
		public static ImageKey PicasaLarge { get; } = new ImageKey("PicasaLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Reddit.
		/// </summary>
		public static ImageKey RedditLarge { get; } = new ImageKey("RedditLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Regnow.
		/// </summary>
		public static ImageKey RegnowLarge { get; } = new ImageKey("RegnowLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Ribbon Execute Macro.
		/// </summary>
		public static ImageKey RibbonExecuteMacroLarge { get; } = new ImageKey("RibbonExecuteMacroLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Ribbon Import.
		/// </summary>
		public static ImageKey RibbonImportLarge { get; } = new ImageKey("RibbonImportLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Ribbon Template Group.
		/// </summary>
		public static ImageKey RibbonTemplateGroupLarge { get; } = new ImageKey("RibbonTemplateGroupLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Ribbon Template Group.
		/// </summary>
		public static ImageKey RibbonTemplateGroupSmall { get; } = new ImageKey("RibbonTemplateGroupSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Royal Bank.
		/// </summary>
		public static ImageKey RoyalBankLarge { get; } = new ImageKey("RoyalBankLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Salesforce.
		/// </summary>
		public static ImageKey SalesforceLarge { get; } = new ImageKey("SalesforceLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Session Add On.
		/// </summary>
		public static ImageKey SessionAddOnLarge { get; } = new ImageKey("SessionAddOnLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Session Add On.
		/// </summary>
		public static ImageKey SessionAddOnSmall { get; } = new ImageKey("SessionAddOnSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Session Explorer.
		/// </summary>
		public static ImageKey SessionExplorerLarge { get; } = new ImageKey("SessionExplorerLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Session Explorer.
		/// </summary>
		public static ImageKey SessionExplorerSmall { get; } = new ImageKey("SessionExplorerSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Session Web Dav.
		/// </summary>
		public static ImageKey SessionWebDavLarge { get; } = new ImageKey("SessionWebDavLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Session Web Dav.
		/// </summary>
		public static ImageKey SessionWebDavSmall { get; } = new ImageKey("SessionWebDavSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Shareit.
		/// </summary>
		public static ImageKey ShareitLarge { get; } = new ImageKey("ShareitLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Skype.
		/// </summary>
		public static ImageKey SkypeLarge { get; } = new ImageKey("SkypeLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Skype.
		/// </summary>
		public static ImageKey SkypeSmall { get; } = new ImageKey("SkypeSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Status Connected.
		/// </summary>
		public static ImageKey StatusConnectedLarge { get; } = new ImageKey("StatusConnectedLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: Status Connected.
		/// </summary>
		public static ImageKey StatusConnectedSmall { get; } = new ImageKey("StatusConnectedSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Status Warning.
		/// </summary>
		public static ImageKey StatusWarningLarge { get; } = new ImageKey("StatusWarningLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Steam.
		/// </summary>
		public static ImageKey SteamLarge { get; } = new ImageKey("SteamLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Stumble Upon.
		/// </summary>
		public static ImageKey StumbleUponLarge { get; } = new ImageKey("StumbleUponLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: TD Bank.
		/// </summary>
		public static ImageKey TDBankLarge { get; } = new ImageKey("TDBankLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Tumblr.
		/// </summary>
		public static ImageKey TumblrLarge { get; } = new ImageKey("TumblrLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Twitter.
		/// </summary>
		public static ImageKey TwitterLarge { get; } = new ImageKey("TwitterLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: VPN Custom.
		/// </summary>
		public static ImageKey VPNCustomLarge { get; } = new ImageKey("VPNCustomLarge");

		/// <summary>
		/// Key of the small (16 x 16) icon: VPN Custom.
		/// </summary>
		public static ImageKey VPNCustomSmall { get; } = new ImageKey("VPNCustomSmall");

		/// <summary>
		/// Key of the large (32 x 32) icon: Vimeo.
		/// </summary>
		public static ImageKey VimeoLarge { get; } = new ImageKey("VimeoLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Wells Fargo.
		/// </summary>
		public static ImageKey WellsFargoLarge { get; } = new ImageKey("WellsFargoLarge");

		/// <summary>
		/// Key of the large (32 x 32) icon: Yahoo.
		/// </summary>
		public static ImageKey YahooLarge { get; } = new ImageKey("YahooLarge");
	}
}
