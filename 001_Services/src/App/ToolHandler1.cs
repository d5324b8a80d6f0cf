using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Ping session tool.
	/// </summary>
	public sealed class ToolHandler1 : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ToolHandler1()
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
