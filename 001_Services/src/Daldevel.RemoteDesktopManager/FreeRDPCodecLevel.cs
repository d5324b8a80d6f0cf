namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The graphics codec FreeRDP negotiates.
	/// </summary>
	public enum FreeRDPCodecLevel
	{
		/// <summary>The server's choice.</summary>
		Default = 0,

		/// <summary>RemoteFX.</summary>
		RemoteFX = 1,

		/// <summary>H.264 (AVC 420).</summary>
		AVC420 = 2,

		/// <summary>H.264 (AVC 444).</summary>
		AVC444 = 3
	}
}
