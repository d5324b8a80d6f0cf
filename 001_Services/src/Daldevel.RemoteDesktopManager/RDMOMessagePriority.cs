namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Priority of a message sent by the online service.
	/// </summary>
	public enum RDMOMessagePriority
	{
		/// <summary>Error.</summary>
		Error = 0
	}
}
