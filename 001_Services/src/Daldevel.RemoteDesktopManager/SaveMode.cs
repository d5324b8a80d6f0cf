using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of change saved to a table.
	/// </summary>
	[Flags]
	public enum SaveMode
	{
		None = 0,
		Add = 1,
		Update = 2,
		AddOrUpdate = Add | Update,
		Delete = 4
	}
}
