namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// Parts of a user to save.
	/// </summary>
	[Flags]
	public enum SaveUserElement
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Nothing left to save.</summary>
		NoSaving = 0,

		/// <summary>The user's own record (custom security, repositories).</summary>
		CustomEntry = 1,

		/// <summary>The server side (login, rights, groups).</summary>
		Server = 2,

		/// <summary>Everything.</summary>
		All = 3
	}
}
