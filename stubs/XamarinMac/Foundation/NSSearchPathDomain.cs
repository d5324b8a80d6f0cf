// Stand-in for macOS Foundation: the domains the standard directories are looked up in.
using System;

namespace Foundation
{
	/// <summary>
	/// Domains of the standard directories.
	/// </summary>
	[Flags]
	public enum NSSearchPathDomain : ulong
	{
		User = 1,
	}
}
