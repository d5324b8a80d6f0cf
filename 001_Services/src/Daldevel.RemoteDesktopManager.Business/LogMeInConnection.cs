using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// LogMeIn settings of an entry.
	/// </summary>
	[Serializable]
	public class LogMeInConnection
	{
		/// <summary>
		/// Browser LogMeIn opens in.
		/// </summary>
		public WebBrowserApplication WebBrowserApplication { get; set; }
	}
}
