using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Port Check session tool.
	/// </summary>
	public sealed class PortCheckToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PortCheckToolHandler()
			: base(SessionToolConnectionType.Macro, "Netcat", "Port Check")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("nc", c => "-zv " + c.Host + " " + (c.HostPort > 0 ? c.HostPort : 22));
		}
	}
}
