// Stand-in for macOS Foundation: string encodings, with their Cocoa values.
namespace Foundation
{
	/// <summary>
	/// Character encodings of strings.
	/// </summary>
	public enum NSStringEncoding : ulong
	{
		UTF8 = 4,
	}
}
