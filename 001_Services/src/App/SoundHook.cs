namespace App
{
	/// <summary>
	/// Where the sound of a remote session plays.
	/// </summary>
	public enum SoundHook
	{
		BringToThisComputer = 0,
		LeaveAtRemoteComputer = 1,
		None = 2,
		AlwaysPlaySoundOnLocalComputer = 3,
		All = 4,
		Local = BringToThisComputer
	}
}
