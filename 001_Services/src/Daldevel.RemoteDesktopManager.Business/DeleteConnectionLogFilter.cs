namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// Which connection log records to delete (or export).
	/// </summary>
	[Serializable]
	public class DeleteConnectionLogFilter
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }

		/// <summary>Gets or sets the first day.</summary>
		public DateTime? StartDate { get; set; }

		/// <summary>Gets or sets the last day.</summary>
		public DateTime? EndDate { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }
	}
}
