using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

using RemoteDesktopManager.AddOn;

namespace App
{
	#region API
	
	/// <summary>
	/// Provides helper functions for managing add-ons
	/// </summary>
	public static class AddOnRegistry2
	{
		#region Fields and Properties

		private static AddOnInfo[] mInstalledAddOns;
		private static RemoteDesktopManagerProxy mRdmProxy;
		/// <summary>
		/// Holds one entry per accepted registration, in registration order, across all add-on
		/// types.
		/// </summary>
		private static readonly List<RegisteredAddOn> LoadedAddOns = new List<RegisteredAddOn>();

		/// <summary>
		/// Gets the installed add-ons in the application
		/// </summary>
		public static AddOnInfo[] AddOns
		{
			// The list is built on first read and cached for the life of the process. It is never
			// null, because GetInstalledAddOns returns an empty array when deserialization yields
			// null.
			get { return mInstalledAddOns ?? (mInstalledAddOns = GetInstalledAddOns()); }
		}

		/// <summary>
		/// Gets the active remote desktop manager instance proxy
		/// </summary>
		public static IRemoteDesktopManagerProxy Proxy
		{
            // The proxy is created lazily on first access and reused afterwards.
            get { return mRdmProxy ?? (mRdmProxy = new RemoteDesktopManagerProxy()); }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Gets the name of the connection handler or add-on specified by its unique identifier
		/// </summary>
		/// <param name="addOnId">The unique identifier</param>
		/// <returns>The name of the connection handler or add-on specified by its unique identifier</returns>
		public static string ResolveConnectionName(string addOnId)
		{
			var parameter = addOnId;
			if (string.IsNullOrEmpty(parameter))
				return parameter;

			// Every registered handler must implement ISubTypedDocumentHandler, because the cast
			// throws an InvalidCastException before the try block below is reached. The subtype
			// match is exact and case-sensitive.
			var addOn = ConnectionHandlerRegistry.Handlers.Where(handler => ((ISubTypedDocumentHandler)handler).SubType == parameter).Select(p => ((ISubTypedDocumentHandler)p).Name).FirstOrDefault();

			if (!string.IsNullOrEmpty(addOn)) return addOn;

			// The id is parsed as a Guid only when no handler subtype matched. A value that is not
			// a Guid returns the raw id, but a valid Guid that no installed add-on has returns
			// null. For example, "abc" gives "abc", while an unknown Guid gives null.
			try
			{
				return ResolveAddOnName(new Guid(parameter));
			}
			catch
			{
				return parameter;
			}
		}

		/// <summary>
		/// Gets the name of add-on specified by its unique identifier
		/// </summary>
		/// <param name="addOnId">The unique identifier</param>
		/// <returns>The name of add-on specified by its unique identifier</returns>
		public static string ResolveAddOnName(Guid addOnId)
		{
			return AddOns.Where(info => info.AddOnID == addOnId).Select(p => p.Name).FirstOrDefault();
		}

		/// <summary>
		/// Encrypts a setting value of the add-on specified by its unique identifier
		/// </summary>
		/// <param name="value">The value to encrypt</param>
		/// <param name="addOnId">The unique identifier</param>
		/// <returns>The encrypted value</returns>
		public static string ProtectSetting(string value, string addOnId)
		{
			// The key is a fixed prefix followed by the id string exactly as given. A value can
			// only be decrypted with the same id text, so an id with braces and one without
			// produce different keys.
			return StringCipher.Encrypt(value, GetSettingKeyPrefix() + addOnId);
		}

		/// <summary>
		/// Decrypts a setting value of the add-on specified by its unique identifier
		/// </summary>
		/// <param name="value">The value to decrypt</param>
		/// <param name="addOnId">The unique identifier</param>
		/// <returns>The decrypted value</returns>
		public static string UnprotectSetting(string value, string addOnId)
		{
			return StringCipher.Decrypt(value, GetSettingKeyPrefix() + addOnId);
		}

		/// <summary>
		/// Gets an add-on specified by its unique identifier
		/// </summary>
		/// <param name="addOnId">The unique identifier</param>
		/// <returns>An instance of the add-on</returns>
		public static AddOnInfo FindAddOnById(Guid addOnId)
		{
			return AddOns.FirstOrDefault(p => p.AddOnID == addOnId);
		}

		/// <summary>
		/// Gets an add-on specified by its language name
		/// </summary>
		/// <param name="lang">The language name</param>
		/// <returns>An add-on</returns>
		public static AddOnInfo FindAddOnByLanguage(string lang)
		{
			return AddOns.FirstOrDefault(p => p.LanguageID == lang);
		}

		/// <summary>
		/// Gets the add-ons of a connection
		/// </summary>
		/// <param name="c">The connection to lookup</param>
		/// <returns>Returns the add-on id of the connection</returns>
		public static string[] GetConnectionAddOnIds(Connection c)
		{
			// A null connection returns null rather than an empty array, so callers must check for
			// null, as GetDistinctAddOnIds does.
			if (c == null)
				return null;

			var dx = ConnectionHandlerRegistry.FindHandler(c);

			if (dx == null)
			{ 
				// When no handler is found, a connection subtype that is a Guid is itself treated
				// as the add-on id.
				if(StringUtils.IsGuid(c.ConnectionSubType))
					return new string[]{ c.ConnectionSubType };

				return ArrayUtils.Empty;
			}
				
			return dx.GetAddOnIds(c);
		}

		/// <summary>
		/// Gets the add-ons of the connections
		/// </summary>
		/// <param name="connections">An enumerable of connections</param>
		/// <returns>The list of add-ons identifiers</returns>
		public static string[] GetDistinctAddOnIds(IEnumerable<Connection> connections)
		{
			if (connections == null)
				return ArrayUtils.Empty;

			var addOns = new List<string>();
			foreach (var connection in connections)
			{
				var info = GetConnectionAddOnIds(connection);
				if (info != null)
					foreach (var item in info)
					{
						if (!string.IsNullOrEmpty(item))
						{
							// Duplicates are found case-insensitively, and only the first spelling
							// of an id is kept. For example, "a1b2..." and "A1B2..." yield one
							// entry.
							if (!addOns.Exists(delegate(string test)
							{
								return test.ToUpper() == item.ToUpper();
							}))
							{
								Guid itemAsGuid;

								// Ids that are not Guids are logged and skipped. Ids of add-ons
								// that are not installed are left out as well, so the result only
								// holds installed add-on ids.
								try
								{
									itemAsGuid = new Guid(item);
								}
								catch (FormatException formatE)
								{
									Logger.HandleError(formatE);
									continue; // This is a weird fake guid, skip it!
								}

								if (FindAddOnById(itemAsGuid) != null)
									addOns.Add(item);
							}
						}
					}
			}
			return addOns.ToArray();
		}
		
		/// <summary>
		/// Determines whether a connection is an add-on.
		/// </summary>
		/// <param name="c">The connection to lookup in the installed add-ons</param>
		/// <returns>True if an add-on is available, otherwise False</returns>
		public static bool IsMissingAddOn(Connection c)
		{
			if (c == null)
				return false;

			// An add-on counts as missing only for plugin-type connections that have no registered
			// handler.
			return c.ConnectionType == ConnectionType.SpecialPluginConnection && ConnectionHandlerRegistry.FindHandler(c) == null;
		}

		/// <summary>
		/// Validates if an application tag is valid for the application.
		/// </summary>
		/// <param name="extensions">Allowed application tags, separated by commas.</param>
		/// <returns>True if the argument is empty or contains the application tag, otherwise False</returns>
		public static bool IsExcludedApplicationTag(string extensions)
		{
			// True means the add-on applies to this application. An empty tag list matches every
			// application.
			if (string.IsNullOrEmpty(extensions))
				return true;

			var extensionsList = extensions.Split(',');

			if (ArrayUtils.IsNullOrEmpty(extensionsList))
				return true;

			// Entries are trimmed and compared case-insensitively. For example, "Alpha, Beta"
			// matches the application tag "beta".
			return extensionsList.Any(e => e.Trim().ToUpper() == AppEnvironment.AppInfo.ApplicationTag.ToUpper());
		}

		/// <summary>
		/// Adds all the built in add-ons.
		/// </summary>
		public static void RegisterBuiltInAddOns()
		{
			// Each cast picks the RegisterAddOn overload, and with it the registry that receives
			// the add-on. The Office import and Office session add-ons are registered under
			// different types. The order here is the order of LoadedAddOns.
			RegisterAddOn((ISessionAddOn)new WebSessionAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.WindowsExplorerAddOn.WindowsExplorerAddOn());
			RegisterAddOn((IVPNAddOn2)new RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn.TheGreenBowVPNAddOn());
			RegisterAddOn((ISessionImportAddOn)new RemoteDesktopManager.AddOn.OfficeAddOn.ImportOfficeAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.OfficeAddOn.OfficeAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.PDFAddOn.PDFAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.VisioAddOn.VisioAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn.AzureStorageExplorerAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.VmrcAddon.VMwareVmrcAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.SecureCRTAddOn.SecureCRTAddOn());
			RegisterAddOn((IVPNAddOn2)new RemoteDesktopManager.AddOn.VPNAddOn.CiscoAnyConnectVPNAddOn());
			RegisterAddOn((IVPNAddOn2)new RemoteDesktopManager.AddOn.OpenVPNAddOn.OpenVPNAddOn());
			RegisterAddOn((ISessionAddOn)new RemoteDesktopManager.AddOn.NoMachineAddOn.NoMachineAddOn());
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, ISessionAddOn addOn, bool showLoadingError)
		{
			// AddItem runs first, so an add-on that supports neither external nor embedded mode is
			// still listed in LoadedAddOns but gets no connection handler.
			if (!AddItem(addOn, filename, AddOnType.Session))
				return;

			if ((!addOn.SupportExternal && !addOn.SupportEmbedded)) 
				return;

			ConnectionHandlerRegistry.RegisterAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, ISessionDataSourceAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.DataSource))
				return;

			DataSourceRegistry.RegisterAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, IVPNAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.VPN))
				return;

			VpnManager.RegisterAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, ISessionToolAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.SessionTool))
				return;

			// The showLoadingError flag is not passed on for session tool add-ons.
			FilterPredicates.RegisterAddOn(addOn);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, IApplicationToolAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.ApplicationTool))
				return;

			AddOnRegistry.RegisterAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, IDataEntryAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.DataEntry))
				return;

			DataEntryRegistry.RegisterAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Loads the add-on if the add-on file exists.
		/// </summary>
		/// <param name="filename">The filename of the add-on.</param>
		/// <param name="addOn">The add-on to load.</param>
		/// <param name="showLoadingError">Specifies if it will warn the user if an error occurs during the loading of the add-on.</param>
		public static void RegisterAddOnForType(string filename, ISessionImportAddOn addOn, bool showLoadingError)
		{
			if (!AddItem(addOn, filename, AddOnType.Import))
				return;

			ConnectionFileIO.RegisterSessionImportAddOn(addOn, showLoadingError);
		}

		/// <summary>
		/// Adds an import add-on.
		/// </summary>
		/// <param name="addOn">The import add-on.</param>
		public static void RegisterAddOn(ISessionImportAddOn addOn)
		{
			// Built-in registrations pass a null filename and never show loading errors.
			RegisterAddOnForType(null, addOn, false);
		}

		/// <summary>
		/// Adds a VPN add-on.
		/// </summary>
		/// <param name="addOn">The VPN add-on.</param>
		public static void RegisterAddOn(IVPNAddOn2 addOn)
		{
			// The cast selects the IVPNAddOn overload, which registers the add-on with VpnManager.
			RegisterAddOnForType(null, (IVPNAddOn)addOn, false);
		}

		/// <summary>
		/// Adds a session add-on.
		/// </summary>
		/// <param name="addOn">The session add-on.</param>
		public static void RegisterAddOn(ISessionAddOn addOn)
		{
			RegisterAddOnForType(null, addOn, false);
		}

		/// <summary>
		/// Adds a data entry add-on.
		/// </summary>
		/// <param name="addOn">The data entry add-on.</param>
		public static void RegisterAddOn(IDataEntryAddOn addOn)
		{
			RegisterAddOnForType(null, addOn, false);
		}

		/// <summary>
		/// Gets the name of a specified add-on type.
		/// </summary>
		/// <param name="addOnType">The add-on type.</param>
		/// <returns>The name of the add-on type.</returns>
		public static string GetAddOnTypeName(AddOnType addOnType)
		{
			switch (addOnType)
			{
				case AddOnType.Session:
					return ApplicationLabels.AddOnType_Session;
				case AddOnType.VPN:
					return ApplicationLabels.AddOnType_VPN;
				case AddOnType.Import:
					return ApplicationLabels.AddOnType_Import;
				case AddOnType.SessionTool:
					return ApplicationLabels.AddOnType_SessionTool;
				case AddOnType.ApplicationTool:
					return ApplicationLabels.AddOnType_ApplicationTool;
				case AddOnType.DataSource:
					return ApplicationLabels.AddOnType_DataSource;
				case AddOnType.DataEntry:
					return ApplicationLabels.AddOnType_DataEntry;
				default:
					// Unknown add-on types map to an empty label rather than throwing.
					return string.Empty;
			}
		}

		/// <summary>
		/// Checks the add-ons required by the connections
		/// </summary>
		/// <param name="connections">A list of connections</param>
		/// <param name="forceInstall">Specifies if the add-on is forced to install</param>
		public static void WarnMissingAddOns(IEnumerable<Connection> connections, bool forceInstall = false)
		{
			// forceInstall bypasses the NeverInstall option. The option is checked before the
			// connections argument.
			if (!forceInstall && OptionManager.CurrentOption.MissingAddOnDirective == MissingAddOnDirective.NeverInstall)
				return;

			if (connections == null)
				return;

			var addOnAutoInstalled = GetDistinctAddOnIds(connections);

			if (addOnAutoInstalled.Length == 0)
				return;

            if (PowerShellHost.IsPowerShell)
                return;
		}

		private static AddOnInfo[] GetInstalledAddOns()
		{
			// The resource is deserialized without a type whitelist (null is passed). Entries are
			// then filtered so that only add-ons tagged for this application remain.
			var installedAddOnType = (AddOnInfo[]) ObjectSerializer.Deserialize(ResourceHelper.ReadResourceText(StringTable.DecodeString(928134)), typeof (AddOnInfo[]), false, null);

			return installedAddOnType == null ? new AddOnInfo[0] : installedAddOnType.Where(p => IsExcludedApplicationTag(p.ApplicationTag)).ToArray();
		}

		private static string GetSettingKeyPrefix()
		{
			return StringTable.DecodeString(928270);
		}

		private static bool AddItem(IAddOn addOn, string filename, AddOnType addOnType)
		{
			if (addOn == null)
				return false;

			// Duplicates are keyed on both the id and the type, so one add-on id can be registered
			// once per add-on type. A rejected add-on is logged and never reaches the
			// type-specific registry.
			if (IsDuplicateAddOn(addOn.AddOnID, addOnType))
			{
				Diagnostics2.Dialogs.LogError(string.Format(Messages.DuplicateAddOnID, addOn.Name, addOn.AddOnID), false);
				return false;
			}
			
			// Add-ons without their own small image fall back to the generic session add-on image.
			var image = addOn.SmallImage ?? ImageLoader.LoadImage(ImageKey.SessionAddOnSmall);

			LoadedAddOns.Add(new RegisteredAddOn(filename, addOn.Name, FileUtils.GetFileVersion(filename), image, addOn.AddOnID, addOnType));
			return true;
		}

		private static bool IsDuplicateAddOn(Guid addOnId, AddOnType addOnType)
		{
			return LoadedAddOns.Any(p => p.AddOnID == addOnId && p.AddOnType == addOnType);
		}
		#endregion

		/// <summary>
		/// This class describes informations about an addon installed in Remote Desktop Manager 
		/// </summary>
		public sealed class RegisteredAddOn
		{
			#region Fields and Properties

			/// <summary>
			/// The path to the addon file
			/// </summary>
			public string FileName { get; private set; }

			/// <summary>
			/// The friendly name of the addon
			/// </summary>
			public string Name { get; private set; }

			/// <summary>
			/// The version of the addon
			/// </summary>
			public string Version { get; private set; }

			/// <summary>
			/// The image of the addon
			/// </summary>
			public ImageResource Image { get; private set; }

			/// <summary>
			/// The unique addon identifier
			/// </summary>
			public Guid AddOnID { get; private set; }

			/// <summary>
			/// The type of the addon
			/// </summary>
			public AddOnType AddOnType { get; private set; }

			#endregion
			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="RegisteredAddOn"/> class with the specified parameters
			/// </summary>
			/// <param name="path">The path to the add-on dll</param>
			/// <param name="name">The name of the add-on</param>
			/// <param name="version">The version of the add-on</param>
			/// <param name="image">The image of the add-on</param>
			/// <param name="addOnId">The id of the add-on</param>
			/// <param name="addOnType">The type of the add-on</param>
			public RegisteredAddOn(string path, string name, string version, ImageResource image, Guid addOnId, AddOnType addOnType)
			{
				FileName = path;
				Name = name;
				Version = version;
				Image = image;
				AddOnID = addOnId;
				AddOnType = addOnType;
			}

			#endregion
			#region Methods
		
			/// <summary>
			/// Gets a string that represents the current object.
			/// </summary>
			/// <returns>A string that represents the current object.</returns>
			public override string ToString()
			{
				// Built-in add-ons have a null FileName, and Path.GetFileName(null) returns null,
				// so they print as "Name--".
				return Name + "-" + Path.GetFileName(FileName) + "-";
			}
			#endregion
		}
	}

	#endregion
}
