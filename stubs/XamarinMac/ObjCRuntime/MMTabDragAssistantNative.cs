// Stand-in for the native MMTabBarView framework on macOS: the shared drag assistant, which tracks
// whether a tab is being dragged and between which tab bars.
using System;

namespace ObjCRuntime
{
	/// <summary>
	/// The native MMTabDragAssistant.
	/// </summary>
	internal class MMTabDragAssistantNative : NativeObject
	{
		static readonly Lazy<MMTabDragAssistantNative> shared = new Lazy<MMTabDragAssistantNative>(() => (MMTabDragAssistantNative)New("MMTabDragAssistant"));

		IntPtr sourceTabBar;
		IntPtr destinationTabBar;

		public MMTabDragAssistantNative()
		{
			Properties["isDragging"] = false;
		}

		/// <summary>
		/// The process-wide assistant (+sharedDragAssistant).
		/// </summary>
		public static MMTabDragAssistantNative Shared
		{
			get { return shared.Value; }
		}

		public override object Send(string selector, object[] args)
		{
			switch (selector)
			{
				case "sourceTabBar":
					return Weak(sourceTabBar);
				case "destinationTabBar":
					return Weak(destinationTabBar);
				case "finishDragOfPasteboardItem:":
					Properties["isDragging"] = false;
					sourceTabBar = IntPtr.Zero;
					destinationTabBar = IntPtr.Zero;
					return null;
			}
			return base.Send(selector, args);
		}
	}
}
