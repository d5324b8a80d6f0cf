using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Names of entries as shown in messages.
	/// </summary>
	public static class EntryNameExtensions
	{
		/// <summary>
		/// Returns the given name of an entry, or its display name when the name is empty.
		/// </summary>
		public static string GetEntryName(this string name, Connection connection)
		{
			return string.IsNullOrEmpty(name) ? ConnectionHandlerRegistry.GetDisplayName(connection) : name;
		}
	}
}
