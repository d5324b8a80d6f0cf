using System;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// The parameters the built-in program add-ons keep as XML in their entries: the host or file, the
	/// credentials and extra program arguments.
	/// </summary>
	[Serializable]
	public class AddOnParameters
	{
		/// <summary>Gets or sets the host, or the file the program opens.</summary>
		public string Host { get; set; }

		/// <summary>Gets or sets the port (0 for the program's default).</summary>
		public int Port { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the domain.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Gets or sets extra arguments given to the program.</summary>
		public string Arguments { get; set; }

		/// <summary>Reads parameters from their XML.</summary>
		public static AddOnParameters FromXml(string xml)
		{
			return AddOnConfigurationSerializer.FromXml<AddOnParameters>(xml);
		}

		/// <summary>Writes the parameters as XML.</summary>
		public string ToXml()
		{
			return AddOnConfigurationSerializer.ToXml(this);
		}

		/// <summary>Reads parameters from their XML, changes them and returns their new XML.</summary>
		public static string Change(string xml, Action<AddOnParameters> change)
		{
			AddOnParameters values = FromXml(xml);
			change(values);
			return values.ToXml();
		}
	}
}
