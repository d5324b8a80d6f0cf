namespace App
{
	/// <summary>
	/// Finds the programs installed on the machine (client programs, VPN clients ...).
	/// </summary>
	public interface IAppLookupSource
	{
		/// <summary>Gets whether an application is installed.</summary>
		bool IsInstalled(string application, bool useDefault = true);

		/// <summary>Gets the path of an installed application, or null.</summary>
		string GetApplicationPath(string applicationName);

		/// <summary>Finds the path of an application in the system and user folders.</summary>
		string FindApplication(string application, bool searchSystem, bool searchUser, bool checkExists);

		/// <summary>Gets the paths where an application may be installed.</summary>
		string[] GetApplicationPaths(ApplicationDefinition application, bool searchSystem, bool searchUser);
	}
}
