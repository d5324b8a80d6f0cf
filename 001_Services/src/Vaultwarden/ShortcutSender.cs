using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;

namespace App {
	public sealed class ShortcutSender {
		public ShortcutSender() {
		}

		public static void SendShortcut(string shortcut) {
			char[] delimiters = new char[] { '{', '}' };
			string key = new string(shortcut.Where(c => !delimiters.Contains(c)).ToArray()).ToUpper();
			VirtualKeyCode code = VirtualKeyCode.NOOP;

			if (key == StringTable.DecodeString(163) || key == StringTable.DecodeString(182) || key == StringTable.DecodeString(187)) {
				code = VirtualKeyCode.BACK;
			} else if (key == StringTable.DecodeString(207)) {
				code = VirtualKeyCode.CAPITAL;
			} else if (key == StringTable.DecodeString(224) || key == StringTable.DecodeString(237)) {
				code = VirtualKeyCode.DELETE;
			} else if (key == StringTable.DecodeString(244)) {
				code = VirtualKeyCode.DOWN;
			} else if (key == StringTable.DecodeString(253)) {
				code = VirtualKeyCode.END;
			} else if (key == StringTable.DecodeString(260) || key == StringTable.DecodeString(271)) {
				code = VirtualKeyCode.RETURN;
			} else if (key == StringTable.DecodeString(274)) {
				code = VirtualKeyCode.ESCAPE;
			} else if (key == StringTable.DecodeString(290)) {
				code = VirtualKeyCode.HOME;
			} else if (key == StringTable.DecodeString(299) || key == StringTable.DecodeString(306)) {
				code = VirtualKeyCode.INSERT;
			} else if (key == StringTable.DecodeString(319)) {
				code = VirtualKeyCode.LEFT;
			} else if (key == StringTable.DecodeString(372)) {
				code = VirtualKeyCode.RIGHT;
			} else if (key == StringTable.DecodeString(402)) {
				code = VirtualKeyCode.TAB;
			} else if (key == StringTable.DecodeString(409)) {
				code = VirtualKeyCode.UP;
			} else if (key == StringTable.DecodeString(414)) {
				code = VirtualKeyCode.F1;
			} else if (key == StringTable.DecodeString(419)) {
				code = VirtualKeyCode.F2;
			} else if (key == StringTable.DecodeString(424)) {
				code = VirtualKeyCode.F3;
			} else if (key == StringTable.DecodeString(429)) {
				code = VirtualKeyCode.F4;
			} else if (key == StringTable.DecodeString(434)) {
				code = VirtualKeyCode.F5;
			} else if (key == StringTable.DecodeString(439)) {
				code = VirtualKeyCode.F6;
			} else if (key == StringTable.DecodeString(444)) {
				code = VirtualKeyCode.F7;
			} else if (key == StringTable.DecodeString(449)) {
				code = VirtualKeyCode.F8;
			} else if (key == StringTable.DecodeString(454)) {
				code = VirtualKeyCode.F9;
			} else if (key == StringTable.DecodeString(459)) {
				code = VirtualKeyCode.F10;
			} else if (key == StringTable.DecodeString(466)) {
				code = VirtualKeyCode.F11;
			} else if (key == StringTable.DecodeString(473)) {
				code = VirtualKeyCode.F12;
			} else if (key == StringTable.DecodeString(480)) {
				code = VirtualKeyCode.F13;
			} else if (key == StringTable.DecodeString(487)) {
				code = VirtualKeyCode.F14;
			} else if (key == StringTable.DecodeString(494)) {
				code = VirtualKeyCode.F15;
			} else if (key == StringTable.DecodeString(501)) {
				code = VirtualKeyCode.F16;
			} else if (key == StringTable.DecodeString(508)) {
				code = VirtualKeyCode.ADD;
			} else if (key == StringTable.DecodeString(515)) {
				code = VirtualKeyCode.SUBTRACT;
			} else if (key == StringTable.DecodeString(532)) {
				code = VirtualKeyCode.MULTIPLY;
			} else if (key == StringTable.DecodeString(549)) {
				code = VirtualKeyCode.DIVIDE;
			}

			if (code != VirtualKeyCode.NOOP) {
				KeyboardSender keyboard = MacroRunner.Keyboard;
				keyboard.SendKey(code);
			} else {
				Logger logger = Diagnostics2.DebugLogger;
				string message = string.Format(StringTable.DecodeString(562), (object) shortcut);
				logger.Log(message, DebugLevel.Warning);
			}
		}
	}
}
