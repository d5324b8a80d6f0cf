using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Information entry settings of an entry (credentials, secure note, software, web site...).
	/// </summary>
	[Serializable]
	public class DataEntryConnection
	{
		/// <summary>
		/// Kinds of information the entry holds.
		/// </summary>
		public List<DataEntryConnectionTypeInfo> ConnectionTypes { get; set; } = new List<DataEntryConnectionTypeInfo>();

		/// <summary>
		/// Kinds of information the entry holds, as an array.
		/// </summary>
		[XmlIgnore]
		public DataEntryConnectionTypeInfo[] ConnectionTypeInfos
		{
			get { return this.ConnectionTypes == null ? new DataEntryConnectionTypeInfo[0] : this.ConnectionTypes.ToArray(); }
		}

		/// <summary>
		/// Default action of the entry.
		/// </summary>
		public DataEntryAction DefaultAction { get; set; }

		/// <summary>
		/// Id of the credential entry used.
		/// </summary>
		public string CredentialConnectionID { get; set; }

		/// <summary>
		/// Id of the credential entry whose keys are sent.
		/// </summary>
		public string SendKeyCredentialConnectionID { get; set; }

		/// <summary>
		/// Host (machine name).
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Employee the information belongs to.
		/// </summary>
		public string Employee { get; set; }

		/// <summary>
		/// Url of the entry.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Main url of the site.
		/// </summary>
		public string UrlMain { get; set; }

		/// <summary>
		/// Download url of the software.
		/// </summary>
		public string DownloadUrl { get; set; }

		/// <summary>
		/// Secure note, as typed.
		/// </summary>
		public string ClearTextSecureNote { get; set; }

		/// <summary>
		/// Secure note as rich text.
		/// </summary>
		public string SecureNoteRtf { get; set; }

		/// <summary>
		/// Software name.
		/// </summary>
		public string Software { get; set; }

		/// <summary>
		/// Software serials, one a line.
		/// </summary>
		public string SoftwareSerials { get; set; }

		/// <summary>
		/// Name the software is registered to.
		/// </summary>
		public string SoftwareUserName { get; set; }

		/// <summary>
		/// Software version.
		/// </summary>
		public string SoftwareVersion { get; set; }

		/// <summary>
		/// The first kind of information the entry holds (the default kind when it holds none).
		/// </summary>
		public DataEntryConnectionType GetConnectionType()
		{
			var first = this.ConnectionTypeInfos.FirstOrDefault(info => info != null);
			return first == null ? default(DataEntryConnectionType) : first.DataEntryConnectionType;
		}

		/// <summary>
		/// The sub type of the first kind of information the entry holds (empty when it holds none).
		/// </summary>
		public string GetConnectionSubType()
		{
			var first = this.ConnectionTypeInfos.FirstOrDefault(info => info != null);
			return first == null ? string.Empty : first.SubConnectionType ?? string.Empty;
		}

		/// <summary>
		/// True when the first kind of the entry is the given one.
		/// </summary>
		public bool IsType(DataEntryConnectionType type)
		{
			return this.ConnectionTypes != null && this.ConnectionTypes.Count > 0 && this.ConnectionTypes[0].DataEntryConnectionType == type;
		}

		/// <summary>
		/// True when the entry holds the given kind.
		/// </summary>
		public bool IsConnectionType(DataEntryConnectionType type)
		{
			return this.SupportsConnectionType(type);
		}

		/// <summary>
		/// True when the entry holds the given kind.
		/// </summary>
		public bool SupportsConnectionType(DataEntryConnectionType type)
		{
			return this.ConnectionTypes != null && this.ConnectionTypes.Any(info => info != null && info.DataEntryConnectionType == type);
		}
	}
}
