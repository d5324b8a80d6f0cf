namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// A recorded session (episode) of an entry, as listed from the connection log.
	/// </summary>
	[Serializable]
	public class SessionRecordingEpisodeEntity
	{
		/// <summary>Gets or sets the identifier of the log record.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the session.</summary>
		public Guid? SessionID { get; set; }

		/// <summary>Gets or sets the name of the entry.</summary>
		public string ConnectionFriendlyName { get; set; }

		/// <summary>Gets or sets the kind of entry.</summary>
		public string ConnectionTypeName { get; set; }

		/// <summary>Gets or sets the title.</summary>
		public string Title { get; set; }

		/// <summary>Gets or sets the recording data.</summary>
		public string Data { get; set; }

		/// <summary>Gets or sets when the session started.</summary>
		public DateTime? StartDateTime { get; set; }

		/// <summary>Gets or sets when the session ended.</summary>
		public DateTime? EndDateTime { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public Guid? UserInfoID { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the operating system user.</summary>
		public string LoggedUserName { get; set; }

		/// <summary>Gets or sets the repository.</summary>
		public Guid? RepositoryID { get; set; }

		/// <summary>Gets or sets the ticket number.</summary>
		public string TicketNumber { get; set; }

		/// <summary>
		/// Fills the episode from a row of the connection log.
		/// </summary>
		/// <param name="row">The row.</param>
		public void FromDataRow(DataRow row)
		{
			this.ID = EntityReader.ToGuid(EntityReader.GetValue(row, "ID"));
			this.ConnectionID = EntityReader.ToGuid(EntityReader.GetValue(row, "ConnectionID"));
			this.SessionID = NullableGuid(EntityReader.GetValue(row, "SessionID"));
			this.ConnectionFriendlyName = EntityReader.ToString(EntityReader.GetValue(row, "ConnectionFriendlyName"));
			this.ConnectionTypeName = EntityReader.ToString(EntityReader.GetValue(row, "ConnectionTypeName"));
			this.Title = EntityReader.ToString(EntityReader.GetValue(row, "Title"));
			this.Data = EntityReader.ToString(EntityReader.GetValue(row, "Data"));
			this.StartDateTime = NullableDate(EntityReader.GetValue(row, "StartDateTime"));
			this.EndDateTime = NullableDate(EntityReader.GetValue(row, "EndDateTime"));
			this.MachineName = EntityReader.ToString(EntityReader.GetValue(row, "MachineName"));
			this.UserInfoID = NullableGuid(EntityReader.GetValue(row, "UserInfoID"));
			this.UserName = EntityReader.ToString(EntityReader.GetValue(row, "UserName"));
			this.LoggedUserName = EntityReader.ToString(EntityReader.GetValue(row, "LoggedUserName"));
			this.RepositoryID = NullableGuid(EntityReader.GetValue(row, "RepositoryID"));
			this.TicketNumber = EntityReader.ToString(EntityReader.GetValue(row, "TicketNumber"));
		}

		/// <summary>Reads a Guid that may be missing.</summary>
		private static Guid? NullableGuid(object value)
		{
			return value == null ? (Guid?)null : EntityReader.ToGuid(value);
		}

		/// <summary>Reads a date that may be missing.</summary>
		private static DateTime? NullableDate(object value)
		{
			return value == null ? (DateTime?)null : EntityReader.ToDateTime(value);
		}
	}
}
