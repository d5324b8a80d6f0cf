namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A message of the online service.
	/// </summary>
	[Serializable]
	public class RDMOMessage
	{
		/// <summary>Gets or sets the code.</summary>
		public RDMOMessageCode Code { get; set; }

		/// <summary>Gets or sets the priority.</summary>
		public RDMOMessagePriority Priority { get; set; }

		/// <summary>Gets or sets the text.</summary>
		public string Message { get; set; }
	}
}
