namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A message of the server log.
	/// </summary>
	[Serializable]
	public class LogMessageEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ResultID { get; set; }

		/// <summary>Gets or sets the category.</summary>
		public int Category { get; set; }

		/// <summary>Gets or sets the kind of message.</summary>
		public int MessageType { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the text.</summary>
		public string Text { get; set; }

		/// <summary>Gets or sets the details.</summary>
		public string Details { get; set; }

		/// <summary>Gets or sets more details.</summary>
		public string Details2 { get; set; }

		/// <summary>Gets or sets the folder.</summary>
		public string GroupName { get; set; }

		/// <summary>Gets or sets the full message.</summary>
		public string MessageText { get; set; }

		/// <summary>Gets or sets the repository.</summary>
		public Guid? VaultID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }

		/// <summary>Gets or sets when it was logged (local time).</summary>
		public DateTime LogDateTime { get; set; }

		/// <summary>Gets or sets when it was logged (UTC).</summary>
		public DateTime LogDateTimeUTC { get; set; }
	}
}
