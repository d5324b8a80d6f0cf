using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Azure Key Vault contact source.
	/// </summary>
	public sealed class ContactHandlerSix : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerSix()
			: base(ContactConnectionType.AzureVault, string.Empty, "Azure Key Vault")
		{
		}
	}
}
