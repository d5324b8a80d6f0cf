namespace App
{
	/// <summary>
	/// A machine of a GoTo Assist company.
	/// </summary>
	public sealed class Machine
	{
		/// <summary>Gets or sets the machine name.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the machine id.</summary>
		public string MachineUuid { get; set; }

		/// <summary>Gets or sets the machine status.</summary>
		public string MachineStatus { get; set; }
	}
}
