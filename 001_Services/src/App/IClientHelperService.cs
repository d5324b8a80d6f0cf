using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// The Remote Desktop client's settings and the value mappings of .rdp files.
	/// </summary>
	public interface IClientHelperService
	{
		/// <summary>True when the installed client's version stores credentials in the keychain.</summary>
		bool HasSupportedKeychainVersion { get; }

		/// <summary>Path of the client's settings file.</summary>
		string SettingsFilePath { get; }

		/// <summary>Adds the client's path prefix to a path.</summary>
		string ApplyPathPrefix(string path);

		/// <summary>Maps an .rdp authentication level code.</summary>
		AuthentificationLevel ToAuthentificationLevel(uint code);

		/// <summary>Maps an authentication level to its .rdp code.</summary>
		uint ToAuthentificationCode(AuthentificationLevel level);

		/// <summary>Maps a screen color to its bit depth.</summary>
		int ScreenColorToBitDepth(ScreenColor screenColor);

		/// <summary>Maps a keyboard hook to its .rdp code.</summary>
		int KeyboardHookToCode(KeyboardHook hook);

		/// <summary>Builds the table of keyboard layouts.</summary>
		DataTableCopy BuildCultureTable();

		/// <summary>Finds a keyboard layout's id.</summary>
		int FindKeyboardLayoutId(string keyboardLayout);

		/// <summary>Finds a keyboard layout's name.</summary>
		string FindKeyboardLayoutName(string keyboardLayout);

		/// <summary>Gets the text shown for an empty value.</summary>
		string GetEmptyText();

		/// <summary>Maps an .rdp sound code.</summary>
		SoundHook ToSoundHook(int value);

		/// <summary>Maps a sound hook to its .rdp code.</summary>
		int SoundHookToCode(SoundHook hook);

		/// <summary>Maps an RDP client version.</summary>
		Core.ClientSpec ToClientSpec(RDPClientSpec clientSpec);
	}
}
