namespace Daldevel.Server.ApiWrapper
{
	using System;
	using System.Collections.Generic;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using Daldevel.Server.Models;

	/// <summary>
	/// Answer of the server's API to a login.
	/// </summary>
	[Serializable]
	public class LoginEntity
	{
		/// <summary>Gets or sets the result.</summary>
		public ServerLoginResult Result { get; set; }

		/// <summary>Gets or sets the message of the server.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the key of the session.</summary>
		public string SessionKey { get; set; }

		/// <summary>Gets or sets the user logged on.</summary>
		public UserEntity UserEntity { get; set; }

		/// <summary>Gets or sets what the server says of itself.</summary>
		public WebServerInfo ServerInfo { get; set; }

		/// <summary>Gets or sets the version of the database.</summary>
		public int DatabaseVersion { get; set; }

		/// <summary>Gets or sets the user whose password must be changed (empty when none).</summary>
		public Guid NeedToChangePasswordID { get; set; }

		/// <summary>Gets or sets the second factor of the user.</summary>
		public TwoFactorEntity TwoFactorEntity { get; set; }

		/// <summary>Gets or sets how licences are given to users.</summary>
		public UserLicenceTypeMode UserLicenceType { get; set; }

		/// <summary>Gets or sets debugging information.</summary>
		public string DebugInfo { get; set; }

		/// <summary>Gets or sets the profiler lines.</summary>
		public List<string> ProfilerLogs { get; set; }
	}
}
