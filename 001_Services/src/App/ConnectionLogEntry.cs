namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A record of the connection log about a session: which session, of which entry, when and how long.
	/// </summary>
	[Serializable]
	public class ConnectionLogEntry : ConnectionEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionLogEntry"/> class for a session that closed.
		/// </summary>
		/// <param name="resultId">The identifier of the session (and of its log record).</param>
		/// <param name="dataSourceId">The data source of the entry.</param>
		/// <param name="repositoryId">The repository of the entry.</param>
		/// <param name="connection">The entry.</param>
		/// <param name="comment">The comment of the user.</param>
		/// <param name="hasSessionRecording">Whether the session was recorded.</param>
		/// <param name="activeTime">How long the session was active, in seconds.</param>
		public ConnectionLogEntry(string resultId, string dataSourceId, string repositoryId, Connection connection, string comment, bool hasSessionRecording, int activeTime)
		{
			Guid id;
			this.ResultID = Guid.TryParse(resultId, out id) ? id : (Guid?)null;
			this.DataSourceID = dataSourceId;
			this.RepositoryID = repositoryId;
			this.Connection = connection;
			this.Comment = comment;
			this.HasSessionRecording = hasSessionRecording;
			this.ActiveTime = activeTime;
			this.LogMessage = ConnectionLogMessage.Close;
			this.EndDateTime = DateTime.Now;
			this.EndDateTimeUtc = DateTime.UtcNow;
			this.StartDateTime = this.EndDateTime.Value.AddSeconds(-Math.Max(0, activeTime));
			this.StartDateTimeUtc = this.EndDateTimeUtc.Value.AddSeconds(-Math.Max(0, activeTime));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionLogEntry"/> class for an administration event
		/// (a folder, vault, role or user created, changed or deleted).
		/// </summary>
		/// <param name="dataSourceId">The data source.</param>
		/// <param name="logMessage">The kind of event.</param>
		/// <param name="name">The name of what changed.</param>
		/// <param name="overrideName">The name logged instead of <paramref name="name"/>, when given.</param>
		public ConnectionLogEntry(string dataSourceId, ConnectionLogMessage logMessage, string name, string overrideName)
		{
			this.DataSourceID = dataSourceId;
			this.LogMessage = logMessage;
			this.Name = string.IsNullOrEmpty(overrideName) ? name : overrideName;
			this.StartDateTime = DateTime.Now;
			this.StartDateTimeUtc = DateTime.UtcNow;
		}

		/// <summary>Gets or sets the kind of record.</summary>
		public ConnectionLogMessage LogMessage { get; set; }

		/// <summary>Gets or sets the name added to the message.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the data source of the entry.</summary>
		public string DataSourceID { get; set; }

		/// <summary>Gets or sets a value indicating whether the session was recorded.</summary>
		public bool HasSessionRecording { get; set; }
	}
}
