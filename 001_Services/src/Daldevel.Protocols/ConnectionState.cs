namespace Daldevel.Protocols
{
	/// <summary>
	/// State of a protocol client's connection.
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>Not connected.</summary>
		Disconnected = 0,

		/// <summary>Connected.</summary>
		Connected = 1
	}
}
