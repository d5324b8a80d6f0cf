/*
 * Adapts the static ConnectionIconCache to the IConnectionTypeSource and IConnectionType
 * interfaces, so code resolving those interfaces reaches the icon cache through an instance. The
 * class holds no fields; every member forwards its arguments unchanged to a cache member and
 * returns that result, so behaviour on null or unknown input is decided by the cache.
 * ConnectionTypeBootstrap.RegisterTypes creates one instance and registers it under
 * IConnectionTypeSource.
 */
using Daldevel.RemoteDesktopManager;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;

namespace App
{
	/// <summary>
	/// Exposes the <see cref="ConnectionIconCache"/> through the connection type interfaces.
	/// </summary>
	public sealed class ConnectionTypeGateway : IConnectionTypeSource, IConnectionType
	{
		/// <summary>
		/// Gets the large image list of the icon cache.
		/// </summary>
		public IconList LargeIcons
		{
			// Read from the cache on each access, so it reflects whatever list the cache holds at
			// that moment.
			get { return ConnectionIconCache.LargeImageList; }
		}

		/// <summary>
		/// Gets the default image index.
		/// </summary>
		public int DefaultImageIndex
		{
			// A fixed index, independent of the cache's current lists.
			get { return 2; }
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public string Description
		{
			// The text is looked up in StringTable by a numeric key on every read rather than
			// stored in this instance.
			get { return StringTable.DecodeString(949760); }
		}

		/// <summary>
		/// Gets the small image list of the icon cache.
		/// </summary>
		public IconList SmallIcons
		{
			get { return ConnectionIconCache.SmallImageList; }
		}

		/// <summary>
		/// The GetLargeImage and GetSmallImage overloads differ only in the connection type
		/// parameter; the compiler picks one from the argument's static type, and each forwards to
		/// the cache overload for that same type.
		/// </summary>
		public ImageResource GetLargeImage(ConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(ContactConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(DataEntryConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(GroupConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(CredentialResolverConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(SessionToolConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(DocumentConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetLargeImage(VPNApplication connectionType, string imageName)
		{
			return ConnectionIconCache.GetLargeImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(ConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(ContactConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(DocumentConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(DataEntryConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(GroupConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(CredentialResolverConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(SessionToolConnectionType connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		public ImageResource GetSmallImage(VPNApplication connectionType, string imageName)
		{
			return ConnectionIconCache.GetSmallImage(connectionType, imageName);
		}

		/// <summary>
		/// Forwards to the cache's DownloadImage with the same source, default image and timeout;
		/// when the caller omits the timeout, 2000 is passed.
		/// </summary>
		public ImageResource OpenConnection(string source, ImageResource defaultImage, int timeout = 2000)
		{
			return ConnectionIconCache.DownloadImage(source, defaultImage, timeout);
		}

		/// <summary>
		/// Returns the cache's LoadImage result for the given name and index; no connection is
		/// looked up here.
		/// </summary>
		public ImageResource FindConnection(string name, int index)
		{
			return ConnectionIconCache.LoadImage(name, index);
		}

		/// <summary>
		/// Returns the image the cache's GetConnectionImage gives for this image name.
		/// </summary>
		public ImageResource LoadConnection(string imageName)
		{
			return ConnectionIconCache.GetConnectionImage(imageName);
		}

		/// <summary>
		/// Returns the cache's image index for the connection, not a value stored on the
		/// connection; checkStorageErrorStatus, false by default, is passed through to the cache.
		/// </summary>
		public int GetConnectionId(Connection connection, bool checkStorageErrorStatus = false)
		{
			return ConnectionIconCache.GetImageIndex(connection, checkStorageErrorStatus);
		}

		public ImageResource GetImage(Connection connection)
		{
			return ConnectionIconCache.GetImage(connection);
		}

		public ImageResource GetImage(int imageIndex)
		{
			return ConnectionIconCache.GetImage(imageIndex);
		}

		/// <summary>
		/// Small-icon counterpart of GetImage, with the same overloads taking either a connection
		/// or an image index.
		/// </summary>
		public ImageResource GetSmallIcon(Connection connection)
		{
			return ConnectionIconCache.GetSmallIcon(connection);
		}

		public ImageResource GetSmallIcon(int imageIndex)
		{
			return ConnectionIconCache.GetSmallIcon(imageIndex);
		}
	}
}
