using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SecureCRT entries (port 22): opens them with <c>SecureCRT /SSH2 [/L {UserName}] /P {Port} {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler43 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler43()
			: base(ConnectionType.SecureCrtConnection, "SecureCRT", 22, "SecureCRT /SSH2 [/L {UserName}] /P {Port} {Host}")
		{
		}
	}
}
