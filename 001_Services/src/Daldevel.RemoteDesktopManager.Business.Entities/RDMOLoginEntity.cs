namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// Answer of the online service to a login.
	/// </summary>
	[Serializable]
	public class RDMOLoginEntity
	{
		/// <summary>Gets or sets the outcome.</summary>
		public RDMOLoginResult Result { get; set; }

		/// <summary>Gets or sets the user logged on.</summary>
		public UserInfoEntity UserInfo { get; set; }

		/// <summary>Gets or sets the messages the service sends with the answer.</summary>
		public RDMOMessage[] Messages { get; set; }

		/// <summary>Gets or sets the token of the session opened.</summary>
		public string SessionToken { get; set; }
	}
}
