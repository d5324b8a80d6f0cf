using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Installation folder of an application, set by the user.
	/// </summary>
	[Serializable]
	public class CustomInstallationPath
	{
		/// <summary>
		/// Name of the application.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Folder the application is installed in.
		/// </summary>
		public string Path { get; set; }
	}
}
