namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How video is played back in a remote desktop session.
	/// </summary>
	public enum RDPVideoPlaybackMode
	{
		None = 0,
		Progressive = 1,
		ZeroCompression = 2
	}
}
