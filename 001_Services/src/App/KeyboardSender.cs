using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Sends key strokes to the active session window. The console program has no window to type into:
	/// the strokes are kept in order (see <see cref="Sent"/>) and written to the log.
	/// </summary>
	public class KeyboardSender
	{
		private readonly List<string> sent = new List<string>();

		/// <summary>The strokes sent so far, in order.</summary>
		internal IReadOnlyList<string> Sent => sent;

		private void Record(string stroke)
		{
			lock (sent)
				sent.Add(stroke);
			Logger.HandleError("Key: " + stroke, DebugLevel.Debug, false);
		}

		/// <summary>Presses and releases a key.</summary>
		public void DoKeyPress(VirtualKeyCode key)
		{
			Record(key.ToString());
		}

		/// <summary>Presses a key while holding the modifier keys.</summary>
		public void DoKeyPress(VirtualKeyCode[] modifiers, VirtualKeyCode key)
		{
			Record((modifiers == null ? string.Empty : string.Join("+", modifiers) + "+") + key);
		}

		/// <summary>Sends a key.</summary>
		public void SendKey(VirtualKeyCode key)
		{
			Record(key.ToString());
		}

		/// <summary>Types text.</summary>
		public void TypeCharacters(string text)
		{
			if (!string.IsNullOrEmpty(text))
				Record("\"" + text + "\"");
		}
	}
}
