/*
 * Turns client-side connection and data-source settings objects into the entity types sent to the
 * service. Each connection is serialized through the given resolver into the entity's Data, and
 * its key fields are copied alongside. Settings are copied field by field and also serialized
 * whole into the entity.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
	public static class ConnectionInfoConverter
	{
		public static ConnectionInfoEntity ToConnectionInfoEntity(DataSourceBase serializer, Connection connection, ConnectionIdResolver encryptor)
		{
			if (connection == null)
				return null;
			// The serialized connection text goes into Data, while ID, type, group, metadata and
			// security group stay readable beside it.
			var xml = encryptor.SerializeConnection(serializer, connection);

			return new ConnectionInfoEntity()
			{
				ID = connection.ID,
				ConnectionType = connection.ConnectionType,
				Data = xml,
				GroupMain = connection.GroupMain,
				MetaData = connection.GetMetaData(),
				SecurityGroup = connection.SecurityGroup,
				RepositoryID = connection.RepositoryID.ToGuidNullable()
			};
		}

		public static ConnectionInfoEntity[] ToConnectionInfoEntities(DataSourceBase serializer, Connection[] connections, ConnectionIdResolver encryptor)
		{
			// A null element in the array maps to a null entry, and a null array makes Select
			// throw ArgumentNullException.
			return connections.Select(connection => ToConnectionInfoEntity(serializer,connection, encryptor)).ToArray();
		}

		public static DataSourceSettingsEntity ToDataSourceSettingsEntity(DataSourceSettings settings)
		{
			// Null settings yield an empty entity rather than null.
			var result = new DataSourceSettingsEntity();
			if (settings == null)
				return result;
			result.AllowOfflineMode = settings.AllowOfflineMode;
			result.OfflineModeExpiration = settings.OfflineModeExpiration;
			result.ConnectionCacheID = settings.ConnectionCacheID;
			result.IntelligentCacheID = settings.IntelligentCacheID;
			result.Settings = ObjectSerializer.Serialize(settings);
			return result;
		}
	}
}
