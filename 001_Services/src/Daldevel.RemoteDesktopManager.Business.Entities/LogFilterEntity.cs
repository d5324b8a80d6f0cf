namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Filter of connection log records, as sent to the server.
	/// </summary>
	[Serializable]
	public class LogFilterEntity : LogFilterBase<Guid?>
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionId { get; set; }
	}
}
