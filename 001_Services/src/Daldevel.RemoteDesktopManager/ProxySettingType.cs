namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the application reaches the network.
	/// </summary>
	public enum ProxySettingType
	{
		NoProxy = 0,
		IE = 1,
		Custom = 2,
		SpecificProxy = Custom,
		UserDefined = 3
	}
}
