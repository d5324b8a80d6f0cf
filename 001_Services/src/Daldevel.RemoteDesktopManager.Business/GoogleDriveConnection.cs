using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Google Drive settings of a data source stored on Google Drive.
	/// </summary>
	[Serializable]
	public class GoogleDriveConnection
	{
		/// <summary>
		/// OAuth refresh token of the account.
		/// </summary>
		public string RefreshToken { get; set; }

		/// <summary>
		/// True when the requests and replies are logged.
		/// </summary>
		public bool CommandReplyLogEnabled { get; set; }

		/// <summary>
		/// Copy of the settings.
		/// </summary>
		public GoogleDriveConnection Copy()
		{
			return (GoogleDriveConnection)this.MemberwiseClone();
		}
	}
}
