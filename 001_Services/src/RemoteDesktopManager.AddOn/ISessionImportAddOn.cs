using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that imports sessions from another program's files.
	/// </summary>
	public interface ISessionImportAddOn : IAddOn
	{
	}
}
