namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the VNC viewer picks the remote display.
	/// </summary>
	public enum VNCSelectDisplayMode
	{
		/// <summary>The viewer's default.</summary>
		Default = 0,

		/// <summary>The primary display.</summary>
		Primary = 1,

		/// <summary>All displays.</summary>
		All = 2,

		/// <summary>Ask which display.</summary>
		Prompt = 3
	}
}
