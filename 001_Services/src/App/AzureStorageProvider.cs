using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of the Azure Storage entries: the storage account is opened in the browser.
	/// </summary>
	public sealed class AzureStorageProvider : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AzureStorageProvider()
			: base(ConnectionType.AzureStorageSession, AzureStorageConnectionInfo.ConnectionTemplate.Name, 443, "url https://{Host}")
		{
		}
	}
}
