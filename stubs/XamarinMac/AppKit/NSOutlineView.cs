// Stand-in for macOS AppKit: an outline view is a plain object that keeps its row count and selection.
using System;
using System.Collections.Generic;

namespace AppKit
{
	/// <summary>
	/// A view showing hierarchical rows.
	/// </summary>
	public class NSOutlineView : NSView
	{
		readonly List<nint> selectedRows = new List<nint>();

		public NSOutlineView()
		{
		}

		public NSOutlineView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The number of rows shown.
		/// </summary>
		public nint RowCount { get; set; }

		/// <summary>
		/// The last selected row; -1 when none is.
		/// </summary>
		public nint SelectedRow
		{
			get { return selectedRows.Count == 0 ? -1 : selectedRows[selectedRows.Count - 1]; }
		}

		/// <summary>
		/// The number of selected rows.
		/// </summary>
		public nint SelectedRowCount
		{
			get { return selectedRows.Count; }
		}

		/// <summary>
		/// Selects a row, adding it to the selection or replacing it.
		/// </summary>
		public void SelectRow(nint row, bool byExtendingSelection)
		{
			if (row < 0 || row >= RowCount)
				throw new ArgumentOutOfRangeException("row", "The row is not in the view.");
			if (!byExtendingSelection)
				selectedRows.Clear();
			selectedRows.Remove(row);
			selectedRows.Add(row);
		}

		/// <summary>
		/// Scrolls so the row is visible; the view is not drawn on this host, so this only checks the row.
		/// </summary>
		public void ScrollRowToVisible(nint row)
		{
			if (row < 0 || row >= RowCount)
				throw new ArgumentOutOfRangeException("row", "The row is not in the view.");
		}
	}
}
