using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Reads and writes the XML parameters that add-ons keep in their entries.
	/// </summary>
	internal static class AddOnConfigurationSerializer
	{
		/// <summary>
		/// Reads a configuration from its XML; empty or unreadable XML gives a new configuration.
		/// </summary>
		public static T FromXml<T>(string xml) where T : new()
		{
			if (string.IsNullOrEmpty(xml) || xml.Trim().Length == 0)
			{
				return new T();
			}
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				using (StringReader reader = new StringReader(xml))
				{
					object value = serializer.Deserialize(reader);
					return value == null ? new T() : (T)value;
				}
			}
			catch (InvalidOperationException)
			{
				return new T();
			}
			catch (XmlException)
			{
				return new T();
			}
		}

		/// <summary>
		/// Writes a configuration as XML.
		/// </summary>
		public static string ToXml<T>(T value)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false };
			using (StringWriter writer = new StringWriter())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings))
				{
					XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
					namespaces.Add(string.Empty, string.Empty);
					serializer.Serialize(xmlWriter, value, namespaces);
				}
				return writer.ToString();
			}
		}
	}
}
