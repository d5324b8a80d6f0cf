// Stands in for the Quartz keyboard events of CoreGraphics (CGEvent, CGEventSource, CGEventFlags,
// CGEventTapLocation): there is no window server off macOS, so a posted event is kept, in order, in
// CGEvent.Posted, the key strokes the session windows would have received.
using System;
using System.Collections.Generic;

namespace CoreGraphics
{
	/// <summary>Where an event is posted.</summary>
	public enum CGEventTapLocation
	{
		HID = 0,
		Session = 1,
		AnnotatedSession = 2
	}

	/// <summary>The modifier keys held with a key.</summary>
	[Flags]
	public enum CGEventFlags : ulong
	{
		AlphaShift = 0x00010000,
		Shift = 0x00020000,
		Control = 0x00040000,
		Alternate = 0x00080000,
		Command = 0x00100000
	}

	/// <summary>The source of synthesized events (the state the events are made from).</summary>
	public class CGEventSource
	{
	}

	/// <summary>A low-level keyboard event.</summary>
	public class CGEvent
	{
		private static readonly List<CGEvent> posted = new List<CGEvent>();
		private string unicodeString = string.Empty;

		/// <summary>Creates a key-down or key-up event of a virtual key.</summary>
		public CGEvent(CGEventSource source, ushort virtualKey, bool keyDown)
		{
			VirtualKey = virtualKey;
			KeyDown = keyDown;
		}

		/// <summary>The virtual key code.</summary>
		public ushort VirtualKey { get; }

		/// <summary>Whether the key is pressed (else released).</summary>
		public bool KeyDown { get; }

		/// <summary>The modifier keys held.</summary>
		public CGEventFlags Flags { get; set; }

		/// <summary>The text the key types, overriding the key code's.</summary>
		public string GetUnicodeString()
		{
			return unicodeString;
		}

		/// <summary>Sets the text the key types.</summary>
		public void SetUnicodeString(string value)
		{
			unicodeString = value ?? throw new ArgumentNullException(nameof(value));
		}

		/// <summary>Posts an event to the window server (here: to <see cref="Posted"/>).</summary>
		public static void Post(CGEvent evt, CGEventTapLocation location)
		{
			if (evt == null)
				throw new ArgumentNullException(nameof(evt));
			lock (posted)
				posted.Add(evt);
		}

		/// <summary>The events posted so far, in order.</summary>
		public static CGEvent[] Posted
		{
			get
			{
				lock (posted)
					return posted.ToArray();
			}
		}
	}
}
