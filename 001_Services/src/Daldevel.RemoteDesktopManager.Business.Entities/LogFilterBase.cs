namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// The criteria shared by the filters of the connection log: dates, users, machine, entry and texts.
	/// </summary>
	/// <typeparam name="TRepositoryID">How the filter names the repository.</typeparam>
	[Serializable]
	public abstract class LogFilterBase<TRepositoryID>
	{
		/// <summary>Gets or sets the first day (local time).</summary>
		public DateTime? StartDate { get; set; }

		/// <summary>Gets or sets the last day (local time).</summary>
		public DateTime? EndDate { get; set; }

		/// <summary>Gets or sets the first day (UTC).</summary>
		public DateTime? StartDateUTC { get; set; }

		/// <summary>Gets or sets the last day (UTC).</summary>
		public DateTime? EndDateUTC { get; set; }

		/// <summary>Gets or sets the user of the data source.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the operating system user.</summary>
		public string LoggedUserName { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the name of the entry.</summary>
		public string ConnectionName { get; set; }

		/// <summary>Gets or sets the folder.</summary>
		public string GroupName { get; set; }

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the comment.</summary>
		public string Comment { get; set; }

		/// <summary>Gets or sets the prompt answer.</summary>
		public string Prompt { get; set; }

		/// <summary>Gets or sets the close comment.</summary>
		public string ClosePrompt { get; set; }

		/// <summary>Gets or sets the ticket number.</summary>
		public string TicketNumber { get; set; }

		/// <summary>Gets or sets the repository.</summary>
		public TRepositoryID RepositoryID { get; set; }
	}
}
