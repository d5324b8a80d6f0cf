namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// Details of the online data source logged on.
	/// </summary>
	[Serializable]
	public class RDMODataSourceDetailInfo
	{
		/// <summary>Gets or sets a value indicating whether the user administers it.</summary>
		public bool IsAdministrator { get; set; }

		/// <summary>Gets or sets a value indicating whether the user owns it.</summary>
		public bool IsOwner { get; set; }
	}
}
