// Stand-in for macOS AppKit: options for activating an application, with the Cocoa values.
using System;

namespace AppKit
{
	/// <summary>
	/// How an application is brought to the front.
	/// </summary>
	[Flags]
	public enum NSApplicationActivationOptions : ulong
	{
		ActivateIgnoringOtherWindows = 2,
	}
}
