using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// VNC settings of an entry.
	/// </summary>
	[Serializable]
	public class VNCConnection
	{
		/// <summary>
		/// VNC configuration file.
		/// </summary>
		public string ConfigFileName { get; set; }

		/// <summary>
		/// How the session is embedded.
		/// </summary>
		public VNCEmbeddedType VNCEmbeddedType { get; set; }

		/// <summary>
		/// VNC application.
		/// </summary>
		public VNCType VNCType { get; set; }
	}
}
