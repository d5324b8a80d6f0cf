/*
 * Supplies localized strings and culture handling for the application. ResourceLookup properties
 * return text either straight from the generated resource classes or, when DirectMode is off,
 * through the shared ResourceTranslator using a decoded key. The static constructor of
 * Localization records the thread culture at startup, builds the list of installed languages from
 * marker files under the executable directory, sorts it and puts a default entry first, and on
 * development computers scans the resource sets for keys to report. Initialize makes the
 * translator the ConfigSource default and registers the three resource managers with it, and the
 * Language setter pushes the chosen culture onto the current thread and refreshes the registered
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace App
{
	public static class Localization
	{
		/// <summary>
		/// Every property below follows one pattern: DirectMode picks the strongly typed resource
		/// property, otherwise the matching decoded key is passed to GetString.
		/// </summary>
		public static class ResourceLookup
		{
			/// <summary>
			/// Read on each property access, so changing it switches the source of all
			/// ResourceLookup text from then on.
			/// </summary>
			public static bool DirectMode { get; set; }

			/// <summary>
			/// Runs before the first access to any member of ResourceLookup, so DirectMode is true
			/// unless a caller later sets it to false.
			/// </summary>
			static ResourceLookup()
			{
			    DirectMode = true;
			}

			/// <summary>
			/// Forwards to Localization.Translator, the ResourceTranslator instance created in the
			/// Localization static constructor, so non-direct lookups go through its key rewriting
			/// and then through the base ConfigSource lookup.
			/// </summary>
			private static string GetString(string resourceName)
			{
			    return Localization.Translator.GetString(resourceName);
			}
			
			public static string CiscoVpnInstallationPath
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.CiscoVPNInstallationPathLabel : GetString(StringTable.DecodeString(968741));
				}
			}

			public static string CitrixInstallationPathApplication
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.CitrixInstallationPathApplicationName : GetString(StringTable.DecodeString(968800));
				}
			}
			
			public static string CitrixInstallationPath
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.CitrixInstallationPathLabel : GetString(StringTable.DecodeString(968875));
				}
			}

			public static string ClosingCiscoVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.ClosingCiscoVPNConnection : GetString(StringTable.DecodeString(968930));
				}
			}
			
			public static string ClosingSonicWallVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.ClosingSonicWallVPNConnection : GetString(StringTable.DecodeString(968981));
				}
			}

			public static string ClosingVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.ClosingVPNConnection : GetString(StringTable.DecodeString(969040));
				}
			}

			public static string DoYouWantToQuit
			{
				get
				{
					return (DirectMode) ? Messages.DoYouWantToQuit : GetString(StringTable.DecodeString(969081));
				}
			}

			public static string UnableToFindApplication
			{
				get
				{
				    return (DirectMode) ? Messages.UnableToFindTheApplication : GetString(StringTable.DecodeString(969112));
				}
			}

			public static string UnableToFindApplicationWithDefault
			{
				get
				{
				    return (DirectMode) ? Messages.UnableToFindTheApplicationWithDefault : GetString(StringTable.DecodeString(969112));
				}
			}
			
			public static string SelectRdpDrivesDevicesLater
			{
				get
				{
					return (DirectMode) ? LabelSource.FrmSelectRDPDrives_DevicesThatIPlugInLater : GetString(StringTable.DecodeString(969227));
				}
			}

			public static string SelectRdpDrivesDiskDrives
			{
				get
				{
					return (DirectMode) ? LabelSource.FrmSelectRDPDrives_DiskDrives : GetString(StringTable.DecodeString(969312));
				}
			}

			public static string SelectRdpDrivesPlugAndPlay
			{
				get
				{
					return (DirectMode) ? LabelSource.FrmSelectRDPDrives_PlugAndPlayDevices : GetString(StringTable.DecodeString(969371));
				}
			}
			
			public static string HpRgsInstallationPath
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.HpRGSInstallationPathLabel : GetString(StringTable.DecodeString(969446));
				}
			}

			public static string InstallationPathApplicationsGroup
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.InstallationPathApplicationsGroup : GetString(StringTable.DecodeString(969499));
				}
			}

			public static string MstscInstallationPath
			{
				get { return (DirectMode) ? ApplicationLabels.MstscInstallationPathLabel : GetString(StringTable.DecodeString(969566)); }
			}
			
			public static string NewVersionAvailable
			{
				get
				{
					return (DirectMode) ? Messages.NewVersionAvailable : GetString(StringTable.DecodeString(969619));
				}
			}

			public static string NewVersionAvailableGetInformation
			{
				get
				{
					return (DirectMode) ? Messages.NewVersionAvailableGetInformation : GetString(StringTable.DecodeString(969658));
				}
			}

			public static string OpeningCiscoVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.OpeningCiscoVPNConnection : GetString(StringTable.DecodeString(969725));
				}
			}

			public static string OpeningSonicWallVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.OpeningSonicWallVPNConnection : GetString(StringTable.DecodeString(969776));
				}
			}
			
			public static string OpeningVpnConnection
			{
				get
				{
					return (DirectMode) ? Messages.OpeningVPNConnection : GetString(StringTable.DecodeString(969835));
				}
			}
			
			public static string PingForVpn
			{
				get
				{
					return (DirectMode) ? Messages.PingForVPN : GetString(StringTable.DecodeString(969876));
				}
			}
			
			public static string RealVncInstallationPath
			{
				get { return (DirectMode) ? ApplicationLabels.RealVNCInstallationPathLabel : GetString(StringTable.DecodeString(969897)); }
			}

			public static string RealVncPlusInstallationPath
			{
				get { return (DirectMode) ? ApplicationLabels.RealVNCPlusInstallationPathLabel : GetString(StringTable.DecodeString(969954)); }
			}
			
			public static string SonicWallVpnInstallationPath
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.SonicWallVPNInstallationPathLabel : GetString(StringTable.DecodeString(970019));
				}
			}

			public static string TightVncInstallationPath
			{
				get { return (DirectMode) ? ApplicationLabels.TightVNCInstallationPathLabel : GetString(StringTable.DecodeString(970086)); }
			}

			public static string UltraVncInstallationPath
			{
				get
				{
					return (DirectMode) ? ApplicationLabels.UltraVNCInstallationPathLabel : GetString(StringTable.DecodeString(970145));
				}
			}

			public static string UnableToConnectCiscoVpn
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectCiscoVPN : GetString(StringTable.DecodeString(970204));
				}
			}
			
			public static string UnableToConnectCiscoVpnProfileNotSpecified
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectCiscoVPNProfileNotSpecified : GetString(StringTable.DecodeString(970251));
				}
			}
			
			public static string UnableToConnectCiscoVpnWithArguments
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectCiscoVPNWithArguments : GetString(StringTable.DecodeString(970336));
				}
			}
			
			public static string UnableToConnectSonicWallVpn
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectSonicWallVPN : GetString(StringTable.DecodeString(970409));
				}
			}
			
			public static string UnableToConnectSonicWallVpnMissingProfileParameter
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectSonicWallVPNMissingProfileParameter : GetString(StringTable.DecodeString(970464));
				}
			}

			public static string UnableToConnectVpnWithParameter
			{
				get
				{
					return (DirectMode) ? Messages.UnableToConnectVPNWithParameter : GetString(StringTable.DecodeString(970565));
				}
			}

			public static string UnableToDisconnectCiscoVpn
			{
				get
				{
					return (DirectMode) ? Messages.UnableToDisconnectCiscoVPN : GetString(StringTable.DecodeString(970628));
				}
			}

			public static string UnableToDisconnectSonicWallVpn
			{
				get
				{
					return (DirectMode) ? Messages.UnableToDisconnectSonicWallVPN : GetString(StringTable.DecodeString(970681));
				}
			}

			public static string UnableToDisconnectVpnWithRasdial
			{
				get
				{
					return (DirectMode) ? Messages.UnableToDisconnectVPNWithRasdial : GetString(StringTable.DecodeString(970742));
				}
			}
			
			public static string UnableToFindTheDownloadedSetup
			{
				get
				{
					return (DirectMode) ? Messages.UnableToFindTheDownloadedSetup : GetString(StringTable.DecodeString(970807));
				}
			}
			
			public static string UnableToFindThePath
			{
				get
				{
					return (DirectMode) ? Messages.UnableToFindThePath : GetString(StringTable.DecodeString(970868));
				}
			}

			public static string UnableToOpenCommunicationSessionContinue
			{
				get
				{
					return (DirectMode) ? Messages.UnableToOpenCommunicationSessionContinue : GetString(StringTable.DecodeString(970907));
				}
			}
			
			public static string UnableToOpenVpnContinue
			{
				get
				{
					return (DirectMode) ? Messages.UnableToOpenVPNContinue : GetString(StringTable.DecodeString(970988));
				}
			}

			public static string UnableToUpdateOtherInstanceRunning
			{
				get
				{
					return (DirectMode) ? Messages.UnableToUpdateOtherInstanceRunning : GetString(StringTable.DecodeString(971035));
				}
			}
			
			public static string VersionIsUpToDate
			{
				get
				{
					return (DirectMode) ? Messages.VersionIsUpToDate : GetString(StringTable.DecodeString(971104));
				}
			}
			
			public static string VersionIsUpToDateMoreDownload
			{
				get
				{
					return (DirectMode) ? Messages.VersionIsUpToDateMoreDownload : GetString(StringTable.DecodeString(971139));
				}
			}
			
			public static string ApplicationIsReady
			{
				get
				{
				    return (DirectMode) ? LabelSource.lblApplicationIsReady : GetString(StringTable.DecodeString(971198));
				}
			}

			public static string DownloadingXKbOfYKb
			{
				get
				{
					return (DirectMode) ? LabelSource.lblDownloadingXKbOfYKb : GetString(StringTable.DecodeString(971241));
				}
			}
			
			public static string PleaseDontSpecifyExecutableName
			{
				get
				{
				    return (DirectMode) ? LabelSource.lblPleaseDontSpecifyExecutableName : GetString(StringTable.DecodeString(971286));
				}
			}
			
			public static string UnableToFindApplicationLabel
			{
				get
				{
				    return (DirectMode) ? LabelSource.lblUnableToFindApplication : GetString(StringTable.DecodeString(971355));
				}
			}

			public static string UnableToFindApplicationWithDefaultConfiguration
			{
				get
				{
				    return (DirectMode) ? LabelSource.lblUnableToFindApplicationWithDefaultConfiguration : GetString(StringTable.DecodeString(971408));
				}
			}
		}
		
		/// <summary>
		/// A ConfigSource that treats designer-style keys beginning with "$this." specially and
		/// hands every other key to the base translation.
		/// </summary>
		public sealed class ResourceTranslator : ConfigSource
		{
			public override string Translate(string key, CultureInfo compatibleWithCultureInfo)
			{
				// A null key yields null rather than reaching StartsWith, which would throw on a
				// null string.
				if (key == null)
				{
					return null;
				}

				// Such keys are not looked up at all: the caller gets back the rewritten key text
				// itself, and the culture argument is ignored.
				if (key.StartsWith("$this."))
				{
				    return RewriteKey(key, "$this.");
				}
				
				if (key.StartsWith("$this.Text") || key.StartsWith("$this."))
				{
				    return RewriteKey(key, "$this.Text");
				}

			    // Keys without the prefix are translated by the base ConfigSource for the
			    // requested culture.
			    return base.Translate(key, compatibleWithCultureInfo);
			}

			/// <summary>
			/// Strips the given prefix with StringUtils.TrimStart, trims surrounding whitespace,
			/// then applies three fixed replacements in sequence, so each later replacement works
			/// on the output of the earlier ones.
			/// </summary>
			private string RewriteKey(string key, string startsWithLookup)
			{
				key = StringUtils.TrimStart(key, startsWithLookup).Trim();
				key = key.Replace(StringTable.DecodeString(971561), StringTable.DecodeString(971568));
				key = key.Replace(StringTable.DecodeString(971577), StringTable.DecodeString(971586));
				key = key.Replace(StringTable.DecodeString(971597), StringTable.DecodeString(971608));
				return key;
			}
		}
		
		/// <summary>
		/// One selectable language: display text, culture name (the language folder name, or the
		/// default entry's name) and a version string. The private setters mean the values are
		/// fixed once the constructor has run.
		/// </summary>
		public class CultureEntry
		{
		    private string mCultureName;
		    private string mText;
            private string mVersion;

			public CultureEntry(string text, string cultureName, string version)
			{
                Text = text;
                CultureName = cultureName;
                Version = version;
			}

		    public string CultureName
		    {
		        get { return mCultureName; }
		        private set { mCultureName = value; }
		    }

            public string Text
            {
                get { return mText; }
                private set { mText = value; }
            }

            public string Version
            {
                get { return mVersion; }
                private set { mVersion = value; }
            }

            /// <summary>
            /// Builds a resource identifier from a decoded prefix and the culture name with one
            /// character sequence replaced, then looks it up in ApplicationLabels. If the label is
            /// missing or empty, the stored Text is returned instead.
            /// </summary>
            public override string ToString()
		    {
                var identifier = StringTable.DecodeString(971621) + CultureName.Replace(StringTable.DecodeString(28246), StringTable.DecodeString(1184));
                var r = ApplicationLabels.ResourceManager.GetString(identifier);
		        if (string.IsNullOrEmpty(r))
		        {
                    // Only on development computers is the missing identifier reported, both to
                    // the console and to the diagnostic trace, alongside the fallback text.
                    if (AppInfo.IsDevelopmentComputer)
                    {
                        var message = string.Format(StringTable.DecodeString(971640), identifier, Text);
                        Console.WriteLine(message);
                        Diagnostics2.Dialogs.WriteTrace(message, false);
                    }

                    return Text;
                }
		        return r;
		    }
		}
		
		public static string DefaultLanguage;

		/// <summary>
		/// Holds the culture from the first Language assignment only; later assignments leave it
		/// unchanged. It stays null until Language is set, and InitialCulture exposes it.
		/// </summary>
		private static CultureInfo mUserRequestedCultureInfo;

		/// <summary>
		/// Filled by ProcLoadCulture and the static constructor. Cultures hands out this same list,
		/// so callers can modify it.
		/// </summary>
		private static readonly List<CultureEntry> mListCultureInfoAndVersion = new List<CultureEntry>();
		/// <summary>
		/// Captured in the static constructor, which runs before any Language assignment can change
		/// the thread culture, so it keeps the culture the thread had at startup.
		/// </summary>
		private static readonly CultureInfo mDefaultCultureInfo;
        private static readonly ResourceTranslator mResourceManagerWith;

		static Localization()
		{
			// The translator is created first, so it already exists when ProcLoadCulture and
			// SecurityCheckError run.
			mResourceManagerWith = new ResourceTranslator();
			mDefaultCultureInfo = Thread.CurrentThread.CurrentCulture;
			ProcLoadCulture();
			
			// The ordinal comparison orders by character code, so uppercase letters sort before
			// lowercase ones: for example, "Zulu" sorts ahead of "arabic".
			mListCultureInfoAndVersion.Sort((c1, c2) => string.CompareOrdinal(c1.Text, c2.Text));
            // Inserted after sorting, so the default entry stays at index 0 whatever its text. Its
            // version is the version of the executing assembly.
            mListCultureInfoAndVersion.Insert(0, new CultureEntry(StringTable.DecodeString(881423), StringTable.DecodeString(31007), Assembly.GetExecutingAssembly().GetName().Version.ToString()));

            // The resource key scan runs only on development computers, so other users never see
            // its warning.
            if (AppInfo.IsDevelopmentComputer)
		    {
                SecurityCheckError();
            }
		}

		/// <summary>
		/// Returns the calling thread's culture. The Language setter changes it only on the thread
		/// that performs the assignment.
		/// </summary>
		public static CultureInfo CurrentCulture
		{
			get
			{
                return CultureInfo.CurrentCulture;
			}
		}

        public static string ShortDate
		{
			get
			{
				return CurrentCulture.DateTimeFormat.ShortDatePattern;
			}
		}

		public static string DateTimePattern
		{
			get
			{
				// Joins the two culture patterns with a space: for en-US this gives "M/d/yyyy h:mm
				// tt".
				return CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CurrentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

		public static string Language
		{
			get
			{
				return OptionManager.CurrentOption.CurrentLanguage;
			}
			set
			{
				// The option is stored first because ProcGetCultureInfo reads CurrentLanguage back
				// from it to resolve the culture.
				OptionManager.CurrentOption.CurrentLanguage = value;

				var cult = ProcGetCultureInfo();

				if (mUserRequestedCultureInfo == null)
				{
					mUserRequestedCultureInfo = cult;
				}

                // Both the formatting culture and the resource culture change, but only on the
                // current thread; other threads keep their own settings.
                Thread.CurrentThread.CurrentCulture = cult;
                Thread.CurrentThread.CurrentUICulture = cult;

				// Handlers are refreshed only once Dialogs reports ready. Every registered handler
				// must implement ISubTypedDocumentHandler, because the cast is unchecked and would
				// throw otherwise.
				if (Diagnostics2.Dialogs.IsReady)
				{
					foreach (ConnectionHandler handler in ConnectionHandlerRegistry.Handlers)
					{
					    ((ISubTypedDocumentHandler)handler).RefreshControlsFromLanguage();
					}
				}
			}
		}

		public static string ShortTime
		{
			get
			{
				return CurrentCulture.DateTimeFormat.ShortTimePattern;
			}
		}

        public static CultureInfo InitialCulture
		{
			get
			{
				return mUserRequestedCultureInfo;
			}
		}

		public static List<CultureEntry> Cultures
		{
			get
			{
				return mListCultureInfoAndVersion;
			}
		}

		public static CultureInfo StartupCulture
		{
			get
			{
				return mDefaultCultureInfo;
			}
		}
		
		public static ConfigSource Translator
		{
			get
			{
				return mResourceManagerWith;
			}
		}
		
	    /// <summary>
	    /// Resolves a language descriptor to a specific culture and never throws. Empty or null
	    /// input gives the decoded default culture, and a listed code matches in any letter case
	    /// through ToUpper. Two decoded aliases map to one fixed culture, any other valid name is
	    /// built directly, and a neutral name is widened: "fr" becomes fr-FR through
	    /// CreateSpecificCulture. If construction fails, the default culture is returned.
	    /// </summary>
	    public static CultureInfo GetCulture(string cultureDescriptor)
        {
			try
			{
				if (string.IsNullOrEmpty(cultureDescriptor))
				{
				    return new CultureInfo(StringTable.DecodeString(31007));
				}

			    var upper = cultureDescriptor.ToUpper();
			    switch (upper)
				{
					case "EN-US": return new CultureInfo("en-US", true);
					case "EN-CA": return new CultureInfo("en-CA", true);
					case "FR-CA": return new CultureInfo("fr-CA", true);
					case "IT-IT": return new CultureInfo("it-IT", true);
					case "DE-DE": return new CultureInfo("de-DE", true);
					// "ja-JA" is accepted and mapped to ja-JP. A descriptor that is already
					// "ja-JP" skips this switch and is resolved by the general constructor below.
					case "JA-JA": return new CultureInfo("ja-JP", true);
					case "ZH-CN": return new CultureInfo("zh-CN", true);
					case "ZH-TW": return new CultureInfo("zh-TW", true);
					case "ES-ES": return new CultureInfo("es-ES", true);
					case "RU-RU": return new CultureInfo("ru-RU", true);
					case "FI-FI": return new CultureInfo("fi-FI", true);
					case "SV-SE": return new CultureInfo("sv-SE", true);
					case "CS-CZ": return new CultureInfo("cs-CZ", true);
					case "PT-PT": return new CultureInfo("pt-PT", true);
					case "NL-NL": return new CultureInfo("nl-NL", true);
                    case "KO-KR": return new CultureInfo("ko-KR", true);
				}

				if (upper == StringTable.DecodeString(880885) || upper == StringTable.DecodeString(880890))
				{
					return new CultureInfo(StringTable.DecodeString(881079), true);
				}

				// Reached for any name not handled above. The CultureInfo constructor throws for
				// unknown names, and the catch then sends control to the default below.
				CultureInfo ci = new CultureInfo(cultureDescriptor, true);

				if (ci.IsNeutralCulture)
				{
					return CultureInfo.CreateSpecificCulture(ci.Name);
				}
				
				return ci;
			}
			catch
			{
			}

            // The fallback for a culture name that failed to resolve. Unlike the empty-input
            // branch, it passes useUserOverride explicitly.
            return new CultureInfo(StringTable.DecodeString(31007), true);
		}

        /// <summary>
        /// Counts above 1 get the plural label; 1, 0 and negative counts get the singular one. For
        /// example, 3 gives "3", a space, then lblEntriesCountLabel.
        /// </summary>
        public static string FormatEntryCount(int msgNumberedParam)
        {
            if (msgNumberedParam > 1)
            {
                return msgNumberedParam + Key.SpaceString + LabelSource.lblEntriesCountLabel;
            }

            return msgNumberedParam + Key.SpaceString + LabelSource.lblEntryCountLabel;
        }

        /// <summary>
        /// Equal values collapse to the single-count form, so (4, 4) reads like
        /// FormatEntryCount(4). Otherwise lblXofYZ is filled with both numbers and the plural
        /// label, as in (2, 5).
        /// </summary>
        public static string FormatEntryCount(int msgNumberedParam, int msgNumberedParam2)
        {
            if (msgNumberedParam == msgNumberedParam2)
            {
                return FormatEntryCount(msgNumberedParam);
            }

            return string.Format(LabelSource.lblXofYZ, msgNumberedParam, msgNumberedParam2, LabelSource.lblEntriesCountLabel);
        }

        /// <summary>
        /// Builds a translator key from the enum type name and the value's text, with one character
        /// sequence replaced. If the translation is null or empty, the raw ToString of the value is
        /// returned instead.
        /// </summary>
        public static string LocalizeEnum<T>(T enumValue)
		{
			string _sEnumValueToString = enumValue.ToString().Replace(StringTable.DecodeString(28246), StringTable.DecodeString(1184));
			string _sIdentifier = Translator.Translate(
				string.Format(StringTable.DecodeString(881092), typeof(T).Name, _sEnumValueToString));
			if (string.IsNullOrEmpty(_sIdentifier))
			{
				_sIdentifier = enumValue.ToString();
			}
			
			return _sIdentifier;
		}
        
		/// <summary>
		/// Searches only the LabelSource resources. A missing or empty entry returns the key
		/// itself, or null when bNullIfNotFound is set.
		/// </summary>
		public static string GetText(string key, bool bNullIfNotFound = false)
        {
            string r = LabelSource.ResourceManager.GetString(key);
			if(string.IsNullOrEmpty(r))
			{
			    if (bNullIfNotFound)
			    {
			        return null;
			    }
				r = key;
			}
			return r;
        }

        public static string YesNo(bool argbValue)
		{
			if (argbValue)
			{
				return LabelSource.lblYes;
			}
			return LabelSource.lblNo;
		}
		
		/// <summary>
		/// Registers the managers in the order LabelSource, Messages, ApplicationLabels, and makes
		/// this translator the ConfigSource default, which is the instance that ResourceLookup's
		/// non-direct path uses.
		/// </summary>
		public static void Initialize()
		{
            ConfigSource.Default = Translator;
		    ConfigSource.IsDevelopmentComputer = AppInfo.IsDevelopmentComputer;
            
		    Translator.AddResourceManager(LabelSource.ResourceManager);
		    Translator.AddResourceManager(Messages.ResourceManager);
		    Translator.AddResourceManager(ApplicationLabels.ResourceManager);
		}
		
	    /// <summary>
	    /// Same result as LocalizeEnum.
	    /// </summary>
	    public static string Localize<T>(T enumKeyValue)
        {
            return LocalizeEnum<T>(enumKeyValue);
        }

        /// <summary>
        /// Resolves the culture from the stored language option, so it reflects the value the
        /// Language setter has just written.
        /// </summary>
        private static CultureInfo ProcGetCultureInfo()
        {
            return GetCulture(OptionManager.CurrentOption.CurrentLanguage);
        }
        
        /// <summary>
        /// Walks every entry of a resource set and tests each key against 16 decoded prefixes with
        /// the invariant CompareInfo. The keys it selects are returned one per line, or an empty
        /// string if none are selected.
        /// </summary>
        private static string LogUnaivableAssembly(ResourceSet resourcesInvariantCulture, CompareInfo compInfo, bool bAltLang)
        {
            var ignorePrefix = new string[]
            {
                StringTable.DecodeString(881107), StringTable.DecodeString(881112), StringTable.DecodeString(881119), StringTable.DecodeString(881126),
                StringTable.DecodeString(881133), StringTable.DecodeString(881140), StringTable.DecodeString(881147), StringTable.DecodeString(881152),
                StringTable.DecodeString(881157), StringTable.DecodeString(881162), StringTable.DecodeString(881169), StringTable.DecodeString(881176),
                StringTable.DecodeString(881183), StringTable.DecodeString(881190), StringTable.DecodeString(881197), StringTable.DecodeString(881204)
            };
            var sb = new StringBuilder();

            foreach (System.Collections.DictionaryEntry dic in resourcesInvariantCulture)
            {
                String strKey = dic.Key.ToString();

                // This one decoded key is skipped before any prefix test.
                if (strKey == StringTable.DecodeString(881209))
                {
                    continue;
                }
                
				bool bigIgoreFullfilled = true;

                // With bAltLang, the loop stops at the first matching prefix, so the flag stays
                // false only when no prefix matches. Without it, a key is appended once for each
                // prefix it matches, and the scan stops early for keys under
                // "$this.WindowsMessageBoxText".
                foreach (string ss in ignorePrefix)
                {
                    if (bAltLang)
                    {
                        bigIgoreFullfilled = compInfo.IsPrefix(strKey, ss, CompareOptions.None);
                        if (bigIgoreFullfilled)
                        {
                            break;
                        }
                    }
                    else
                    {
                        bigIgoreFullfilled = compInfo.IsPrefix(strKey, ss, CompareOptions.None);
                        if (bigIgoreFullfilled)
                        {
                            if (strKey.StartsWith("$this.WindowsMessageBoxText"))
                            {
                                break;
                            }
							sb.AppendLine(dic.Key.ToString());
                        }
                    }
				}

				// In alternate mode, the keys reported are the ones that match none of the
				// prefixes.
				if (bAltLang && !bigIgoreFullfilled)
				{
					sb.AppendLine(dic.Key.ToString());
                }
			}

            return sb.ToString();
		}
        
        /// <summary>
        /// Each direct subfolder of the executable directory counts as an installed language only
        /// if it contains language_installation.txt and that file reports a non-empty version. The
        /// folder name serves as the culture key. A failure inside one folder is logged and that
        /// folder is skipped.
        /// </summary>
        private static void ProcLoadCulture()
		{
            using (Profiler.Begin("_personalize_language_load_culture_list", true, ProfilerLevel.Normal))
            {
                foreach (string folder in Directory.GetDirectories(AppDirectories.ExecutableDirectory))
                {
                    try
                    {
                        if (string.IsNullOrEmpty(folder))
                        {
                            continue;
                        }

                        var pathReadme = Path.Combine(folder, "language_installation.txt");
                        if (!File.Exists(pathReadme))
                        {
                            continue;
                        }

                        var currentVersion = FileUtils.GetFileVersion(pathReadme);
                        if (string.IsNullOrEmpty(currentVersion))
                        {
                            continue;
                        }

                        var key = Path.GetFileName(folder);
                        if (!string.IsNullOrEmpty(key))
                        {
                            var ci = GetCulture(key);
                            // The display text is the English name of the resolved culture. For
                            // example, a folder "fr" resolves to fr-FR, whose English name is
                            // "French (France)".
                            mListCultureInfoAndVersion.Add(new CultureEntry(ci.EnglishName, key, currentVersion));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.HandleError(e);
                    }
                }
			}
		}

		/// <summary>
		/// Loads the invariant-culture resource sets of the three managers and scans them. If any
		/// scan returns text, the results are combined into one warning. Any exception is
		/// swallowed, so this check cannot make the static constructor fail.
		/// </summary>
		private static void SecurityCheckError()
		{
			try
			{
				ResourceSet labelResources = ApplicationLabels.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
				ResourceSet messageResources = Messages.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
				ResourceSet uiResources = LabelSource.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);

                CompareInfo compInfo = CultureInfo.InvariantCulture.CompareInfo;
				string s1 = LogUnaivableAssembly(labelResources, compInfo, false);
				string s2 = LogUnaivableAssembly(messageResources, compInfo, false);
				// Only the LabelSource set is scanned in alternate mode. The other two sets report
				// the keys that match a prefix.
				string s3 = LogUnaivableAssembly(uiResources, compInfo, true);
				
				if (!string.IsNullOrEmpty(s1) || !string.IsNullOrEmpty(s2) || !string.IsNullOrEmpty(s3))
				{
					Diagnostics2.Dialogs.WriteWarning(
						StringTable.DecodeString(881326) + s1 +
						StringTable.DecodeString(881363) + s2 +
						StringTable.DecodeString(881394) + s3
					);
				}
			}
            catch
            {
			}
		}
    }
}
