// Stand-in for macOS AppKit: a view is a plain object that keeps its frame and subviews.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// A rectangular area of a window.
	/// </summary>
	public class NSView : NSResponder
	{
		readonly List<NSView> subviews = new List<NSView>();

		public NSView()
		{
		}

		public NSView(CGRect frameRect)
		{
			Frame = frameRect;
		}

		protected NSView(NSObjectFlag t) : base(t)
		{
		}

		public NSView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The frame in the superview's coordinates.
		/// </summary>
		public virtual CGRect Frame { get; set; }

		/// <summary>
		/// Whether the view is hidden.
		/// </summary>
		public virtual bool Hidden { get; set; }

		/// <summary>
		/// The view this view is a subview of.
		/// </summary>
		public NSView Superview { get; private set; }

		/// <summary>
		/// The window whose content view this view is, or is inside of.
		/// </summary>
		public NSWindow Window
		{
			get
			{
				var view = this;
				while (view.Superview != null)
					view = view.Superview;
				return view.ContentOf;
			}
		}

		/// <summary>
		/// The window this view is the content view of.
		/// </summary>
		internal NSWindow ContentOf { get; set; }

		/// <summary>
		/// The subviews, back to front.
		/// </summary>
		public NSView[] Subviews
		{
			get { return subviews.ToArray(); }
		}

		/// <summary>
		/// Adds a subview, moving it from its previous superview.
		/// </summary>
		public void AddSubview(NSView aView)
		{
			if (aView == null)
				throw new ArgumentNullException("aView");
			aView.RemoveFromSuperview();
			subviews.Add(aView);
			aView.Superview = this;
		}

		/// <summary>
		/// Removes the view from its superview.
		/// </summary>
		public void RemoveFromSuperview()
		{
			if (Superview == null)
				return;
			Superview.subviews.Remove(this);
			Superview = null;
		}
	}
}
