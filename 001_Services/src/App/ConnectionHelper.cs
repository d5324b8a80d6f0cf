using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Conversions of entries and log records to the forms the database tables and the cloud service use.
	/// </summary>
	public static class ConnectionHelper
	{
		/// <summary>
		/// Gets the information part of an entry serialized for its column (null when the entry has none).
		/// </summary>
		public static object GetMetaInformation(Connection connection)
		{
			if (connection == null || connection.MetaInformation == null)
			{
				return DBNull.Value;
			}
			return ObjectSerializer.Serialize(connection.MetaInformation);
		}

		/// <summary>Gets the owner stored with an entry: who created it, else who saves it.</summary>
		public static object GetOwner(Connection connection)
		{
			if (connection == null)
			{
				return DBNull.Value;
			}
			string owner = string.IsNullOrEmpty(connection.CreatedBy) ? CurrentUser2.UserName : connection.CreatedBy;
			return string.IsNullOrEmpty(owner) ? (object)DBNull.Value : owner;
		}

		/// <summary>Converts a connection log record to the cloud service's log entry.</summary>
		public static LogEntryEntity Convert(ConnectionLogEntity log)
		{
			if (log == null)
			{
				return null;
			}
			return new LogEntryEntity
			{
				ID = log.ID,
				ConnectionID = log.ConnectionID.GetValueOrDefault(),
				ConnectionName = log.ConnectionName,
				ConnectionTypeName = log.ConnectionTypeName,
				GroupName = log.GroupName,
				HostName = log.HostName,
				SecurityGroup = log.SecurityGroup,
				UserName = log.Username,
				MachineName = log.MachineName,
				Message = log.Message,
				MessageType = (ConnectionLogMessage)log.MessageType,
				Comment = log.Comment,
				Prompt = log.Prompt,
				StartDateTime = log.StartDateTime.GetValueOrDefault(DateTime.Now),
				EndDateTime = log.EndDateTime,
				SupportClose = log.SupportClose,
				CloseMode = log.CloseMode,
				OpenMode = log.OpenMode,
				IsEmbedded = log.IsEmbedded
			};
		}

		/// <summary>Gets a copy of a folder record as the cloud service takes it.</summary>
		public static object ConvertGroupEntityToGroupInfoEntity(GroupInfoEntity group)
		{
			if (group == null)
			{
				return null;
			}
			return ObjectSerializer.Deserialize<GroupInfoEntity>(ObjectSerializer.Serialize(group), false) ?? group;
		}
	}
}
