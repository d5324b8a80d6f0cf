// Stand-in for macOS AppKit: bitmap file formats, with the Cocoa values.
namespace AppKit
{
	/// <summary>
	/// File formats of bitmap images.
	/// </summary>
	public enum NSBitmapImageFileType : ulong
	{
		Png = 4,
	}
}
