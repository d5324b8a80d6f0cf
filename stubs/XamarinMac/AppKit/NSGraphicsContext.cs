// Stand-in for macOS AppKit: a drawing destination (the stand-in draws into the image that has the focus).
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A drawing destination.
	/// </summary>
	public class NSGraphicsContext : NSObject
	{
	}
}
