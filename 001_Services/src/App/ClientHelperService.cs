/*
 * Wraps the static ClientHelper behind an instance that implements IClientHelperService and
 * IConnectionType, so callers can take it as a service object. Every member except DisplayName
 * passes its arguments straight to the ClientHelper member of the same name and returns that
 * result unchanged. The class keeps no state of its own, so every result and exception comes from
 * ClientHelper.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager;
namespace App { 
public sealed class ClientHelperService : IClientHelperService, IConnectionType
{
  public bool HasSupportedKeychainVersion => ClientHelper.HasSupportedKeychainVersion;

  public string SettingsFilePath => ClientHelper.SettingsFilePath;

  public string DisplayName
  {
    get
    {
      // The name is looked up in StringTable by a numeric key on each read and is not cached here.
      return StringTable.DecodeString(950485);
    }
  }

  public string ApplyPathPrefix(string path) => ClientHelper.ApplyPathPrefix(path);

  public AuthentificationLevel ToAuthentificationLevel(uint code) => ClientHelper.ToAuthentificationLevel(code);

  public uint ToAuthentificationCode(AuthentificationLevel level) => ClientHelper.ToAuthentificationCode(level);

  public int ScreenColorToBitDepth(ScreenColor screenColor) => ClientHelper.ScreenColorToBitDepth(screenColor);

  public int KeyboardHookToCode(KeyboardHook hook) => ClientHelper.KeyboardHookToCode(hook);

  public DataTableCopy BuildCultureTable() => ClientHelper.BuildCultureTable();

  public int FindKeyboardLayoutId(string keyboardLayout) => ClientHelper.FindKeyboardLayoutId(keyboardLayout);

  public string FindKeyboardLayoutName(string keyboardLayout) => ClientHelper.FindKeyboardLayoutName(keyboardLayout);

  public string GetEmptyText() => ClientHelper.GetEmptyText();

  public SoundHook ToSoundHook(int value) => ClientHelper.ToSoundHook(value);

  public int SoundHookToCode(SoundHook hook) => ClientHelper.SoundHookToCode(hook);

  public Core.ClientSpec ToClientSpec(RDPClientSpec clientSpec) => ClientHelper.ToClientSpec(clientSpec);
}
}
