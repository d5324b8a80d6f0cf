using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that brings a session type: it opens an external program from its stored parameters.
	/// </summary>
	public interface ISessionAddOn : IAddOn
	{
		/// <summary>Gets whether the session can be shown in a tab.</summary>
		bool SupportEmbedded { get; }

		/// <summary>Gets whether the session can be opened in an external program.</summary>
		bool SupportExternal { get; }

		/// <summary>Gets whether the session uses credentials.</summary>
		bool SupportCredentials { get; }

		/// <summary>Gets whether the session can take its credentials from a credential entry.</summary>
		bool SupportCredentialRepository { get; }

		/// <summary>Gets the category the session belongs to.</summary>
		SessionAddOnConnectionCategory ConnectionCategory { get; }

		/// <summary>Opens the session in an external program.</summary>
		Process ConnectExternal(string parameters);

		/// <summary>Reads the host from the parameters.</summary>
		string GetHost(string parameters);

		/// <summary>Reads the user name from the parameters.</summary>
		string GetUserName(string parameters);

		/// <summary>Reads the domain from the parameters.</summary>
		string GetDomain(string parameters);

		/// <summary>Reads the password from the parameters.</summary>
		string GetPassword(string parameters);

		/// <summary>Writes the host into the parameters and returns them.</summary>
		string SetHost(string parameters, string host);

		/// <summary>Writes the user name into the parameters and returns them.</summary>
		string SetUserName(string parameters, string userName);

		/// <summary>Writes the domain into the parameters and returns them.</summary>
		string SetDomain(string parameters, string domain);

		/// <summary>Writes the password into the parameters and returns them.</summary>
		string SetPassword(string parameters, string password);
	}
}
