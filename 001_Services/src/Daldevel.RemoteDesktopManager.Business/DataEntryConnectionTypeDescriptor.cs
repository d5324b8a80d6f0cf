using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using Daldevel.RemoteDesktopManager;
using App;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Base of the data entry types (accounts, cards, notes ...): the fields a type shows, and their export to
	/// CSV, XML and HTML.
	/// </summary>
	public abstract class DataEntryConnectionTypeDescriptor : ApplicationGroup
	{
		#region Fields

		private readonly List<KeyValuePair<string, Func<Connection, string>>> fields = new List<KeyValuePair<string, Func<Connection, string>>>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a descriptor for a data entry type and sub type.
		/// </summary>
		protected DataEntryConnectionTypeDescriptor(DataEntryConnectionType connectionType, string subType, string name)
			: base(connectionType, subType, name)
		{
			ConnectionType = connectionType;
			AddField("Name", c => c.Name);
		}

		#endregion

		#region Properties

		/// <summary>Gets the data entry type.</summary>
		public DataEntryConnectionType ConnectionType { get; private set; }

		/// <summary>Gets the copy-to-clipboard actions the type adds.</summary>
		public virtual ClipboardAction[] ClipboardCustomActions
		{
			get { return new ClipboardAction[0]; }
		}

		/// <summary>Gets the large image of the type.</summary>
		public ImageResource DefaultLargeImage
		{
			get { return GetImage(null); }
		}

		/// <summary>Gets the small image of the type.</summary>
		public ImageResource DefaultSmallImage
		{
			get { return GetSmallIcon(null); }
		}

		/// <summary>Gets the image key of the large image.</summary>
		protected override ImageKey LargeImageKey
		{
			get { return ImageKey.DataEntryAccountLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected override ImageKey SmallImageKey
		{
			get { return ImageKey.DataEntryAccountSmall; }
		}

		#endregion

		#region Methods

		/// <summary>Adds a field the type shows and exports.</summary>
		protected void AddField(string name, Func<Connection, string> read)
		{
			fields.Add(new KeyValuePair<string, Func<Connection, string>>(name, read));
		}

		/// <summary>Gets the CSV column names of the type.</summary>
		public string[] GetCsvColumnns(Connection connection)
		{
			string[] columns = new string[fields.Count];
			for (int i = 0; i < fields.Count; i++)
			{
				columns[i] = fields[i].Key;
			}
			return columns;
		}

		/// <summary>Gets the CSV values of an entry, in column order.</summary>
		public string[] GetCsvValues(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}
			string[] values = new string[fields.Count];
			for (int i = 0; i < fields.Count; i++)
			{
				values[i] = fields[i].Value(connection) ?? string.Empty;
			}
			return values;
		}

		/// <summary>Exports the fields of an entry as an XML element.</summary>
		public string ExportToXml(Connection connection)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
			using (XmlWriter writer = XmlWriter.Create(builder, settings))
			{
				writer.WriteStartElement("DataEntry");
				writer.WriteAttributeString("Type", ConnectionType.ToString());
				foreach (KeyValuePair<string, Func<Connection, string>> field in fields)
				{
					writer.WriteElementString(field.Key.Replace(" ", string.Empty), field.Value(connection) ?? string.Empty);
				}
				writer.WriteEndElement();
			}
			return builder.ToString();
		}

		/// <summary>Exports the fields of an entry as an HTML table.</summary>
		public string ExportToHtml(Connection connection, HtmlExportOptions options)
		{
			if (connection == null)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			builder.Append("<table class=\"dataentry-").Append(ConnectionType).Append("\">");
			builder.Append("<caption>").Append(WebUtility.HtmlEncode(Name)).Append("</caption>");
			foreach (KeyValuePair<string, Func<Connection, string>> field in fields)
			{
				builder.Append("<tr><th>").Append(WebUtility.HtmlEncode(field.Key)).Append("</th><td>");
				builder.Append(WebUtility.HtmlEncode(field.Value(connection) ?? string.Empty)).Append("</td></tr>");
			}
			builder.Append("</table>");
			return builder.ToString();
		}

		/// <summary>Gets the CSS of the type's HTML export.</summary>
		public string GetHtmlStyle(object mode, object appearance)
		{
			return "table.dataentry-" + ConnectionType + " { border-collapse: collapse; margin-bottom: 8px; } table.dataentry-" + ConnectionType + " th { text-align: left; padding-right: 12px; }";
		}

		#endregion
	}
}
