using System;

namespace App
{
	/// <summary>
	/// A batch of remote commands as sent to the server: the machines and their commands.
	/// </summary>
	[Serializable]
	public class RemoteCommandBatchInput
	{
		/// <summary>Gets or sets the machines, in the order of <see cref="Inputs"/>.</summary>
		public string[] MachineNames { get; set; }

		/// <summary>Gets or sets the commands.</summary>
		public RemoteCommandInput[] Inputs { get; set; }
	}
}
