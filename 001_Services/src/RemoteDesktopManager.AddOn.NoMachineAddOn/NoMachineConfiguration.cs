using System;

namespace RemoteDesktopManager.AddOn.NoMachineAddOn
{
	/// <summary>
	/// The parameters of a NoMachine entry, kept as XML in the entry.
	/// </summary>
	[Serializable]
	public class NoMachineConfiguration
	{
		/// <summary>Gets or sets the path of the NoMachine profile (.nxs) file.</summary>
		public string Profile { get; set; }

		/// <summary>Gets or sets the content of an embedded profile, or null when the file is used.</summary>
		public byte[] ProfileData { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string Username { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Reads a configuration from its XML.</summary>
		public static NoMachineConfiguration FromXml(string xml)
		{
			return AddOnConfigurationSerializer.FromXml<NoMachineConfiguration>(xml);
		}

		/// <summary>Writes the configuration as XML.</summary>
		public string ToXml()
		{
			return AddOnConfigurationSerializer.ToXml(this);
		}
	}
}
