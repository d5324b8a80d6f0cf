// Stand-in for macOS AppKit: the drag operations a drag destination accepts.
using System;

namespace AppKit
{
	/// <summary>
	/// Drag-and-drop operations.
	/// </summary>
	[Flags]
	public enum NSDragOperation : ulong
	{
		None = 0,
		Copy = 1,
		Link = 2,
		Generic = 4,
		Private = 8,
		Move = 16,
		Delete = 32,
		Every = ulong.MaxValue,
	}
}
