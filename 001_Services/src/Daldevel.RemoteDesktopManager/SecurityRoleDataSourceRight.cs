namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// Rights on the data source granted by security roles.
	/// </summary>
	[Flags]
	public enum SecurityRoleDataSourceRight
	{
		/// <summary>No right.</summary>
		None = 0
	}
}
