using System;
using AppKit;

namespace Daldevel.Protocols
{
	/// <summary>
	/// View showing a terminal session; it holds the colours the terminal draws with.
	/// </summary>
	public class TerminalHost : NSView
	{
		/// <summary>
		/// Colours of the terminal, indexed by the terminal colour (ANSI colours, then text, background and cursor).
		/// </summary>
		public NSColor[] TerminalColors { get; } = new NSColor[Enum.GetValues(typeof(Daldevel.RemoteDesktopManager.SSHTerminalColor)).Length];
	}
}
