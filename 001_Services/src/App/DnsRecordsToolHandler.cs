using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The DNS Records session tool.
	/// </summary>
	public sealed class DnsRecordsToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public DnsRecordsToolHandler()
			: base(SessionToolConnectionType.Macro, "Dig", "DNS Records")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("dig", c => c.Host + " ANY");
		}
	}
}
