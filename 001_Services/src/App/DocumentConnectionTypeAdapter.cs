using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The <see cref="ConnectionTypeFactory{TKey, THandler}"/> of the document entry types, registered at the start.
	/// </summary>
	public sealed class DocumentConnectionTypeAdapter : RegistryConnectionTypeFactory<DocumentConnectionType, DocumentConnectionTypeDescriptor>
	{
	}
}
