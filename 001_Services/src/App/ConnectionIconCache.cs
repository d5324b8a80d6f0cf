/*
 * Maps connections and their type descriptors to icons, and keeps a positional icon cache for list
 * views. Three parallel lists (small image, large image, per-entry transform) share positions, and
 * a dictionary maps uppercased keys such as "TYPE|SUBTYPE" to those positions. The IconList views
 * must be filled in the same order, so an index means the same image everywhere. RebuildImageLists
 * refills everything; GetImageIndex overloads then turn a connection into a key and look it up,
 * retrying coarser keys or returning fixed indexes. Other helpers resolve descriptor images
 * directly, decode embedded images, download custom images and fetch file-type icons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public static class ConnectionIconCache
	{
		public static int ConnectionIconIndex;
		public static int GroupIconIndex;
		public static int AddOnIconIndex;
		public static int ToolIconIndex;
		public static int DataEntryIconIndex;
		public static int ContactIconIndex;
		public static int DocumentIconIndex;
		public static int CredentialIconIndex;

		/// <summary>
		/// Returned by lookups when a key is absent: ImageMissingIndex for a normal request,
		/// ImageEmptyIndex when the _EMPTY variant was asked for. Callers compare results against
		/// these values to decide whether to retry with a coarser key.
		/// </summary>
		private const int ImageMissingIndex = 4;
		private const int ImageEmptyIndex = 5;

		/// <summary>
		/// Runs once before any member is first used. The registry resolutions here fix the
		/// readonly factories used by every later lookup, and the group icons are loaded once and
		/// shared. If any step throws, the type fails to initialize and every member becomes
		/// unusable.
		/// </summary>
		static ConnectionIconCache()
		{
			toolbarFunctionPrintList = new List<Func<ImageResource, ImageResource>>();
			imageList = new Dictionary<string, int>();
			largeIconList = new List<ImageResource>();
			smallIconList = new List<ImageResource>();
			connectionTypes = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<ConnectionType, ConnectionHandler>>();
			dataEntryConnectionTypes = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>>();
			downloadUrlList = new Dictionary<string, ImageResource>();
			groupConnectionTypes = ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<GroupConnectionType, GroupConnectionTypeDescriptor>>();
			// Transform attached to each _EMPTY entry. The stored image is an unmodified clone,
			// and the grayscale version is produced when an IconList applies this function.
			toolbarFunctionPrint = image => ImageRenderer.ToGrayScale(image, null, 1f, null);
			GroupSmall = ImageLoader.LoadImage(ImageKey.GroupFolderSmall);
			GroupLarge = ImageLoader.LoadImage(ImageKey.GroupFolderLarge);

			// The four IconLists are created once and only their contents change. LargeImageList
			// and SmallImageList mirror the backing lists, while the Shell lists are filled
			// separately by GetImageList and keyed by file extension.
			LargeImageList = new IconList();
			SmallImageList = new IconList();

			ShellLargeImageList = new IconList();
			ShellSmallImageList = new IconList();
		}

		/// <summary>
		/// Tri-state setting of the current data source: an explicit True or False wins, and
		/// Default defers to the data source's own default value.
		/// </summary>
		public static bool CustomImagesAllowed
		{
			get
			{
				DefaultBoolean defaultBoolean = ConnectionService2.CurrentDataSource.AllowCustomImage;

				if (defaultBoolean == DefaultBoolean.Default)
				{
					return ConnectionService2.CurrentDataSource.AllowCustomImageDefaultValue;
				}
				else
				{
					return defaultBoolean == DefaultBoolean.True;
				}
			}
		}

		public static ImageResource EmptyIcon
		{
			get
			{
				return AppEnvironment.AppInfo.EmptyIcon;
			}
		}

		public static ImageResource ErrorIcon
		{
			get
			{
				return AppEnvironment.AppInfo.ErrorIcon;
			}
		}

		public static ImageResource UnknownConnectionIcon
		{
			get
			{
				return AppEnvironment.AppInfo.UnknownConnectionIcon;
			}
		}

		public static ImageResource PlaceholderIcon
		{
			get
			{
				return AppEnvironment.AppInfo.PlaceholderIcon;
			}
		}

		/// <summary>
		/// Loaded once in the static constructor. Returned by the Group branches of GetLargeImage
		/// and GetSmallImage, and registered by RebuildImageLists under the bare separator key.
		/// </summary>
		public static ImageResource GroupLarge{ get; private set; }
		public static ImageResource GroupSmall{ get; private set; }

		public static ImageResource LoadingIcon
		{
			get
			{
				return AppEnvironment.AppInfo.LoadingIcon;
			}
		}

		public static IconList LargeImageList{ get; private set; }

		public static IconList ShellLargeImageList{ get; private set; }

		public static IconList ShellSmallImageList{ get; private set; }

		public static IconList SmallImageList{ get; private set; }

		/// <summary>
		/// Looks up or lazily registers the icon of an add-on identified by a GUID string. The key
		/// is "ADDON_&lt;guid&gt;" uppercased, with "_EMPTY" appended when useMissingImage is set,
		/// so the normal and the empty request for one add-on take separate positions. An empty
		/// GUID, an unknown add-on or a missing image returns the fallback index for the requested
		/// variant.
		/// </summary>
		public static int GetAddOnImageIndex(string addOnGuid, bool useMissingImage)
		{
			if (string.IsNullOrEmpty(addOnGuid))
			{
				if (!useMissingImage)
				{
					return ImageMissingIndex;
				}
				return ImageEmptyIndex;
			}

			string imageId = string.Concat(ConnectionType.Addon.ToString(), "_", addOnGuid);
			if (useMissingImage)
			{
				imageId += "_empty";
			}
			imageId = imageId.ToUpper();

			if (imageList.ContainsKey(imageId))
			{
				return imageList[imageId];
			}

			// new Guid throws FormatException for a non-empty string that is not a GUID; nothing
			// here catches it.
			RemoteDesktopManager.AddOn.AddOnInfo addOnInfo = AddOnRegistry2.FindAddOnById(new Guid(addOnGuid));
			if (addOnInfo == null || addOnInfo.ImageLarge == null || addOnInfo.ImageSmall == null)
			{
				if (!useMissingImage)
				{
					return ImageMissingIndex;
				}
				return ImageEmptyIndex;
			}

			ImageResource ImageLarge;
			ImageResource ImageSmall;

			// The empty variant is stored as clones, as AddToImageLists does for its _EMPTY twins,
			// so that entry does not share the registry's own image objects.
			if (useMissingImage)
			{
				ImageLarge = addOnInfo.ImageLarge.Clone();
				ImageSmall = addOnInfo.ImageSmall.Clone();
			}
			else
			{
				ImageLarge = addOnInfo.ImageLarge;
				ImageSmall = addOnInfo.ImageSmall;
			}

			// AddToImageLists fills only the backing lists and dictionary, so the same images are
			// appended to both IconLists right after. This keeps one new position in all five
			// collections, and the returned index is the one just assigned.
			AddToImageLists(ImageSmall, ImageLarge, imageId, false);

			SmallImageList.Images.Add(ImageSmall, (useMissingImage ? toolbarFunctionPrint : null));
			LargeImageList.Images.Add(ImageLarge, (useMissingImage ? toolbarFunctionPrint : null));
			return imageList[imageId];
		}

		/// <summary>
		/// Each GetLargeImage and GetSmallImage overload follows the same pattern. It finds the
		/// descriptor for the (type, subtype) pair in its registry and returns that descriptor's
		/// image for the subtype, or a fixed default image from ImageLoader when no descriptor
		/// matches.
		/// </summary>
		public static ImageResource GetLargeImage(ContactConnectionType connectionType, string connectionSubType)
		{
			ContactConnectionTypeDescriptor contactConnectionTypeDescriptor = ContactHandlerRegistry.FindHandler(connectionType, connectionSubType);
			if (contactConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.ContactDefaultLarge);
			}
			return contactConnectionTypeDescriptor.GetImage(connectionSubType);
		}

		public static ImageResource GetLargeImage(DataEntryConnectionType connectionType, string connectionSubType)
		{
			DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor = dataEntryConnectionTypes.FindHandler(connectionType, connectionSubType);
			if (dataEntryConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DataEntryAccountLarge);
			}
			return dataEntryConnectionTypeDescriptor.GetImage(connectionSubType);
		}

		/// <summary>
		/// Group short-circuits to the cached folder icon. When no handler is registered, Addon
		/// falls back to the add-on registry, parsing connectionSubType as a GUID (a non-GUID
		/// subtype throws), and then to the missing-add-on image. RibbonTemplateGroup and every
		/// other unhandled type get their own fixed images.
		/// </summary>
		public static ImageResource GetLargeImage(ConnectionType connectionType, string connectionSubType)
		{
			if (connectionType == ConnectionType.Group)
			{
				return GroupLarge;
			}
			ConnectionHandler connectionHandler = connectionTypes.FindHandler(connectionType, connectionSubType);
			if (connectionHandler == null && connectionType == ConnectionType.Addon)
			{
				RemoteDesktopManager.AddOn.AddOnInfo addOnInfo = AddOnRegistry2.FindAddOnById(new Guid(connectionSubType));
				if (addOnInfo != null && addOnInfo.ImageLarge != null)
				{
					return addOnInfo.ImageLarge;
				}
				return ImageLoader.LoadImage(ImageKey.AddOnMissingLarge);
			}
			else if (connectionHandler == null)
			{
				if (connectionType == ConnectionType.RibbonTemplateGroup)
				{
					return ImageLoader.LoadImage(ImageKey.RibbonTemplateGroupLarge);
				}
				else
				{
					return ImageLoader.LoadImage(ImageKey.DashboardSessionLarge);
				}
			}
			return connectionHandler.GetImage(connectionSubType);
		}

		public static ImageResource GetLargeImage(SessionToolConnectionType connectionType, string connectionSubType)
		{
			SessionToolConnectionTypeDescriptor sessionToolConnectionTypeDescriptor = ToolRegistry.FindTool(connectionType, connectionSubType);
			if (sessionToolConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.MacroScriptSessionToolLarge);
			}
			return sessionToolConnectionTypeDescriptor.GetImage(connectionSubType);
		}

		/// <summary>
		/// Every ApplicationTool request throws. As a result, GetImage and GetSmallIcon throw for
		/// ApplicationTool connections that have neither a resolvable ImageName nor embedded image
		/// bytes.
		/// </summary>
		public static ImageResource GetLargeImage(ApplicationToolConnectionType connectionType, string connectionSubType)
		{
			throw new PlatformNotSupportedException();
		}

		/// <summary>
		/// A data entry with no connection types, or with several, is shown with the
		/// UsernamePassword icon. With exactly one type, the descriptor's DefaultLargeImage is
		/// used, so the subtype only selects the descriptor and not a subtype image.
		/// </summary>
		public static ImageResource GetLargeImage(DataEntryConnection connection)
		{
			if (connection == null || connection.ConnectionTypes.Count == 0)
			{
				return GetLargeImage(DataEntryConnectionType.UsernamePassword, string.Empty);
			}
			if (connection.ConnectionTypes.Count > 1)
			{
				return GetLargeImage(DataEntryConnectionType.UsernamePassword, string.Empty);
			}

			DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor =
				dataEntryConnectionTypes.FindHandler(connection.ConnectionTypes[0].DataEntryConnectionType,
				                                     connection.ConnectionTypes[0].SubConnectionType);
			if (dataEntryConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DataEntryAccountLarge);
			}
			return dataEntryConnectionTypeDescriptor.DefaultLargeImage;
		}

		public static ImageResource GetLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType)
		{
			CredentialItem credentialItem = CredentialHelper.FindHandler(connectionType, connectionSubType);
			if (credentialItem == null)
			{
				return ImageLoader.LoadImage(ImageKey.CredentialDefaultLarge);
			}
			return credentialItem.GetImage(connectionSubType);
		}

		public static ImageResource GetLargeImage(DocumentConnectionType connectionType, string connectionSubType)
		{
			DocumentConnectionTypeDescriptor documentConnectionTypeDescriptor = DocumentConnections.FindHandler(connectionType, connectionSubType);
			if (documentConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DocumentDefaultLarge);
			}
			return documentConnectionTypeDescriptor.GetImage(connectionSubType);
		}

		public static ImageResource GetLargeImage(GroupConnectionType connectionType, string connectionSubType)
		{
			GroupConnectionTypeDescriptor groupConnectionTypeDescriptor = groupConnectionTypes.FindHandler(connectionType, connectionSubType);
			if (groupConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.GroupLarge);
			}
			return groupConnectionTypeDescriptor.GetImage(connectionSubType);
		}

		public static ImageResource GetLargeImage(VPNApplication connectionType, string connectionSubType)
		{
			// The VpnApplications value is cast to the concrete factory type; a different runtime
			// type raises InvalidCastException.
			VpnApplicationDescriptor vPNConnectionTypeDescriptor = ((ConnectionTypeFactory<VPNApplication, VpnApplicationDescriptor>)Diagnostics2.VpnApplications).FindHandler(connectionType, connectionSubType);
			if (vPNConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.VPNCustomLarge);
			}
			else
			{
				return vPNConnectionTypeDescriptor.LargeImage;
			}
		}

		public static ImageResource GetSmallImage(VPNApplication connectionType, string connectionSubType)
		{
			VpnApplicationDescriptor vPNConnectionTypeDescriptor = ((ConnectionTypeFactory<VPNApplication, VpnApplicationDescriptor>)Diagnostics2.VpnApplications).FindHandler(connectionType, connectionSubType);
			if (vPNConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.VPNCustomSmall);
			}
			else
			{
				return vPNConnectionTypeDescriptor.SmallImage;
			}
		}

		public static ImageResource GetSmallImage(ContactConnectionType connectionType, string connectionSubType)
		{
			ContactConnectionTypeDescriptor contactConnectionTypeDescriptor = ContactHandlerRegistry.FindHandler(connectionType, connectionSubType);
			if (contactConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.ContactDefaultSmall);
			}
			return contactConnectionTypeDescriptor.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(DocumentConnectionType connectionType, string connectionSubType)
		{
			DocumentConnectionTypeDescriptor documentConnectionTypeDescriptor = DocumentConnections.FindHandler(connectionType, connectionSubType);
			if (documentConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DocumentDefaultSmall);
			}
			return documentConnectionTypeDescriptor.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(GroupConnectionType connectionType, string connectionSubType)
		{
			GroupConnectionTypeDescriptor groupConnectionTypeDescriptor = groupConnectionTypes.FindHandler(connectionType, connectionSubType);
			if (groupConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.GroupSmall);
			}
			return groupConnectionTypeDescriptor.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(DataEntryConnectionType connectionType, string connectionSubType)
		{
			DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor = dataEntryConnectionTypes.FindHandler(connectionType, connectionSubType);
			if (dataEntryConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DataEntryAccountSmall);
			}
			return dataEntryConnectionTypeDescriptor.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(DataEntryConnection connection)
		{
			if (connection == null || connection.ConnectionTypes.Count == 0)
			{
				return GetSmallImage(DataEntryConnectionType.UsernamePassword, string.Empty);
			}
			if (connection.ConnectionTypes.Count > 1)
			{
				return GetSmallImage(DataEntryConnectionType.UsernamePassword, string.Empty);
			}

			DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor =
				dataEntryConnectionTypes.FindHandler(connection.ConnectionTypes[0].DataEntryConnectionType,
				                                     connection.ConnectionTypes[0].SubConnectionType);
			if (dataEntryConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.DataEntrySmall);
			}
			return dataEntryConnectionTypeDescriptor.DefaultSmallImage;
		}

		public static ImageResource GetSmallImage(ConnectionType connectionType, string connectionSubType)
		{
			if (connectionType == ConnectionType.Group)
			{
				return GroupSmall;
			}
			ConnectionHandler connectionHandler = connectionTypes.FindHandler(connectionType, connectionSubType);
			if (connectionHandler == null && connectionType == ConnectionType.Addon)
			{
				RemoteDesktopManager.AddOn.AddOnInfo addOnInfo = AddOnRegistry2.FindAddOnById(new Guid(connectionSubType));
				if (addOnInfo != null && addOnInfo.ImageSmall != null)
				{
					return addOnInfo.ImageSmall;
				}
				return ImageLoader.LoadImage(ImageKey.AddOnMissingSmall);
			}
			else if (connectionHandler == null)
			{
				if (connectionType == ConnectionType.RibbonTemplateGroup)
				{
					return ImageLoader.LoadImage(ImageKey.RibbonTemplateGroupSmall);
				}
				else
				{
					return ImageLoader.LoadImage(ImageKey.DashboardSessionSmall);
				}
			}
			return connectionHandler.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(SessionToolConnectionType connectionType, string connectionSubType)
		{
			SessionToolConnectionTypeDescriptor sessionToolConnectionTypeDescriptor = ToolRegistry.FindTool(connectionType, connectionSubType);
			if (sessionToolConnectionTypeDescriptor == null)
			{
				return ImageLoader.LoadImage(ImageKey.MacroScriptSessionToolSmall);
			}
			return sessionToolConnectionTypeDescriptor.GetSmallIcon(connectionSubType);
		}

		public static ImageResource GetSmallImage(ApplicationToolConnectionType connectionType, string connectionSubType)
		{
			throw new PlatformNotSupportedException();
		}

		public static ImageResource GetSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType)
		{
			CredentialItem credentialItem = CredentialHelper.FindHandler(connectionType, connectionSubType);
			if (credentialItem == null)
			{
				return ImageLoader.LoadImage(ImageKey.CredentialDefaultSmall);
			}
			return credentialItem.GetSmallIcon(connectionSubType);
		}

		/// <summary>
		/// Fetches a custom image from the server of the given URL, keeping scheme, host, port and
		/// query and replacing the path with "CustomImage". Results are cached per request URL,
		/// failures included, so each request URL is fetched at most once. Later calls return the
		/// cached image, or the missingImage passed by the call that failed first.
		/// </summary>
		public static ImageResource DownloadImage(string url, ImageResource missingImage, int defaultTimeout = 2000)
		{
			string requestUrl = string.Empty;

			// The bare marker string is not a URL; it returns the placeholder before new Uri would
			// throw on it.
			if (url == "CustomImage")
			{
				return missingImage;
			}

			try
			{
				// new Uri throws UriFormatException for relative or malformed input. That lands in
				// the catch with requestUrl still empty, so such input is logged but not cached.
				if (string.IsNullOrEmpty((new Uri(url)).ToString()))
				{
					return null;
				}

				var uri = new UriBuilder(url);
				uri.Path = "CustomImage";

				requestUrl = uri.Uri.ToString();

				ImageResource retVal;
				if (downloadUrlList.TryGetValue(requestUrl, out retVal))
				{
					return retVal;
				}

				WebRequest request = WebRequest.Create(requestUrl);
				// defaultTimeout is in milliseconds, so the default waits two seconds for the
				// response.
				request.Timeout = defaultTimeout;

				using (Stream stream = request.GetResponse().GetResponseStream())
				{
					if (stream == null)
					{
						//add invalid url to cached list
						downloadUrlList.Add(requestUrl, missingImage);

						return missingImage;
					}

					retVal = ImageReader.FromStream(stream);

					//add valid url to cached list
					downloadUrlList.Add(requestUrl, retVal);

					return retVal;
				}
			}
			catch (Exception ex)
			{
				// Every failure, including a timeout or undecodable data, returns missingImage.
				// Caching it against the request URL stops repeated slow requests to the same
				// server.
				Logger.HandleError(ex);

				//add invalid url to cached list
				if(!string.IsNullOrEmpty(requestUrl)) 
				{
					downloadUrlList.Add(requestUrl, missingImage);
				}

				return missingImage;
			}
		}

		/// <summary>
		/// Gets a file-type icon from NSWorkspace by creating an empty placeholder file in the
		/// temporary folder whose name ends with the given text. For example, ".pdf" yields the
		/// file "size_.pdf" and the workspace icon for that type. The placeholder is created once
		/// and reused. With no name and computeLink false, the temporary folder itself is queried
		/// instead. Any exception returns null.
		/// </summary>
		public static ImageResource GetFileIcon(string filePath, bool largeIcons, bool computeLink = false)
		{
			try
			{
				string path;
				if (!string.IsNullOrEmpty(filePath) || computeLink)
				{
					// filePath is combined as a relative name; with computeLink true and an empty
					// name, the file is just "size_".
					path = System.IO.Path.Combine(AppDirectories.TemporaryFolder, "size_" + filePath);
					if (!File.Exists(path))
					{
						File.WriteAllText(path, string.Empty);
					}
				}
				else
				{
					path = AppDirectories.TemporaryFolder;
				}

				return FrameworkExtensions.ToImageHandle(NSWorkspace.SharedWorkspace.IconForFile(path), false);
			}
			catch(Exception ex)
			{
				Logger.IsRetryable(ex);
				return null;
			}
		}

		/// <summary>
		/// Returns GetIconFromFile's result, which is null for an empty path, a missing file or an
		/// unsupported extension.
		/// </summary>
		public static ImageResource LoadImage(string filePath, int size)
		{
			ImageResource retVal = GetIconFromFile(filePath, size);
			if (retVal != null)
			{
				return retVal;
			}

			return null;
		}

		/// <summary>
		/// Looks the name up in the ImageKey resource table; a missing name or an object that is
		/// not an ImageResource both yield null.
		/// </summary>
		public static ImageResource LoadImage(string name)
		{
			return ImageKey.ResourceManager.GetObject(name) as ImageResource;
		}

		/// <summary>
		/// An unknown id gives UnknownConnectionIcon instead of null; a found connection goes
		/// through GetSmallIcon's full resolution order.
		/// </summary>
		public static ImageResource GetConnectionImage(string connectionId)
		{
			Connection connection = ConnectionService2.FindConnection(connectionId);
			if (connection != null)
			{
				return GetSmallIcon(connection);
			}
			return UnknownConnectionIcon;
		}

		/// <summary>
		/// Resolves a connection to a position in the cache. Unless custom images are disabled, a
		/// connection with embedded bytes or a named image is first looked up by ImageMD5, the key
		/// RebuildImageLists and CacheConnectionImages store it under. Otherwise, or on a miss, the
		/// switch builds a type key from the per-kind details. A null connection yields -1.
		/// </summary>
		public static int GetImageIndex(Connection connection, bool useMissingImage = false)
		{
			if (connection == null)
			{
				return -1;
			}

			if (!OptionManager.CurrentOption.DisableCustomImages)
			{
				if (connection.HasImage || !string.IsNullOrEmpty(connection.ImageName))
				{
					// The empty variant is requested only for named images, because embedded
					// images are stored without an _EMPTY twin. Only ImageMissingIndex triggers
					// the type-based lookup below; an ImageEmptyIndex result is returned as it is.
					int index = IndexOfLocalImage(connection.ImageMD5, !connection.HasImage && useMissingImage);
					if (index != ImageMissingIndex)
					{
						return index;
					}
				}
			}

			switch (connection.ConnectionType)
			{
				case ConnectionType.Group:
					return GetImageIndex(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType, useMissingImage);

				case ConnectionType.Sync:
					return GetImageIndex(connection.Sync.SyncType, connection.Sync.ConnectionSubType, useMissingImage);

				case ConnectionType.Document:
					return GetImageIndex(connection.Document.DocumentType, connection.Document.ConnectionSubType, useMissingImage);

				case ConnectionType.MetaInformation:
					return GetImageIndex(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType, useMissingImage);

				case ConnectionType.Tools:
					return GetImageIndex(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType, useMissingImage);

				case ConnectionType.ApplicationTool:
					return GetImageIndex(connection.Tools.ApplicationToolConnectionType, connection.Tools.ConnectionSubType, useMissingImage);

				case ConnectionType.DataEntry:
					return GetImageIndex(connection.DataEntry, useMissingImage);

				case ConnectionType.Credentials:
					return GetImageIndex(connection.Credentials.CredentialType, connection.ConnectionSubType, useMissingImage);

				case ConnectionType.VPN:
					return GetImageIndex(connection.VPN.Application, connection.VPN.ApplicationSubType, useMissingImage);

				// Add-ons are keyed by GUID and registered lazily on first request, not during
				// RebuildImageLists.
				case ConnectionType.Addon:
					return GetAddOnImageIndex(connection.ConnectionSubType, useMissingImage);

				default:
					return GetImageIndex(connection.ConnectionType, connection.ConnectionSubType, useMissingImage);
			}
		}

		/// <summary>
		/// Session tools are keyed under the Addon prefix, matching the "Addon|&lt;type&gt;" keys
		/// RebuildImageLists registers for ToolRegistry entries. Unlike most overloads, a miss is
		/// not retried with a bare prefix key.
		/// </summary>
		public static int GetImageIndex(SessionToolConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.Addon.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			return IndexOfLocalImage(imageId, useMissingImage);
		}

		public static int GetImageIndex(ApplicationToolConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.ApplicationTool.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			return IndexOfLocalImage(imageId, useMissingImage);
		}

		/// <summary>
		/// Builds "VPN|&lt;application&gt;|&lt;subtype&gt;", dropping the subtype part when it is
		/// empty, and on a miss retries the bare "VPN" key. IndexOfLocalImage adds the _empty
		/// suffix and upper-cases the key. For example, application X with subtype "a" and
		/// useMissingImage true tries "VPN|X|A_EMPTY" and then "VPN_EMPTY". The overloads below
		/// with their own prefixes use the same two steps.
		/// </summary>
		public static int GetImageIndex(VPNApplication connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.VPN.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.VPN.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(CredentialResolverConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.Credentials.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.Credentials.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(DocumentConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.Document.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.Document.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(ContactConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.MetaInformation.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.MetaInformation.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(SyncConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.Sync.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.Sync.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(GroupConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.Group.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.Group.ToString(), useMissingImage);
			}
			return index;
		}

		/// <summary>
		/// Mirrors GetLargeImage(DataEntryConnection): zero or several connection types are keyed
		/// as UsernamePassword with no subtype, and a single type uses its own type and subtype.
		/// Any miss retries the bare DataEntry key.
		/// </summary>
		public static int GetImageIndex(DataEntryConnection connection, bool useMissingImage)
		{
			string imageId;
			if (connection == null || connection.ConnectionTypes.Count == 0)
			{
				imageId = string.Concat(ConnectionType.DataEntry.ToString(), "|", DataEntryConnectionType.UsernamePassword.ToString());
			}
			else if (connection.ConnectionTypes.Count > 1)
			{
				imageId = string.Concat(ConnectionType.DataEntry.ToString(), "|", DataEntryConnectionType.UsernamePassword.ToString());
			}
			else
			{
				DataEntryConnectionType dataEntryConnectionType = connection.ConnectionTypes[0].DataEntryConnectionType;
				string subConnectionType = connection.ConnectionTypes[0].SubConnectionType;
				imageId = string.Concat(ConnectionType.DataEntry.ToString(), "|", dataEntryConnectionType.ToString());
				if (!string.IsNullOrEmpty(subConnectionType))
				{
					imageId = imageId + "|" + subConnectionType;
				}
			}

			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.DataEntry.ToString(), useMissingImage);
			}
			return index;
		}

		public static int GetImageIndex(DataEntryConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = string.Concat(ConnectionType.DataEntry.ToString(), "|", connectionType.ToString());
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			int index = IndexOfLocalImage(imageId, useMissingImage);
			if (index == ImageMissingIndex || index == ImageEmptyIndex)
			{
				return IndexOfLocalImage(ConnectionType.DataEntry.ToString(), useMissingImage);
			}
			return index;
		}

		/// <summary>
		/// Generic key "&lt;type&gt;" or "&lt;type&gt;|&lt;subtype&gt;", matching the keys
		/// RebuildImageLists registers for connection handlers and their subtypes. A miss is not
		/// retried with a coarser key.
		/// </summary>
		public static int GetImageIndex(ConnectionType connectionType, string connectionSubType, bool useMissingImage)
		{
			string imageId = connectionType.ToString();
			if (!string.IsNullOrEmpty(connectionSubType))
			{
				imageId = imageId + "|" + connectionSubType;
			}
			return IndexOfLocalImage(imageId, useMissingImage);
		}

		/// <summary>
		/// Resolves a connection's large image in priority order: a named image from
		/// ConnectionTypeImages, then embedded image bytes, then the image of its type descriptor.
		/// A named image that cannot be resolved falls through to the later steps. A null
		/// connection returns null.
		/// </summary>
		public static ImageResource GetImage(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			//Get icon from string
			if (!string.IsNullOrEmpty(connection.ImageName))
			{
				ImageResource connectionIcon = ConnectionTypeImages.GetLargeImage(connection.ImageName);
				if (connectionIcon != null)
				{
					return connectionIcon;
				}
			}

			if (connection.Image == null || connection.Image.Length == 0)
			{
				switch (connection.ConnectionType)
				{
					case ConnectionType.Credentials:
						return GetLargeImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);

					case ConnectionType.VPN:
						return GetLargeImage(connection.VPN.Application, connection.VPN.ApplicationSubType);

					case ConnectionType.MetaInformation:
						return GetLargeImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);

					case ConnectionType.Document:
						return GetLargeImage(connection.Document.DocumentType, connection.Document.ConnectionSubType);

					case ConnectionType.Tools:
						return GetLargeImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);

					case ConnectionType.Group:
						return GetLargeImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);

					case ConnectionType.DataEntry:
						return GetLargeImage(connection.DataEntry);

					case ConnectionType.ApplicationTool:
						return GetLargeImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);

					default:
						return GetLargeImage(connection.ConnectionType, connection.ConnectionSubType);
				}
			}
			else
			{
				IImageFactory instance = Diagnostics2.ImageDecoder;
				IImageSource nSImage = instance.Create(new MemoryStream(connection.Image));
				// An image wider or taller than 32 pixels is decoded again from a fresh stream and
				// passed to the factory with a 32x32 target. A 24x24 image is returned as decoded,
				// while 48x48 or 64x16 gets the 32x32 target.
				if (nSImage.Width > 32 || nSImage.Height > 32)
				{
					return instance.Create(instance.Create(new MemoryStream(connection.Image)), 32, 32);
				}
				return nSImage;
			}
		}

		/// <summary>
		/// The index must come from this cache, for example from GetImageIndex. Out-of-range
		/// values, including -1 and any index before the lists are filled, return null. For an
		/// _EMPTY entry this returns the stored unmodified clone, since grayscale is applied only
		/// by the IconList transform.
		/// </summary>
		public static ImageResource GetImage(int imageIndex)
		{
			if (imageIndex < 0 || largeIconList.Count <= imageIndex)
			{
				return null;
			}
			return largeIconList[imageIndex];
		}

		/// <summary>
		/// Both entry points return a position in ShellSmallImageList for the path's extension, or
		/// -1.
		/// </summary>
		public static int GetFileIconIndex(string path)
		{
			return GetImageList(path);
		}

		public static int GetFileIconIndexForPath(string path)
		{
			return GetImageList(path);
		}

		public static ImageResource GetSmallIcon(int imageIndex)
		{
			if (imageIndex < 0 || smallIconList.Count <= imageIndex)
			{
				return null;
			}
			return smallIconList[imageIndex];
		}

		/// <summary>
		/// Small-icon counterpart of GetImage with the same priority order. Here any embedded image
		/// that is not exactly 16x16 is given a 16x16 target, so a 48x48 and an 8x8 image are both
		/// rescaled.
		/// </summary>
		public static ImageResource GetSmallIcon(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			//Get icon from string
			if (!string.IsNullOrEmpty(connection.ImageName))
			{
				ImageResource connectionIcon = ConnectionTypeImages.GetSmallImage(connection.ImageName);
				if (connectionIcon != null)
				{
					return connectionIcon;
				}
			}

			if (connection.Image == null || connection.Image.Length == 0)
			{
				switch (connection.ConnectionType)
				{
					case ConnectionType.MetaInformation:
						return GetSmallImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);

					case ConnectionType.Credentials:
						return GetSmallImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);

					case ConnectionType.VPN:
						return GetSmallImage(connection.VPN.Application, connection.VPN.ApplicationSubType);

					case ConnectionType.Document:
						return GetSmallImage(connection.Document.DocumentType, connection.Document.ConnectionSubType);

					case ConnectionType.Group:
						return GetSmallImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);

					case ConnectionType.Tools:
						return GetSmallImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);

					case ConnectionType.DataEntry:
						return GetSmallImage(connection.DataEntry);

					case ConnectionType.ApplicationTool:
						return GetSmallImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);

					default:
						return GetSmallImage(connection.ConnectionType, connection.ConnectionSubType);
				}
			}
			else
			{
				IImageFactory instance = Diagnostics2.ImageDecoder;
				IImageSource nSImage = instance.Create(new MemoryStream(connection.Image));
				if (nSImage.Width != 16 || nSImage.Height != 16)
				{
					return instance.Create(instance.Create(new MemoryStream(connection.Image)), 16, 16);
				}
				return nSImage;
			}
		}

		/// <summary>
		/// Returns a position in the given catalog, not in this cache: -1 for a null catalog, an
		/// empty name, or a name the catalog does not resolve.
		/// </summary>
		public static int GetImageIndexFromProvider(ImageCatalog imageList, string imageName)
		{
			if (imageList == null || string.IsNullOrEmpty(imageName))
			{
				return -1;
			}

			ImageResource image = imageList.GetImage(imageName);
			if (image == null)
			{
				return -1;
			}

			return imageList.IndexOf(image);
		}

		/// <summary>
		/// Compares by reference, so an equal-looking but separately loaded image does not match.
		/// ContainsImage checks each handler's large image for the subtype; ContainsIconSource
		/// checks the small icon.
		/// </summary>
		public static bool ContainsImage(ImageResource img, string connectionSubType, ApplicationGroup[] handlers)
		{
			if (handlers == null || img == null)
			{
				return false;
			}
			foreach (ApplicationGroup handler in handlers)
			{
				if (ReferenceEquals(handler.GetImage(connectionSubType), img))
				{
					return true;
				}
			}
			return false;
		}

		public static bool ContainsIconSource(ImageResource img, string connectionSubType, ConnectionHandler[] handlers)
		{
			if (handlers == null || img == null)
			{
				return false;
			}
			foreach (ConnectionHandler handler in handlers)
			{
				if (ReferenceEquals(handler.GetSmallIcon(connectionSubType), img))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Discards and repopulates the whole cache, so an index obtained before the call may point
		/// to a different image afterwards. Fixed entries come first, then each descriptor family
		/// with a base key per type and a key per subtype, then the custom images of the given
		/// connections. The IconLists are filled only at the end, in one batch, so their positions
		/// and transforms line up with imageList.
		/// </summary>
		public static void RebuildImageLists(Connection[] connectionCollection)
		{
			// Clears the IconLists together with the backing lists; clearing only one side would
			// misalign positions for later appends.
			clearMaps();
			// The key here is the bare separator "|". Like every entry added with true, it also
			// gets an _EMPTY grayscale twin, so each such call takes two positions when both
			// images are present.
			AddToImageLists(GroupSmall, GroupLarge, ("" + '\u007C'), true);
			AddToImageLists(ImageLoader.LoadImage(ImageKey.StatusConnectedSmall), ImageLoader.LoadImage(ImageKey.StatusConnectedLarge), "StatusConnected", true);
			AddToImageLists(ImageLoader.LoadImage(ImageKey.SessionAddOnSmall), ImageLoader.LoadImage(ImageKey.SessionAddOnLarge), (ConnectionType.Addon.ToString()), true);
			AddToImageLists(ImageLoader.LoadImage(ImageKey.GroupRootSmall), ImageLoader.LoadImage(ImageKey.GroupRootLarge), (ConnectionType.Root.ToString()), true);
			foreach (ConnectionHandler child in connectionTypes.Handlers)
			{
				string key = child.ConnectionType.ToString();
				AddToImageLists(child.GetSmallIcon(null), child.GetImage(null), key, true);
				UpdateIconCacheWithSubType(key, child, child.ConnectionSubTypes);
			}
			foreach (SessionToolConnectionTypeDescriptor sessionToolConnectionTypeDescriptor in ToolRegistry.AllTools)
			{
				string str = string.Concat(ConnectionType.Addon.ToString(), ("" + '\u007C'), sessionToolConnectionTypeDescriptor.ConnectionType);
				AddToImageLists(sessionToolConnectionTypeDescriptor.GetSmallIcon(null), sessionToolConnectionTypeDescriptor.GetImage(null), str, true);
				UpdateIconCacheWithSubType(str, sessionToolConnectionTypeDescriptor, sessionToolConnectionTypeDescriptor.ConnectionSubTypes);
			}
			foreach (CredentialItem credentialItem in CredentialHelper.Handlers)
			{
				string str1 = string.Concat(ConnectionType.Credentials.ToString(), ("" + '\u007C'), credentialItem.ConnectionType);
				AddToImageLists(credentialItem.GetSmallIcon(null), credentialItem.GetImage(null), str1, true);
				UpdateIconCacheWithSubType(str1, credentialItem, credentialItem.ConnectionSubTypes);
			}
			foreach (VpnApplicationDescriptor child1 in VpnManager.Handlers)
			{
				// VPN descriptors put their single ConnectionSubType value directly into the key
				// instead of running a subtype loop.
				string empty = string.Concat(ConnectionType.VPN.ToString(), ("" + '\u007C'), child1.ConnectionType);
				if (!string.IsNullOrEmpty(child1.ConnectionSubType))
				{
					empty = empty + Convert.ToString(("" + '\u007C')) + child1.ConnectionSubType;
				}
				AddToImageLists(child1.SmallImage, child1.LargeImage, empty, true);
			}

			foreach (DataEntryConnectionTypeDescriptor dataEntryConnectionTypeDescriptor in dataEntryConnectionTypes.Handlers)
			{
				string str2 = string.Concat(ConnectionType.DataEntry.ToString(), ("" + '\u007C'), dataEntryConnectionTypeDescriptor.ConnectionType);
				AddToImageLists(dataEntryConnectionTypeDescriptor.GetSmallIcon(null), dataEntryConnectionTypeDescriptor.GetImage(null), str2, true);
				UpdateIconCacheWithSubType(str2, dataEntryConnectionTypeDescriptor, dataEntryConnectionTypeDescriptor.ConnectionSubTypes);
			}

			foreach (GroupConnectionTypeDescriptor groupConnectionTypeDescriptor in groupConnectionTypes.Handlers)
			{
				string str3 = string.Concat(ConnectionType.Group.ToString(), ("" + '\u007C'), groupConnectionTypeDescriptor.ConnectionType);
				AddToImageLists(groupConnectionTypeDescriptor.GetSmallIcon(null), groupConnectionTypeDescriptor.GetImage(null), str3, true);
				UpdateIconCacheWithSubType(str3, groupConnectionTypeDescriptor, groupConnectionTypeDescriptor.ConnectionSubTypes);
			}
			foreach (DocumentConnectionTypeDescriptor documentConnectionTypeDescriptor in DocumentConnections.Handlers)
			{
				string str4 = string.Concat(ConnectionType.Document.ToString(), ("" + '\u007C'), documentConnectionTypeDescriptor.ConnectionType);
				AddToImageLists(documentConnectionTypeDescriptor.GetSmallIcon(null), documentConnectionTypeDescriptor.GetImage(null), str4, true);
				UpdateIconCacheWithSubType(str4, documentConnectionTypeDescriptor, documentConnectionTypeDescriptor.ConnectionSubTypes);
			}
			foreach (ContactConnectionTypeDescriptor contactConnectionTypeDescriptor in ContactHandlerRegistry.Handlers)
			{
				string str5 = string.Concat(ConnectionType.MetaInformation.ToString(), "|", contactConnectionTypeDescriptor.ConnectionType);
				AddToImageLists(contactConnectionTypeDescriptor.GetSmallIcon(null), contactConnectionTypeDescriptor.GetImage(null), str5, true);
				UpdateIconCacheWithSubType(str5, contactConnectionTypeDescriptor, contactConnectionTypeDescriptor.ConnectionSubTypes);
			}
			
			// Only the given connections and their direct children are scanned; deeper descendants
			// are not.
			if (connectionCollection != null)
			{
				List<Connection> connections = new List<Connection>();
				foreach(Connection connection in connectionCollection)
				{
					connections.Add(connection);
					foreach (Connection child2 in connection.Children)
					{
						connections.Add(child2);
					}
				}

				foreach (Connection cur in connections)
				{
					// Although it sits inside the loop, the option check ends the whole
					// custom-image phase on the first item, so no custom images are added when it
					// is set.
					if (OptionManager.CurrentOption.DisableCustomImages)
					{
						break;
					}
					if (cur.HasImage || !string.IsNullOrEmpty(cur.ImageName))
					{
						if (cur.HasImage)
						{
							using (MemoryStream memoryStream = new MemoryStream(cur.Image))
							{
								IImageSource instance = Diagnostics2.ImageDecoder.Create(memoryStream);
								// Embedded images are keyed by ImageMD5 and use one decoded image
								// as both small and large, with no _EMPTY twin. Named images below
								// do get a twin.
								AddToImageLists(instance, instance, cur.ImageMD5, false);
							}
						}
						else if (!string.IsNullOrEmpty(cur.ImageName))
						{
							ImageResource connectionIcon = ConnectionTypeImages.GetSmallImage(cur.ImageName);
							ImageResource connectionIcon1 = ConnectionTypeImages.GetLargeImage(cur.ImageName);
							AddToImageLists(connectionIcon, connectionIcon1, cur.ImageMD5, true);
						}
					}
				}
			}

			// Each position's transform (null, or grayscale for a twin) is passed alongside the
			// images, so the IconLists render _EMPTY entries in gray.
			Func<ImageResource, ImageResource>[] functions = toolbarFunctionPrintList.ToArray();
			SmallImageList.Images.AddObjects(smallIconList.ToArray(), functions);
			LargeImageList.Images.AddObjects(largeIconList.ToArray(), functions);
		}

		/// <summary>
		/// Incremental version of the custom-image phase of RebuildImageLists. It keeps existing
		/// entries, appends only keys not yet present, and writes to the IconLists immediately so
		/// their positions stay aligned with the backing lists. Like the rebuild, it scans only the
		/// given connections and their direct children and stops as soon as custom images are
		/// disabled.
		/// </summary>
		public static void CacheConnectionImages(Connection[] connectionCollection)
		{
			if (connectionCollection == null)
			{
				return;
			}

			List<Connection> connections = new List<Connection>();
			foreach (Connection parent in connectionCollection)
			{
				connections.Add(parent);
				foreach (Connection child in parent.Children)
				{
					connections.Add(child);
				}
			}

			foreach (Connection connection in connections)
			{
				if (OptionManager.CurrentOption.DisableCustomImages)
				{
					return;
				}
				if (!connection.HasImage && string.IsNullOrEmpty(connection.ImageName))
				{
					continue;
				}
				if (connection.HasImage)
				{
					IImageSource instance = Diagnostics2.ImageDecoder.Create(new MemoryStream(connection.Image));
					AddUniqueToImageLists(instance, instance, connection.ImageMD5, false);
				}
				else if (!string.IsNullOrEmpty(connection.ImageName))
				{
					ImageResource connectionIcon = ConnectionTypeImages.GetSmallImage(connection.ImageName);
					ImageResource connectionIcon1 = ConnectionTypeImages.GetLargeImage(connection.ImageName);
					AddUniqueToImageLists(connectionIcon, connectionIcon1, connection.ImageMD5, true);
				}
			}
		}

		/// <summary>
		/// Registers a key in the backing lists and dictionary without touching the IconLists, so
		/// callers must push the images themselves or rely on RebuildImageLists' final batch. A
		/// null image skips the key entirely, and an existing key keeps its first images. With
		/// useToolbarFunctionPrint, an "&lt;KEY&gt;_EMPTY" entry holding clones follows; for
		/// example, "Rdp" on empty lists gives "RDP" at 0 and "RDP_EMPTY" at 1.
		/// </summary>
		private static void AddToImageLists(ImageResource smallImage, ImageResource largeImage, string generatedImageId, bool useToolbarFunctionPrint = false)
		{
			if (smallImage == null || largeImage == null)
			{
				return;
			}

			generatedImageId = generatedImageId.ToUpper();

			if (!imageList.ContainsKey(generatedImageId))
			{
				smallIconList.Add(smallImage);
				largeIconList.Add(largeImage);
				toolbarFunctionPrintList.Add(null);
				// The stored index is the position just appended, which is valid because the three
				// lists grow together.
				imageList.Add(generatedImageId, (smallIconList.Count - 1));
			}

			if (useToolbarFunctionPrint)
			{
				generatedImageId = generatedImageId + "_EMPTY";
				if (!imageList.ContainsKey(generatedImageId))
				{
					ImageResource nSImage = smallImage.Clone();
					ImageResource copy = largeImage.Clone();

					smallIconList.Add(nSImage);
					largeIconList.Add(copy);

					toolbarFunctionPrintList.Add(toolbarFunctionPrint);

					imageList.Add(generatedImageId, (smallIconList.Count - 1));
				}
			}
		}

		/// <summary>
		/// Same registration as AddToImageLists, but an existing key returns at once, so no twin is
		/// added for it. Every new entry is appended to the IconLists immediately.
		/// </summary>
		private static void AddUniqueToImageLists(ImageResource smallImage, ImageResource largeImage, string generatedImageId, bool useToolbarFunctionPrint = false)
		{
			if (smallImage == null || largeImage == null)
			{
				return;
			}

			generatedImageId = generatedImageId.ToUpper();
			if (imageList.ContainsKey(generatedImageId))
			{
				return;
			}
			
			smallIconList.Add(smallImage);
			largeIconList.Add(largeImage);
			toolbarFunctionPrintList.Add(null);
			imageList.Add(generatedImageId, (smallIconList.Count - 1));

			SmallImageList.Images.Add(smallImage, null);
			LargeImageList.Images.Add(largeImage, null);

			if (useToolbarFunctionPrint)
			{
				generatedImageId = generatedImageId + "_EMPTY";
				if (!imageList.ContainsKey(generatedImageId))
				{
					ImageResource nSImage = smallImage.Clone();
					ImageResource copy = largeImage.Clone();

					smallIconList.Add(nSImage);
					largeIconList.Add(copy);
					toolbarFunctionPrintList.Add(toolbarFunctionPrint);
					imageList.Add(generatedImageId, (smallIconList.Count - 1));
					
					SmallImageList.Images.Add(nSImage, toolbarFunctionPrint);
					LargeImageList.Images.Add(copy, toolbarFunctionPrint);
				}
			}
		}

		/// <summary>
		/// The Shell lists are left intact; they are keyed by file extension and do not share
		/// positions with the connection icons.
		/// </summary>
		private static void clearMaps()
		{
			LargeImageList.Images.RemoveAllObjects();
			SmallImageList.Images.RemoveAllObjects();
			smallIconList.Clear();
			largeIconList.Clear();
			toolbarFunctionPrintList.Clear();
			imageList.Clear();
		}

		/// <summary>
		/// Environment variables in the path are expanded before the existence check. Only .icns,
		/// .jpg, .bmp and .png files, matched case-insensitively, are loaded; the image is resized
		/// to size, encoded as PNG and read back as an ImageResource. Any other extension or a
		/// missing file returns null.
		/// </summary>
		private static ImageResource GetIconFromFile(string filePath, int size)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return null;
			}
			filePath = Diagnostics2.PathUtilities.ExpandEnvironmentVariables(filePath);
			if (!File.Exists(filePath))
			{
				return null;
			}

			string extension = Daldevel.Utils.StringUtils.NullToEmpty(System.IO.Path.GetExtension(filePath)).ToLower();
			if (extension == ".icns" || extension == ".jpg" || extension == ".bmp" || extension == ".png")
			{
				return ImageReader.FromStream(new MemoryStream(FrameworkExtensions.ToPngData(ImageRenderer.ResizeImage(new NSImage(filePath), size)).ToArray()));
			}

			return null;
		}

		/// <summary>
		/// The suffix is appended before upper-casing, so "Document|X" with useMissingImage becomes
		/// "DOCUMENT|X_EMPTY", matching the twin keys written by AddToImageLists. This makes
		/// lookups case-insensitive. A miss returns the fixed fallback index for the requested
		/// variant rather than -1.
		/// </summary>
		private static int IndexOfLocalImage(string generatedImageId, bool useMissingImage)
		{
			if (useMissingImage)
			{
				generatedImageId = generatedImageId + "_empty";
			}
			generatedImageId = generatedImageId.ToUpper();
			if (!imageList.ContainsKey(generatedImageId))
			{
				if (!useMissingImage)
				{
					return ImageMissingIndex;
				}
				return ImageEmptyIndex;
			}
			return imageList[generatedImageId];
		}

		/// <summary>
		/// Caches one workspace icon pair per extension and tags both images with the extension, so
		/// ShellSmallImageList can be searched by key. A path with no extension uses the empty tag
		/// and the placeholder file "size_". If either icon cannot be obtained, it returns -1 and
		/// caches nothing, so the next call tries again.
		/// </summary>
		private static int GetImageList(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return -1;
			}
			string extension = System.IO.Path.GetExtension(path);
			string tag = extension;
			if (!ShellSmallImageList.Images.ContainsKey(tag))
			{
				ImageResource large = GetFileIcon(extension, true, true);
				ImageResource small = GetFileIcon(extension, false, true);

				if (large != null && small != null)
				{
					large.Tag = tag;
					small.Tag = tag;

					ShellSmallImageList.Images.Add(large, null);
					ShellLargeImageList.Images.Add(small, null);
				}
				else
				{
					return -1;
				}
			}
			return ShellSmallImageList.Images.IndexOfKey(tag);
		}

		/// <summary>
		/// Adds a key "&lt;id&gt;|&lt;subType&gt;" with its _EMPTY twin for each subtype. This is
		/// the three-part key the GetImageIndex overloads build when a subtype is present.
		/// </summary>
		private static void UpdateIconCacheWithSubType(string id, ApplicationGroup descriptor, IEnumerable<string> subTypes)
		{
			foreach (string subType in subTypes)
			{
				string str = id + Convert.ToString(("" + '\u007C')) + subType;
				AddToImageLists(descriptor.GetSmallIcon(subType), descriptor.GetImage(subType), str, true);
			}
		}

		/// <summary>
		/// Parallel to smallIconList and largeIconList: null for a normal entry, the grayscale
		/// transform for an _EMPTY twin.
		/// </summary>
		private static readonly List<Func<ImageResource, ImageResource>> toolbarFunctionPrintList;

		/// <summary>
		/// Maps an uppercased key to its position in the three parallel lists. Entries are removed
		/// only by clearMaps.
		/// </summary>
		private static readonly Dictionary<string, int> imageList;
		private static readonly List<ImageResource> smallIconList;
		private static readonly List<ImageResource> largeIconList;

		private static readonly ConnectionTypeFactory<ConnectionType, ConnectionHandler> connectionTypes;
		private static readonly ConnectionTypeFactory<DataEntryConnectionType, DataEntryConnectionTypeDescriptor> dataEntryConnectionTypes;
		/// <summary>
		/// Maps a request URL to the downloaded image, or to the missingImage recorded on failure.
		/// clearMaps does not clear it, so it survives rebuilds.
		/// </summary>
		private static readonly Dictionary<string, ImageResource> downloadUrlList;
		private static readonly ConnectionTypeFactory<GroupConnectionType, GroupConnectionTypeDescriptor> groupConnectionTypes;
		private static readonly Func<ImageResource, ImageResource> toolbarFunctionPrint;
	}
}
