using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The <see cref="ConnectionTypeFactory{TKey, THandler}"/> of the entry types (sessions), registered at the start.
	/// </summary>
	public sealed class GenericConnectionTypeAdapter : RegistryConnectionTypeFactory<ConnectionType, ConnectionHandler>
	{
	}
}
