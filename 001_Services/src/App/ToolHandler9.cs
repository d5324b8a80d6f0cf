using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The DNS Records session tool.
	/// </summary>
	public sealed class ToolHandler9 : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ToolHandler9()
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
