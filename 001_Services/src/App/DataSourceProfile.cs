using System;
using System.Security;

namespace App
{
	/// <summary>
	/// Credentials used to open a data source during the session (kept in memory only).
	/// </summary>
	public class DataSourceProfile
	{
		private string dataSourceId;

		/// <summary>
		/// Creates the profile of a data source, without credentials.
		/// </summary>
		public DataSourceProfile(string dataSourceId)
		{
			DataSourceId = dataSourceId;
		}

		/// <summary>
		/// Creates the profile of a data source with its credentials.
		/// </summary>
		public DataSourceProfile(string dataSourceId, string userName, string domain, SecureString password)
			: this(dataSourceId)
		{
			UserName = userName;
			Domain = domain;
			Password = password;
		}

		/// <summary>
		/// Id of the data source (upper case, as profiles are looked up).
		/// </summary>
		public string DataSourceId
		{
			get { return dataSourceId; }
			set { dataSourceId = value == null ? null : value.ToUpperInvariant(); }
		}

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain of the user.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public SecureString Password { get; set; }
	}
}
