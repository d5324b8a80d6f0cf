namespace App
{
	using System;

	/// <summary>
	/// End of an action on an entry written to the connection log (such as the end of an impersonation).
	/// </summary>
	[Serializable]
	public class ConnectionLogRequest2 : ConnectionEntry
	{
	}
}
