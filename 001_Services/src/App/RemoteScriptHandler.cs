using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Remote Script entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class RemoteScriptHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public RemoteScriptHandler()
			: base(ConnectionType.RemoteScript, "Remote Script", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
