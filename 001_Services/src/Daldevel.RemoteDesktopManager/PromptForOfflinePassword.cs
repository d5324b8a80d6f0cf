namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When the offline cache asks for the user's password again.
	/// </summary>
	public enum PromptForOfflinePassword
	{
		OnlyIfNotPreviouslyStored = 0,
		AlwaysPrompt = 1,
		DontPrompt = 2,
		Always = AlwaysPrompt,
		Never = DontPrompt
	}
}
