// Stand-in for macOS Foundation: the standard directories, with their Cocoa values.
namespace Foundation
{
	/// <summary>
	/// Standard directories of the system.
	/// </summary>
	public enum NSSearchPathDirectory : ulong
	{
		CachesDirectory = 13,
		ApplicationSupportDirectory = 14,
	}
}
