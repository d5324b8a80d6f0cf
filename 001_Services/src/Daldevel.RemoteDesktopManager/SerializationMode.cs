namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How an entry is serialized.
	/// </summary>
	public enum SerializationMode
	{
		Default = 0
	}
}
