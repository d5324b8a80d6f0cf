namespace App
{
	using System;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// An action written to the connection log: how and when the logged session closed.
	/// </summary>
	[Serializable]
	public class AuditAction
	{
		/// <summary>Gets or sets the identifier of the log record the action updates.</summary>
		public string ResultID { get; set; }

		/// <summary>Gets or sets how the session closed.</summary>
		public LogConnectionClosedMode CloseMode { get; set; }

		/// <summary>Gets or sets the comment entered when the session closed.</summary>
		public string ClosePrompt { get; set; }

		/// <summary>Gets or sets how long the session was active, in seconds.</summary>
		public int ActiveTime { get; set; }

		/// <summary>Gets or sets when the session ended (local time).</summary>
		public DateTime? EndDateTime { get; set; }

		/// <summary>Gets or sets when the session ended (UTC).</summary>
		public DateTime? EndDateTimeUtc { get; set; }

		/// <summary>Gets or sets a value indicating whether a failure to log is reported to the user.</summary>
		public bool HandleException { get; set; }
	}
}
