using System;
using System.IO;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Software serial kept by the former serial vault add-on (read when such entries are converted).
	/// </summary>
	[Serializable]
	[XmlRoot("SerialDataEntryConfiguration")]
	public class SerialDataEntryConfiguration
	{
		/// <summary>
		/// Name the software is registered to.
		/// </summary>
		public string RegistrationName { get; set; }

		/// <summary>
		/// Serial of the software.
		/// </summary>
		public string Serial { get; set; }

		/// <summary>
		/// Name of the software.
		/// </summary>
		public string Software { get; set; }

		/// <summary>
		/// Version of the software.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Reads the configuration from its XML (an empty configuration when there is none).
		/// </summary>
		public static SerialDataEntryConfiguration FromXml(string xml)
		{
			if (string.IsNullOrWhiteSpace(xml))
			{
				return new SerialDataEntryConfiguration();
			}
			XmlSerializer serializer = new XmlSerializer(typeof(SerialDataEntryConfiguration));
			using (StringReader reader = new StringReader(xml))
			{
				return (SerialDataEntryConfiguration)serializer.Deserialize(reader) ?? new SerialDataEntryConfiguration();
			}
		}
	}
}
