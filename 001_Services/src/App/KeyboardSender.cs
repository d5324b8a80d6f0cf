using CoreGraphics;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Sends key strokes to the active session window as Quartz keyboard events (a key down and a key up each).
	/// </summary>
	public class KeyboardSender
	{
		private static void Post(VirtualKeyCode key, CGEventFlags flags, string text)
		{
			Logger.HandleError("Key: " + (text != null ? "*" : flags + " " + key), DebugLevel.Debug, false);
			foreach (bool keyDown in new[] { true, false })
			{
				CGEvent keyEvent = new CGEvent(null, (ushort)key, keyDown) { Flags = flags };
				if (text != null)
					keyEvent.SetUnicodeString(text);
				CGEvent.Post(keyEvent, CGEventTapLocation.HID);
			}
		}

		/// <summary>Presses and releases a key.</summary>
		public void DoKeyPress(VirtualKeyCode key)
		{
			Post(key, 0, null);
		}

		/// <summary>Presses a key while holding the modifier keys.</summary>
		public void DoKeyPress(VirtualKeyCode[] modifiers, VirtualKeyCode key)
		{
			CGEventFlags flags = 0;
			foreach (VirtualKeyCode modifier in modifiers ?? new VirtualKeyCode[0])
			{
				switch (modifier)
				{
					case VirtualKeyCode.COMMAND: flags |= CGEventFlags.Command; break;
					case VirtualKeyCode.SHIFT: flags |= CGEventFlags.Shift; break;
					case VirtualKeyCode.MENU: flags |= CGEventFlags.Alternate; break;
					case VirtualKeyCode.CONTROL:
					case VirtualKeyCode.RCONTROL: flags |= CGEventFlags.Control; break;
				}
			}
			Post(key, flags, null);
		}

		/// <summary>Sends a key.</summary>
		public void SendKey(VirtualKeyCode key)
		{
			Post(key, 0, null);
		}

		/// <summary>Types text, one character a key stroke.</summary>
		public void TypeCharacters(string text)
		{
			foreach (char c in text ?? string.Empty)
				Post(0, 0, c.ToString());
		}
	}
}
