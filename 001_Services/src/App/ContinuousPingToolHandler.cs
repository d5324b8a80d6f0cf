using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Ping (20 times) session tool.
	/// </summary>
	public sealed class ContinuousPingToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContinuousPingToolHandler()
			: base(SessionToolConnectionType.PingHost, "Continuous", "Ping (20 times)")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.PingHost(20);
		}
	}
}
