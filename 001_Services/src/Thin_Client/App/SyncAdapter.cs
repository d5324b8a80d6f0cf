/*
 * Maps synchronization onto command-line handling: Synchronize resets it, and CountItems runs the
 * given arguments and returns the nullable result.
 */
namespace App
{
	public sealed class SyncAdapter : ISyncAdapter, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953563);
			}
		}
		public void Synchronize()
		{
			CommandLineHandler.ResetCommandLine();
		}
		public int? CountItems(string[] args)
		{
			return CommandLineHandler.RunCommandLine(args);
		}
	}
}
