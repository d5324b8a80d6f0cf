namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Collections.Generic;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// State of the login to the server: its result, the session, the user and what the server said of itself.
	/// </summary>
	[Serializable]
	public class RDMSLoginInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RDMSLoginInfo"/> class.
		/// </summary>
		public RDMSLoginInfo()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RDMSLoginInfo"/> class with a result only.
		/// </summary>
		/// <param name="result">The result.</param>
		public RDMSLoginInfo(ServerLoginResult result)
		{
			this.Result = result;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RDMSLoginInfo"/> class for a session opened.
		/// </summary>
		/// <param name="sessionKey">The key of the session.</param>
		/// <param name="user">The user logged on.</param>
		/// <param name="serverInfo">What the server says of itself.</param>
		/// <param name="databaseVersion">The version of the database.</param>
		public RDMSLoginInfo(string sessionKey, UserEntity user, WebServerInfo serverInfo, int databaseVersion)
		{
			this.SessionKey = sessionKey;
			this.User = user;
			this.ServerInfo = serverInfo;
			this.DatabaseVersion = databaseVersion;
			this.ServerVersion = serverInfo == null ? null : serverInfo.Version;
		}

		/// <summary>Gets or sets the result.</summary>
		public ServerLoginResult Result { get; set; }

		/// <summary>Gets or sets the error message.</summary>
		public string ErrorMessage { get; set; }

		/// <summary>Gets or sets the key of the session.</summary>
		public string SessionKey { get; set; }

		/// <summary>Gets or sets the user logged on.</summary>
		public UserEntity User { get; set; }

		/// <summary>Gets or sets what the server says of itself.</summary>
		public WebServerInfo ServerInfo { get; set; }

		/// <summary>Gets or sets the version of the server.</summary>
		public string ServerVersion { get; set; }

		/// <summary>Gets or sets the version of the database.</summary>
		public int DatabaseVersion { get; set; }

		/// <summary>Gets or sets when the licence of the server expires.</summary>
		public DateTime? ServerExpiration { get; set; }

		/// <summary>Gets or sets the user whose password must be changed (empty when none).</summary>
		public Guid NeedToChangePasswordID { get; set; }

		/// <summary>Gets or sets the second factor of the user.</summary>
		public TwoFactorEntity TwoFactorEntity { get; set; }

		/// <summary>Gets or sets how licences are given to users.</summary>
		public UserLicenceTypeMode UserLicenseType { get; set; }

		/// <summary>Gets or sets debugging information sent by the server.</summary>
		public string DebugInfo { get; set; }

		/// <summary>Gets or sets the profiler lines sent by the server.</summary>
		public List<string> ProfilerLogs { get; set; }
	}
}
