using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// What the program hands to its add-ons: itself, the names of add-ons and the protection of their settings.
	/// </summary>
	public interface IProxyProvider
	{
		/// <summary>Gets the program as seen by add-ons.</summary>
		IRemoteDesktopManagerProxy Proxy { get; }

		/// <summary>Gets the name of an add-on from its id.</summary>
		string Unprotect(string value);

		/// <summary>Encrypts a setting of an add-on.</summary>
		string Protect(string key, string value);

		/// <summary>Decrypts a setting of an add-on.</summary>
		string Rewrite(string source, string value);

		/// <summary>Whether an entry needs an add-on that is not installed.</summary>
		bool HasProxy(Connection connection);
	}
}
