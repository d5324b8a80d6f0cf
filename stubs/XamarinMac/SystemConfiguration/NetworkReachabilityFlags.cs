// Stand-in for macOS SystemConfiguration: reachability flags, with the framework's values.
using System;

namespace SystemConfiguration
{
	/// <summary>
	/// How a network address can be reached.
	/// </summary>
	[Flags]
	public enum NetworkReachabilityFlags : uint
	{
		Reachable = 1 << 1,
		ConnectionRequired = 1 << 2,
	}
}
