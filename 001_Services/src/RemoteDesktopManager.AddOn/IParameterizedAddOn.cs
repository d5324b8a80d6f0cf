using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on whose entries keep their host and credentials in the add-on's own stored parameters.
	/// </summary>
	public interface IParameterizedAddOn : IAddOn
	{
		/// <summary>Gets whether the add-on uses credentials.</summary>
		bool SupportCredentials { get; }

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
