using System;

namespace App
{
	/// <summary>
	/// Settings of one user on one data source, kept as xml with the user's security.
	/// </summary>
	[Serializable]
	public class DataSourceUserSettings
	{
		/// <summary>
		/// The settings as xml.
		/// </summary>
		public string ToXml()
		{
			return ObjectSerializer.Serialize(this);
		}
	}
}
