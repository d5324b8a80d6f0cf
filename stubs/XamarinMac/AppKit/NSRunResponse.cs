// Stand-in for macOS AppKit: how a modal session ended, with the Cocoa values.
namespace AppKit
{
	/// <summary>
	/// The result of a modal session.
	/// </summary>
	public enum NSRunResponse : long
	{
		Stopped = -1000,
		Aborted = -1001,
	}
}
