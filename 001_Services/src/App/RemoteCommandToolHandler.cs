using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Remote Command session tool.
	/// </summary>
	public sealed class RemoteCommandToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public RemoteCommandToolHandler()
			: base(SessionToolConnectionType.Macro, string.Empty, "Remote Command")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("ssh", c => "-- " + ClientLauncher.QuoteArgument((string.IsNullOrEmpty(c.HostUserName) ? string.Empty : c.HostUserName + "@") + c.Host) + " uptime");
		}
	}
}
