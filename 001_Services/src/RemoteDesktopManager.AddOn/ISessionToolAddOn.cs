using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that brings a session tool.
	/// </summary>
	public interface ISessionToolAddOn : IAddOn
	{
	}
}
