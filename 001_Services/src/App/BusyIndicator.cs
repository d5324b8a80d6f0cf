using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The console's main view: the current group and host, the filter, the selected entries, the busy
	/// state and the sessions opened from it. The console draws nothing; the view keeps its state and
	/// writes what changes to the log.
	/// </summary>
	public sealed class BusyIndicator
	{
		private readonly object stateLock = new object();
		private readonly Dictionary<Guid, string> openedSessions = new Dictionary<Guid, string>();
		private Connection[] selection = new Connection[0];
		private bool isBusy;
		private string filter = string.Empty;

		#region Busy message

		/// <summary>Shows a busy message after the given delay.</summary>
		public static void Show(string message, int delay)
		{
			Diagnostics2.Dialogs.ShowStatus(message, delay);
			Diagnostics2.Dialogs.MainView.SetBusy(true);
		}

		/// <summary>Hides the busy message.</summary>
		public static void Hide()
		{
			Diagnostics2.Dialogs.HideStatus();
			Diagnostics2.Dialogs.MainView.SetBusy(false);
		}

		/// <summary>Whether the view is busy.</summary>
		internal bool IsBusy => isBusy;

		/// <summary>Marks the view busy or free.</summary>
		public void SetBusy(bool busy)
		{
			isBusy = busy;
		}

		#endregion

		#region State

		/// <summary>The group selected in the view.</summary>
		public string CurrentGroup { get; set; }

		/// <summary>The host typed in the view.</summary>
		public string HostName { get; set; }

		/// <summary>The filter of the entry tree.</summary>
		public string Filter
		{
			get { return filter; }
			set { filter = value ?? string.Empty; }
		}

		/// <summary>The entries selected in the view.</summary>
		internal Connection[] Selection => selection;

		/// <summary>Selects entries.</summary>
		public void SelectConnections(Connection[] connections)
		{
			selection = connections ?? new Connection[0];
			if (selection.Length > 0)
				CurrentGroup = selection[0].Group;
		}

		/// <summary>Clears the view (the data source closed).</summary>
		public void Clear()
		{
			selection = new Connection[0];
			CurrentGroup = null;
			filter = string.Empty;
		}

		/// <summary>Keeps only the selected entries that match the filter.</summary>
		public void ApplyFilter()
		{
			if (filter.Length > 0)
				selection = selection.Where(c => c.Name != null && c.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
		}

		/// <summary>Forgets the cached data of secured groups.</summary>
		public void CloseCachedSecuredGroupData(bool all)
		{
			selection = selection.Where(c => c.ConnectionType != ConnectionType.Group).ToArray();
		}

		#endregion

		#region Refresh

		private void Trace(string what)
		{
			Logger.HandleError("View: " + what, DebugLevel.Debug, false);
		}

		/// <summary>Notifies that the entries changed.</summary>
		public void Notify()
		{
			Trace("entries changed");
		}

		/// <summary>Notifies that an entry connected.</summary>
		public void NotifyConnected()
		{
			Trace("entry connected");
		}

		/// <summary>Refreshes the view.</summary>
		public void Refresh()
		{
			Trace("refresh");
		}

		/// <summary>Refreshes the view; <paramref name="reload"/> reads the entries again.</summary>
		public void Refresh(bool reload)
		{
			Trace(reload ? "reload" : "refresh");
		}

		/// <summary>Refreshes the list of data sources.</summary>
		public void RefreshDataSources()
		{
			Trace("data sources refreshed");
		}

		/// <summary>Refreshes the view; <paramref name="keepSelection"/> keeps the selected entries.</summary>
		public void RefreshView(bool keepSelection)
		{
			if (!keepSelection)
				selection = new Connection[0];
			Trace("view refreshed");
		}

		/// <summary>Refreshes the entries of the view.</summary>
		public void RefreshConnections(bool keepSelection)
		{
			RefreshView(keepSelection);
		}

		/// <summary>Refreshes the entry tree.</summary>
		public void UpdateConnectionTreeView(bool keepSelection)
		{
			RefreshView(keepSelection);
		}

		/// <summary>Refreshes the entry tree.</summary>
		public void UpdateView()
		{
			Trace("tree updated");
		}

		/// <summary>Brings the grid in line with the tree.</summary>
		public void SyncWithGrid(bool keepSelection)
		{
			RefreshView(keepSelection);
		}

		/// <summary>Shows the licence expiry message when there is one.</summary>
		public void UpdateExpiredMessageBox()
		{
			Trace("licence state updated");
		}

		/// <summary>Called when the password of the data source changed.</summary>
		public void OnPasswordChanged()
		{
			Trace("data source password changed");
		}

		#endregion

		#region Opened sessions

		/// <summary>Keeps an opened session.</summary>
		public void NotifyOpened(Guid connectionId, string group, string program)
		{
			lock (stateLock)
				openedSessions[connectionId] = string.IsNullOrEmpty(program) ? group : group + " (" + program + ")";
		}

		/// <summary>Forgets a closed session.</summary>
		public void NotifyClosed(Guid connectionId, string group, string program)
		{
			lock (stateLock)
				openedSessions.Remove(connectionId);
		}

		/// <summary>Writes the opened sessions to the log.</summary>
		public void Save()
		{
			lock (stateLock)
			{
				foreach (KeyValuePair<Guid, string> session in openedSessions)
					Logger.HandleError(string.Format("Open session {0} {1}", session.Key, session.Value), DebugLevel.Verbose, false);
			}
		}

		#endregion
	}
}
