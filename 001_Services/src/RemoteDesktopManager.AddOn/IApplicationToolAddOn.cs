using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// An add-on that brings an application tool.
	/// </summary>
	public interface IApplicationToolAddOn : IAddOn
	{
	}
}
