namespace RemoteDesktopManager.AddOn.OpenVPNAddOn.Properties
{
	/// <summary>
	/// Messages of the OpenVPN add-on, in English.
	/// </summary>
	public static class OpenVPNResources
	{
		/// <summary>
		/// The configuration was exported to {0}.
		/// </summary>
		public static string ConfigExportedToX => "The configuration was exported to {0}.";

		/// <summary>
		/// Could not create the temporary files for the connection.
		/// </summary>
		public static string CouldNotCreateTempFilesForConnection => "Could not create the temporary files for the connection.";

		/// <summary>
		/// Could not export the configuration, make sure you have permission to write to: (the path follows)
		/// </summary>
		public static string CouldNotExportConfigurationMakeSureYouHavePermission => "Could not export the configuration, make sure you have permission to write to: ";

		/// <summary>
		/// The import failed. Please report this error to us.
		/// </summary>
		public static string ImportFailedPleaseReportThisErrorToUs => "The import failed. Please report this error to us.";

		/// <summary>
		/// The import failed. Verify that at least one "remote" line exists in the file and try again.
		/// </summary>
		public static string ImportFailedVerifyThatAtLeastOneRemoteLineExistsInTheFileAndTryAgain => "The import failed. Verify that at least one \"remote\" line exists in the file and try again.";

		/// <summary>
		/// The import was successful.
		/// </summary>
		public static string ImportSuccessful => "The import was successful.";
	}
}
