using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The connection log entry written when a session is opened.
	/// </summary>
	[Serializable]
	public class ConnectionResultEntry : ConnectionEntry
	{
		/// <summary>
		/// Initializes the log entry of an opened session.
		/// </summary>
		/// <param name="connection">The entry opened.</param>
		/// <param name="dataSourceId">The data source of the entry.</param>
		/// <param name="repositoryId">The repository of the entry.</param>
		/// <param name="message">The message logged.</param>
		/// <param name="userName">The user name the session opened with.</param>
		/// <param name="resultId">The identifier of the opened session.</param>
		/// <param name="comment">The user's comment.</param>
		public ConnectionResultEntry(Connection connection, string dataSourceId, string repositoryId, string message, string userName, Guid? resultId, string comment)
		{
			Connection = connection;
			DataSourceID = dataSourceId;
			RepositoryID = repositoryId;
			Message = message;
			ConnectionUserName = userName;
			ResultID = resultId;
			Comment = comment;
			ConnectionLogMessage = ConnectionLogMessage.Open;
			StartDateTime = DateTime.Now;
			StartDateTimeUtc = DateTime.UtcNow;
			OpenConnectionMode = OpenConnectionMode.Default;
		}

		/// <summary>Gets the data source of the entry.</summary>
		public string DataSourceID { get; private set; }

		/// <summary>Gets or sets the kind of log message.</summary>
		public ConnectionLogMessage ConnectionLogMessage { get; set; }

		/// <summary>Gets or sets the user name the session opened with.</summary>
		public string ConnectionUserName { get; set; }

		/// <summary>Gets or sets how the session was opened.</summary>
		public OpenConnectionMode OpenConnectionMode { get; set; }

		/// <summary>Gets or sets whether the session opened in a tab.</summary>
		public bool IsEmbedded { get; set; }

		/// <summary>Gets or sets whether the close of the session will be logged.</summary>
		public bool SupportClose { get; set; }
	}
}
