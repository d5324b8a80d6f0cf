// Stand-in for macOS AppKit: modifier key flags of events, with the Cocoa values.
using System;

namespace AppKit
{
	/// <summary>
	/// Modifier keys.
	/// </summary>
	[Flags]
	public enum NSEventModifierMask : ulong
	{
		ShiftKeyMask = 1 << 17,
		ControlKeyMask = 1 << 18,
		AlternateKeyMask = 1 << 19,
		CommandKeyMask = 1 << 20,
	}
}
