namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A login token of the online service, kept between sessions.
	/// </summary>
	[Serializable]
	public class RDMOTokenInfoEntity
	{
		/// <summary>Gets or sets the protected session key.</summary>
		public string SafeSessionKey { get; set; }
	}
}
