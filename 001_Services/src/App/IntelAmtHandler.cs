using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Intel AMT entries (port 16992): opens them with <c>url http://{Host}:{Port}/</c>.
	/// </summary>
	public sealed class IntelAmtHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public IntelAmtHandler()
			: base(ConnectionType.IntelAMT, "Intel AMT", 16992, "url http://{Host}:{Port}/")
		{
		}
	}
}
