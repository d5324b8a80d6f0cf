using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Add-on settings of an entry opened by an add-on.
	/// </summary>
	[Serializable]
	public class ConnectionAddOn
	{
		/// <summary>
		/// Settings of the add-on for the entry (XML written by the add-on).
		/// </summary>
		public string Properties { get; set; }
	}
}
