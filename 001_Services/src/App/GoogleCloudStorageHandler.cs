using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Google Cloud Storage entries (port 443): opens them with <c>url https://console.cloud.google.com/storage/browser/{Host}</c>.
	/// </summary>
	public sealed class GoogleCloudStorageHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public GoogleCloudStorageHandler()
			: base(ConnectionType.GoogleCloudStorageSession, "Google Cloud Storage", 443, "url https://console.cloud.google.com/storage/browser/{Host}")
		{
		}
	}
}
