namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The Duo integration the prompt of the second factor uses.
	/// </summary>
	public static class Duo
	{
		/// <summary>Gets the integration key.</summary>
		public static string IntegrationKey { get; private set; }

		/// <summary>Gets the secret key.</summary>
		public static string SecretKey { get; private set; }

		/// <summary>Gets the API host.</summary>
		public static string ApiHostname { get; private set; }

		/// <summary>Gets a value indicating whether the integration is configured.</summary>
		public static bool IsConfigured
		{
			get
			{
				return !string.IsNullOrEmpty(IntegrationKey) && !string.IsNullOrEmpty(SecretKey) && !string.IsNullOrEmpty(ApiHostname);
			}
		}

		/// <summary>
		/// Configures the Duo prompt with the server's integration.
		/// </summary>
		/// <param name="integrationKey">The integration key.</param>
		/// <param name="secretKey">The secret key.</param>
		/// <param name="apiHostname">The API host.</param>
		public static void ConfigureFrame(string integrationKey, string secretKey, string apiHostname)
		{
			IntegrationKey = integrationKey;
			SecretKey = secretKey;
			ApiHostname = apiHostname;
		}
	}
}
