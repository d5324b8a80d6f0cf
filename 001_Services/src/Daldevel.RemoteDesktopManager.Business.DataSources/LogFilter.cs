namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	using System;
	using Daldevel.RemoteDesktopManager.Business.Entities;

	/// <summary>
	/// Filter of the connection log.
	/// </summary>
	[Serializable]
	public class LogFilter : LogFilterBase<string>
	{
		/// <summary>Gets or sets the entry.</summary>
		public Guid? ConnectionID { get; set; }
	}
}
