using Connection = Daldevel.RemoteDesktopManager.Business.Connection;

namespace App
{
	/// <summary>
	/// Gives the icons of entries and of entry types.
	/// </summary>
	public interface IConnectionTypeSource
	{
		/// <summary>Gets the large icons.</summary>
		IconList LargeIcons { get; }

		/// <summary>Gets the small icons.</summary>
		IconList SmallIcons { get; }

		/// <summary>Gets the large icon of an entry.</summary>
		ImageResource GetImage(Connection connection);

		/// <summary>Gets the small icon of an entry.</summary>
		ImageResource GetSmallIcon(Connection connection);
	}
}
