using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn
{
	/// <summary>
	/// The Azure Storage Explorer session add-on: opens an Azure storage account in Microsoft Azure Storage Explorer.
	/// </summary>
	public class AzureStorageExplorerAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "9C4B2D8E-6A1F-4B3C-A7D5-1E8F0C2B4D44";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public AzureStorageExplorerAddOn()
			: base(ADDON_ID, "Azure Storage Explorer", "Opens an Azure storage account in Microsoft Azure Storage Explorer.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return OpenWithDesktop("storageexplorer://v=1&accountid=" + Uri.EscapeDataString(p.Host));
		}
	}
}
