using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace App
{
	/// <summary>
	/// The parameters of a web session entry, kept as XML in the entry's add-on properties.
	/// </summary>
	[Serializable]
	[XmlRoot("TextConfiguration")]
	public class TextConfiguration
	{
		/// <summary>Gets or sets the address the session opens.</summary>
		public string Url { get; set; }

		/// <summary>Gets or sets whether the entry opens in its editor.</summary>
		public bool EditOnOpen { get; set; }

		/// <summary>
		/// Reads a configuration from its XML; empty or unreadable XML gives an empty configuration.
		/// </summary>
		public static TextConfiguration FromXml(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return new TextConfiguration();
			}
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(TextConfiguration));
				using (StringReader reader = new StringReader(xml))
				{
					return (TextConfiguration)serializer.Deserialize(reader) ?? new TextConfiguration();
				}
			}
			catch (InvalidOperationException)
			{
				return new TextConfiguration();
			}
			catch (XmlException)
			{
				return new TextConfiguration();
			}
		}

		/// <summary>Writes the configuration as XML.</summary>
		internal string ToXml()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(TextConfiguration));
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}
	}
}
