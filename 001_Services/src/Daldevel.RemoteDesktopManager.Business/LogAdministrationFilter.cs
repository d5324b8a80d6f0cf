namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// Filter of the administration log.
	/// </summary>
	[Serializable]
	public class LogAdministrationFilter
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

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the ticket number.</summary>
		public string TicketNumber { get; set; }
	}
}
