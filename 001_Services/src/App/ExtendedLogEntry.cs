namespace App
{
	using System;

	/// <summary>
	/// A connection log record with its message, comment, dates and repository.
	/// </summary>
	[Serializable]
	public class ExtendedLogEntry : AuditAction
	{
		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the comment of the user.</summary>
		public string Comment { get; set; }

		/// <summary>Gets or sets the answer to the prompt shown when the session opened.</summary>
		public string Prompt { get; set; }

		/// <summary>Gets or sets the ticket number entered by the user.</summary>
		public string TicketNumber { get; set; }

		/// <summary>Gets or sets the repository of the entry.</summary>
		public string RepositoryID { get; set; }

		/// <summary>Gets or sets when the session started (local time).</summary>
		public DateTime StartDateTime { get; set; }

		/// <summary>Gets or sets when the session started (UTC).</summary>
		public DateTime StartDateTimeUtc { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the log record, as a Guid (the same value as <see cref="AuditAction.ResultID"/>).
		/// </summary>
		public new Guid? ResultID
		{
			get
			{
				Guid id;
				return Guid.TryParse(base.ResultID, out id) ? id : (Guid?)null;
			}

			set
			{
				base.ResultID = value.HasValue ? value.Value.ToString() : null;
			}
		}
	}
}
