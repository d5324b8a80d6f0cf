using System;

namespace RemoteDesktopManager.AddOn.WindowsExplorerAddOn
{
	/// <summary>
	/// The parameters of a folder entry, kept as XML in the entry.
	/// </summary>
	[Serializable]
	public class WindowsExplorerConfiguration
	{
		/// <summary>Gets or sets the folder to open.</summary>
		public string Folder { get; set; }

		/// <summary>Gets or sets whether the folder is on a remote machine.</summary>
		public bool UseRemote { get; set; }

		/// <summary>Gets or sets the remote machine.</summary>
		public string Host { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the domain.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Reads a configuration from its XML.</summary>
		public static WindowsExplorerConfiguration FromXml(string xml)
		{
			return AddOnConfigurationSerializer.FromXml<WindowsExplorerConfiguration>(xml);
		}

		/// <summary>Writes the configuration as XML.</summary>
		public string ToXml()
		{
			return AddOnConfigurationSerializer.ToXml(this);
		}
	}
}
