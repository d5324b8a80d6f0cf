namespace Daldevel.RemoteDesktopManager.Localization
{
	/// <summary>
	/// Fixed texts of the online web API client: key parts, labels and the server's error names.
	/// </summary>
	public static class ResourceStrings
	{
		/// <summary>
		/// Last part of the key that protects the client's error messages.
		/// </summary>
		public static string api => "rdmo-client";

		/// <summary>
		/// Middle part (reversed) of the key that protects the client's error messages.
		/// </summary>
		public static string API => "IPA-beW";

		/// <summary>
		/// First part (reversed) of the key that protects the client's error messages.
		/// </summary>
		public static string CN => "levedlaD";

		/// <summary>
		/// Format of a generated error message key: {0} and {1} are two random parts.
		/// </summary>
		public static string ErrorMessageKeyFormat => "{0}-{1}";

		/// <summary>
		/// The error the server answers when the license refuses the call.
		/// </summary>
		public static string LicenseError => "LicenseError";

		/// <summary>
		/// Profiler label of a web client call.
		/// </summary>
		public static string WebClientAction => "WebClient";

		/// <summary>
		/// Profiler label of a web client call with its method: {0} is the label, {1} the method name.
		/// </summary>
		public static string WebClientActionFormat => "{0}.{1}";
	}
}
