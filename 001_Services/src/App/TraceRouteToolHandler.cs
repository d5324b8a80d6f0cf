using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Trace Route session tool.
	/// </summary>
	public sealed class TraceRouteToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public TraceRouteToolHandler()
			: base(SessionToolConnectionType.Macro, "Traceroute", "Trace Route")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("traceroute", c => c.Host);
		}
	}
}
