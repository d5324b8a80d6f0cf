using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Command line settings of an entry.
	/// </summary>
	[Serializable]
	public class CommandLineConnection
	{
		/// <summary>
		/// True when the default working directory is used.
		/// </summary>
		public bool UseDefaultWorkingDirectory { get; set; }
	}
}
