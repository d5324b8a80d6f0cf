using System;

namespace App
{
	/// <summary>
	/// What the server answered to a batch of remote commands, one result per command.
	/// </summary>
	[Serializable]
	public class RemoteCommandBatchResult
	{
		/// <summary>Gets or sets the results, in the order of the commands.</summary>
		public RemoteCommandResult[] Results { get; set; }
	}
}
