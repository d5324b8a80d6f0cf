using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SecureCRT entries (port 22): opens them with <c>SecureCRT /SSH2 [/L {UserName}] /P {Port} {Host}</c>.
	/// </summary>
	public sealed class SecureCrtHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SecureCrtHandler()
			: base(ConnectionType.SecureCrtConnection, "SecureCRT", 22, "SecureCRT /SSH2 [/L {UserName}] /P {Port} {Host}")
		{
		}
	}
}
