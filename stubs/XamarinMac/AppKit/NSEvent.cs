// Stand-in for macOS AppKit: events. The stand-in host has no keyboard attached to its event system, so
// no modifier key is ever held.
using Foundation;

namespace AppKit
{
	/// <summary>
	/// An input event.
	/// </summary>
	public class NSEvent : NSObject
	{
		NSEvent()
		{
		}

		/// <summary>
		/// The virtual key code of a key event.
		/// </summary>
		public ushort KeyCode { get; private set; }

		/// <summary>
		/// The modifier keys held when the event happened.
		/// </summary>
		public NSEventModifierMask ModifierFlags { get; private set; }

		/// <summary>
		/// The modifier keys held now.
		/// </summary>
		public static NSEventModifierMask CurrentModifierFlags
		{
			get { return 0; }
		}
	}
}
