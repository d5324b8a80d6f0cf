namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// Filter of the server log.
	/// </summary>
	[Serializable]
	public class LogServerFilter
	{
		/// <summary>Gets or sets the category.</summary>
		public int? Category { get; set; }

		/// <summary>Gets or sets the kind of message.</summary>
		public int? MessageType { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the text searched.</summary>
		public string Text { get; set; }

		/// <summary>Gets or sets the first day.</summary>
		public DateTime? FromDate { get; set; }

		/// <summary>Gets or sets the last day.</summary>
		public DateTime? ToDate { get; set; }

		/// <summary>Gets or sets the repository.</summary>
		public string RepositoryID { get; set; }
	}
}
