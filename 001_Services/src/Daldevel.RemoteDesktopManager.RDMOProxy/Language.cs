namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
	/// <summary>
	/// Fixed texts of the online web API client.
	/// </summary>
	internal static class Language
	{
		/// <summary>
		/// Logged when no web client could be had for a call.
		/// </summary>
		public static string WebApiCouldNotRetrievewebClient => "Web API: could not retrieve the web client.";
	}
}
