using System;

namespace App
{
	/// <summary>
	/// What the application knows of the Azure Storage Explorer client.
	/// </summary>
	public static class AzureStorageConnectionInfo
	{
		/// <summary>
		/// Installation of the Azure Storage Explorer client.
		/// </summary>
		public static class ConnectionTemplate
		{
			/// <summary>
			/// Name of the application.
			/// </summary>
			public const string Name = "Microsoft Azure Storage Explorer";

			/// <summary>
			/// Files telling that the application is installed (macOS bundle, Windows and Linux executables).
			/// </summary>
			public static readonly string[] CheckFileNames = { "Microsoft Azure Storage Explorer.app", "StorageExplorer.exe", "StorageExplorer" };
		}
	}
}
