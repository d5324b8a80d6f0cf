using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace App
{
	/// <summary>
	/// Settings of one user on one data source, kept as xml with the user's security.
	/// </summary>
	[Serializable]
	public class DataSourceUserSettings
	{
		private List<PMProToken> pmProTokenList = new List<PMProToken>();

		/// <summary>
		/// The user's Password Manager Pro auth tokens, one per workstation.
		/// </summary>
		public List<PMProToken> PMProTokenList
		{
			get { return pmProTokenList; }
			set { pmProTokenList = value ?? new List<PMProToken>(); }
		}

		/// <summary>
		/// The user's Password Manager Pro auth tokens.
		/// </summary>
		[XmlIgnore]
		public PMProToken[] PMProTokenArray
		{
			get { return pmProTokenList.ToArray(); }
		}

		/// <summary>
		/// The settings as xml.
		/// </summary>
		public string ToXml()
		{
			return ObjectSerializer.Serialize(this);
		}
	}
}
