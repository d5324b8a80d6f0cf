/*
 * Holds a single pending quick-connect request in static properties, which callers fill in before
 * calling Launch to act on them. Launch works through the set values in a fixed order: filter
 * text, a given connection, data source switch, department filter, the per-ID action, a
 * template-based quick connect, and tab focus. When Close is set it instead runs closeConnection.
 * Both paths end in resetState, which clears only part of the properties, so values it leaves
 * alone carry over into the next Launch.
 */
namespace App
{
	public static class QuickConnect
	{
		public static Daldevel.RemoteDesktopManager.ProtocolHandlerAction Action { get; set; }

		public static bool Close { get; set; }

		public static bool CloseOnDisconnnect { get; set; }

		public static Daldevel.RemoteDesktopManager.Business.Connection Connection { get; set; }

		public static System.Guid[] ConnectionIDs { get; set; }

		public static string CredentialID { get; set; }

		public static System.Guid DataSourceID { get; set; }

		public static string Department { get; set; }

		public static string Domain { get; set; }

		public static string DynamicCredentialID { get; set; }

		public static string Filter { get; set; }

		public static string HostName { get; set; }

		public static Daldevel.RemoteDesktopManager.Business.Connection[] LinkedConnections { get; set; }

		public static System.Security.SecureString Password { get; set; }

		public static int Port { get; set; }

		public static string RDGateway { get; set; }

		/// <summary>
		/// The getter formats Port with the invariant culture. The setter leaves Port unchanged for
		/// null or empty text and sets it to 0 when parsing fails, so "3389" gives 3389 and "abc"
		/// gives 0.
		/// </summary>
		public static string PortText
		{
			get
			{
				int i = Port;
				return i.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			set
			{
				if (!System.String.IsNullOrEmpty (value)) {
					try 
					{
						Port = System.Int32.Parse (value);
					}
					catch 
					{
						Port = 0;
					}
				}
			}
		}

		public static Daldevel.RemoteDesktopManager.TabPageFocusType TabPage { get; set; }

		/// <summary>
		/// Null resets TabPage to None. Text matching Connection in any letter case selects
		/// Connection, and any other text leaves TabPage unchanged.
		/// </summary>
		public static string TabPageName
		{
			get
			{
				return TabPage.ToString ();
			}
			set
			{
				if (value == null) 
				{
					TabPage = Daldevel.RemoteDesktopManager.TabPageFocusType.None;
					return;
				}
				if (System.String.Equals (value, Daldevel.RemoteDesktopManager.TabPageFocusType.Connection.ToString (), System.StringComparison.OrdinalIgnoreCase)) 
				{
					TabPage = Daldevel.RemoteDesktopManager.TabPageFocusType.Connection;
				}
			}
		}

		public static string TabTitle { get; set; }

		public static string TemplateID { get; set; }

		public static string UserName { get; set; }

		/// <summary>
		/// Each step runs only when its input is set, so one call can open a given connection,
		/// switch data source and act on listed IDs. Only a template request with no host name
		/// returns early.
		/// </summary>
		public static void Launch ()
		{
			if (Close) 
			{
				closeConnection ();
				return;
			}
			if (!System.String.IsNullOrEmpty (Filter)) 
			{
				FilterSettings.QuickConnectFilterTextStartUp = Filter;
				AppHost.Dialogs.ApplyQuickConnectState ();
			}
			if (Connection != null) 
			{
				OpenResult e = ConnectionService2.OpenConnection (connectionClone (Connection), Daldevel.RemoteDesktopManager.OpenConnectionMode.Default);
			}
			// The switch happens only when the ID, compared as a string, differs from the current
			// data source. A loaded data source is closed first.
			if (DataSourceID != System.Guid.Empty) 
			{
				if (DataSourceID.ToString () != DataSourceManager.CurrentDataSourceId) 
				{
					if (AppHost.Dialogs.IsLoaded) 
					{
						AppHost.Dialogs.CloseDataSource ();
					}
					AppHost.SessionRecorder.ChangeDataSource (DataSourceID);
				}
			}
			if (!System.String.IsNullOrEmpty (Department)) 
			{
				// The department is applied only when no department command-line filter exists
				// yet, so an earlier one is never overwritten.
				if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty (ConnectionService2.CurrentDataSource.Filters.DepartmentCommandLine)) 
				{
					ConnectionService2.CurrentDataSource.Filters.DepartmentCommandLine = new System.String[] { Department };
					if (AppHost.Dialogs.IsLoaded) 
					{
						AppHost.Dialogs.LoadConnectionTree (true, false);
						AppHost.Dialogs.ApplyQuickConnectState ();
					}
				}
			}
			if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty (ConnectionIDs)) 
			{
				if (ConnectionService2.IsAvailable) 
				{
					// Action is applied to each non-empty ID in turn, with a 300 ms sleep after
					// each. The found connection is first cloned with the host, port, title and
					// credential overrides.
					foreach (System.Guid id in ConnectionIDs) 
					{
						if (id != System.Guid.Empty) 
						{
							Daldevel.RemoteDesktopManager.Business.Connection tempConnection = connectionClone (ConnectionService2.FindConnection(id, null));
							switch (Action) {
								case Daldevel.RemoteDesktopManager.ProtocolHandlerAction.None:
								case Daldevel.RemoteDesktopManager.ProtocolHandlerAction.Connect:
									OpenResult e = AppHost.SessionRecorder.OpenConnection (tempConnection, Daldevel.RemoteDesktopManager.OpenConnectionMode.Default);
									break;
								case Daldevel.RemoteDesktopManager.ProtocolHandlerAction.Edit:
									System.Windows.Forms.DialogResult r = AppHost.SessionRecorder.EditConnection (tempConnection, false, true, Daldevel.RemoteDesktopManager.ConnectionEditMode.Default);
									break;
								case Daldevel.RemoteDesktopManager.ProtocolHandlerAction.Duplicate:
									AppHost.SessionRecorder.DuplicateConnection (tempConnection);
									break;
							}
							AppHost.Dialogs.Sleep (300);
						}
					}
				}
			}
			if (!System.String.IsNullOrEmpty (TemplateID)) 
			{
				// A template needs a host name. Without one a warning is shown and the state is
				// reset, which skips the tab focus step.
				if (System.String.IsNullOrEmpty (HostName)) 
				{
					bool r = AppHost.Dialogs.ShowWarning (Messages.HostNameRequiredWithTemplate, false);
					resetState ();
					return;
				}
				QuickConnectOptions startEntry = new QuickConnectOptions();
				startEntry.HostName = HostName;
				startEntry.Port = Port;
				startEntry.CredentialID = CredentialID;
				startEntry.DynamicCredentialID = DynamicCredentialID;
				startEntry.UserName = UserName;
				startEntry.Domain = Domain;
				startEntry.Password = Password;
				startEntry.QuickConnectType = TemplateID;
				startEntry.TabTitle = TabTitle;
				startEntry.RDGateway = RDGateway;
				bool started = AppHost.QuickConnectService.Connect (startEntry);
			}
			if (TabPage == Daldevel.RemoteDesktopManager.TabPageFocusType.Connection) 
			{
				AppHost.SessionManager.FocusConnection ();
			}
			resetState ();
		}

		static void closeConnection ()
		{
			// Each non-empty ID is passed to OpenedConnectionTracker.OpenById, with a 300 ms sleep
			// between IDs, and then the state is reset.
			if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty (ConnectionIDs)) 
			{
				foreach (System.Guid id in ConnectionIDs) 
				{
					if (id != System.Guid.Empty) 
					{
						OpenedConnectionTracker.OpenById (id);
						AppHost.Dialogs.Sleep (300);
					}
				}
			}
			resetState ();
		}

		/// <summary>
		/// Overrides go onto a clone, so the source connection stays unchanged. Port is applied
		/// only when it is above 0. A user name or password clears CredentialConnectionID before it
		/// is set on the host fields.
		/// </summary>
		static Daldevel.RemoteDesktopManager.Business.Connection connectionClone(Daldevel.RemoteDesktopManager.Business.Connection conn)
		{
			if (conn == null) 
			{
				return null;
			}
			conn = conn.Clone ((CloneOptions)null);
			if (!System.String.IsNullOrEmpty (HostName)) 
			{
				conn.HostFull = HostName;
			}
			if (Port > 0) 
			{
				conn.HostPort = Port;
			}
			if (!System.String.IsNullOrEmpty (TabTitle)) 
			{
				conn.TabTitle = TabTitle;
			}
			if (!System.String.IsNullOrEmpty (UserName)) 
			{
				conn.CredentialConnectionID = System.String.Empty;
				conn.HostUserName = UserName;
			}
			if (!Daldevel.Utils.StringUtils.IsNullOrEmpty (Password)) 
			{
				conn.CredentialConnectionID = System.String.Empty;
				conn.HostPassword = Daldevel.Utils.StringUtils.FromSecureString (Password);
			}
			return conn;
		}

		/// <summary>
		/// ConnectionIDs becomes an empty array, not null. Filter, Department, Action, TabPage,
		/// TabTitle, CredentialID, DynamicCredentialID, RDGateway and CloseOnDisconnnect are not
		/// cleared here.
		/// </summary>
		static void resetState ()
		{
			Connection = null;
			ConnectionIDs = new System.Guid[0];
			LinkedConnections = null;
			DataSourceID = System.Guid.Empty;
			HostName = System.String.Empty;
			Port = 0;
			TemplateID = System.String.Empty;
			UserName = System.String.Empty;
			Domain = System.String.Empty;
			Password = null;
			Close = false;
		}
	}
}
