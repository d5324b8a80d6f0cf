namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Filter of recorded sessions.
	/// </summary>
	[Serializable]
	public class SessionRecordingFilter
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }

		/// <summary>Gets or sets the first date.</summary>
		public DateTime? StartDate { get; set; }

		/// <summary>Gets or sets the last date.</summary>
		public DateTime? EndDate { get; set; }
	}
}
