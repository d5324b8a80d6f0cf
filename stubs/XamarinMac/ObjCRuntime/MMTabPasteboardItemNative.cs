// Stand-in for the native MMTabBarView framework on macOS: the pasteboard item of a dragged tab, which
// keeps the index the tab was dragged from.
namespace ObjCRuntime
{
	/// <summary>
	/// The native MMTabPasteboardItem.
	/// </summary>
	internal class MMTabPasteboardItemNative : NativeObject
	{
		public MMTabPasteboardItemNative()
		{
			Properties["sourceIndex"] = -1;
		}
	}
}
