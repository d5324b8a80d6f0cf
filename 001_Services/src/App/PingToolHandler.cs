using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Ping session tool.
	/// </summary>
	public sealed class PingToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PingToolHandler()
			: base(SessionToolConnectionType.PingHost, string.Empty, "Ping")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.PingHost(4);
		}
	}
}
