namespace App
{
	/// <summary>
	/// The running program as seen by add-ons; it starts and stops the local link for the browser extension.
	/// </summary>
	public sealed class RemoteDesktopManagerProxy : IRemoteDesktopManagerProxy
	{
		/// <summary>Starts the browser extension link (<see cref="HttpLinkerStartup"/>).</summary>
		public static void Start()
		{
			HttpLinkerStartup.StartHttpLinker();
		}

		/// <summary>Stops the browser extension link.</summary>
		public static void Stop()
		{
			HttpLinkerStartup.StopHttpLinker();
		}
	}
}
