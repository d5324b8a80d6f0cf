using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

/// <summary>
/// The host of the program as the entry code sees it: the application, its prompts, sessions and
/// data sources. Prompts are the console ones of <see cref="Diagnostics2.Dialogs"/>.
/// </summary>
public static class AppHost
{
	/// <summary>The entry the session view works on.</summary>
	public static IConnectionHandler ActiveSession { get; } = new ConnectionHandler2();

	/// <summary>The entry types.</summary>
	public static object ConnectionTypes => ConnectionTypeRegistry.Resolve<ConnectionCollection<ConnectionType, ConnectionNode>>();

	/// <summary>The VPN applications.</summary>
	public static object VpnApplications => ConnectionTypeRegistry.Resolve<ConnectionCollection<VPNApplication, IAddOnConnection>>();

	/// <summary>The application.</summary>
	public static class AppInfo
	{
		/// <summary>The application's version.</summary>
		public static string AppVersion => Diagnostics2.AppInfo.VersionText;

		/// <summary>Whether the enterprise edition is licensed.</summary>
		public static bool IsEnterprise => LicenseManager.IsEnterpriseLicensed;

		/// <summary>The application's version as text (major.minor.build.revision).</summary>
		public static string VersionString => Diagnostics2.AppInfo.VersionText;
	}

	/// <summary>The state of the licence.</summary>
	public static class LicenseState
	{
		/// <summary>Whether a paid licence is registered.</summary>
		public static bool IsActive => LicenseManager.IsEnterpriseLicensed;

		/// <summary>Whether the licence is one of a beta version.</summary>
		public static bool IsBetaLicense => LicenseManager.IsBeta;

		/// <summary>Whether the licence runs the program in player mode (entries are only opened).</summary>
		public static bool IsPlayerMode { get; set; }

		/// <summary>Whether the free upgrade period of the licence still runs.</summary>
		public static bool IsInUpgradePeriod()
		{
			return LicenseManager.IsUpgradeWithinPeriod();
		}
	}

	/// <summary>The state of the session.</summary>
	public static class SessionState
	{
		/// <summary>Whether the session runs in player mode (entries are only opened).</summary>
		public static bool IsPlayerMode { get; set; }
	}

	/// <summary>Which client the program is.</summary>
	public static class FeatureFlags
	{
		/// <summary>Whether the program is the Remote Desktop Manager client.</summary>
		public static bool IsRdmClient => !IsPvmClient;

		/// <summary>Whether the program is the password vault client.</summary>
		public static bool IsPvmClient => AppEnvironment.AppInfo.Type == ApplicationType.Vault;

		/// <summary>Whether the extra menu and toolbar actions are listed (off unless turned on).</summary>
		public static bool ExtraActionsEnabled { get; set; }
	}

	/// <summary>Writes errors to the log.</summary>
	public static class ErrorLogger
	{
		/// <summary>Writes an error.</summary>
		public static void Log(string message)
		{
			App.Logger.HandleError(message, DebugLevel.Error, false);
		}

		/// <summary>Writes an exception.</summary>
		public static void Log(Exception exception)
		{
			App.Logger.HandleError(exception);
		}

		/// <summary>Writes an error (as <see cref="Log(string)"/>).</summary>
		public static void HandleException(string message)
		{
			Log(message);
		}

		/// <summary>Writes an exception (as <see cref="Log(Exception)"/>).</summary>
		public static void HandleException(Exception exception)
		{
			Log(exception);
		}
	}

	/// <summary>The data sources.</summary>
	public static class DataSources
	{
		/// <summary>The data source with the given ID, or null.</summary>
		public static DataSource2 FindById(Guid id)
		{
			return ConnectionService2.DataSources.FirstOrDefault(d => d.ID == id);
		}
	}

	/// <summary>The session of the current data source.</summary>
	public static class Session
	{
		/// <summary>The current data source.</summary>
		public static DataSource2 CurrentDataSource => ConnectionService2.CurrentDataSource;

		/// <summary>The entry with the given ID in the current data source, or null.</summary>
		public static Connection FindConnection(Guid id)
		{
			return ConnectionService2.FindConnection(id);
		}
	}

	/// <summary>The user's preferences.</summary>
	public static class UpdatePreferences
	{
		private static RemoteCommandMode remoteCommandMode = RemoteCommandMode.DataSource;

		/// <summary>Whether the instance is managed (its updates and settings come from an administrator).</summary>
		public static bool IsManagedInstance { get; set; }

		/// <summary>How remote commands run when the entry and data source leave it to the user.</summary>
		public static RemoteCommandMode RemoteCommandMode
		{
			get { return remoteCommandMode; }
			internal set { remoteCommandMode = value; }
		}

		/// <summary>Whether the update check also offers beta versions.</summary>
		public static bool IncludeBetaVersions { get; set; }

		/// <summary>Which versions the automatic update offers.</summary>
		public static AutoUpdateType AutoUpdateType { get; set; } = AutoUpdateType.Release;
	}

	/// <summary>Opens an entry from a quick connect.</summary>
	public static class QuickConnectService
	{
		/// <summary>Opens a quick connect; true when it started.</summary>
		public static bool Connect(QuickConnectOptions options)
		{
			return QuickConnectHelper.OpenQuickConnect(options);
		}
	}

	/// <summary>The sessions hosted by the program.</summary>
	public static class SessionManager
	{
		/// <summary>A session hosted by the program.</summary>
		public sealed class HostedSession
		{
			internal HostedSession(Connection connection, OpenResult result)
			{
				Connection = connection;
				Result = result;
			}

			/// <summary>ID of the session.</summary>
			public Guid ID => Result == null ? Guid.Empty : Result.ID;

			/// <summary>ID of the data source of the entry.</summary>
			public Guid DataSourceID { get; } = ConnectionService2.CurrentDataSource == null ? Guid.Empty : ConnectionService2.CurrentDataSource.ID;

			/// <summary>The entry of the session.</summary>
			public Connection Connection { get; }

			/// <summary>The result of opening the entry.</summary>
			public OpenResult Result { get; }

			/// <summary>Whether the session runs inside the program (the console runs every session outside).</summary>
			public bool IsAttached => false;

			/// <summary>Whether the session is still open.</summary>
			public bool IsOpened => Result != null && (Result.Process == null || !Result.Process.HasExited);
		}

		private static readonly List<HostedSession> sessions = new List<HostedSession>();

		/// <summary>The sessions opened in this run.</summary>
		public static HostedSession[] Sessions
		{
			get
			{
				lock (sessions)
				{
					sessions.RemoveAll(s => !s.IsOpened);
					return sessions.ToArray();
				}
			}
		}

		internal static void Add(Connection connection, OpenResult result)
		{
			lock (sessions)
				sessions.Add(new HostedSession(connection, result));
		}

		/// <summary>Brings the last opened session to the front.</summary>
		public static void FocusConnection()
		{
			HostedSession last = Sessions.LastOrDefault();
			last?.Result.Activate();
		}

		/// <summary>Whether the program is quitting.</summary>
		public static bool IsQuitting()
		{
			return AppEnvironment.IsClosing;
		}
	}

	/// <summary>Opens, edits and records entries.</summary>
	public static class SessionRecorder
	{
		/// <summary>Opens an entry and keeps its session.</summary>
		public static OpenResult OpenConnection(Connection connection, OpenConnectionMode mode)
		{
			OpenResult result = ConnectionService2.OpenConnection(connection, mode);
			if (result != null)
			{
				SessionManager.Add(connection, result);
				ActiveSession.Attach(connection);
			}
			return result;
		}

		/// <summary>Edits an entry: OK when saved.</summary>
		public static DialogResult EditConnection(Connection connection, bool isNew, bool canSave, ConnectionEditMode mode)
		{
			DialogResult result = Diagnostics2.SessionRecorder.ShowEditDialog(connection, isNew, canSave, mode);
			if (result == DialogResult.OK && canSave)
				ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, (Connection)null);
			return result;
		}

		/// <summary>Saves a copy of an entry.</summary>
		public static void DuplicateConnection(Connection connection)
		{
			Connection copy = ConnectionService2.CloneConnection(connection, true);
			ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, copy, (Connection)null);
		}

		/// <summary>Makes the data source with the given ID the current one.</summary>
		public static void ChangeDataSource(Guid dataSourceId)
		{
			Diagnostics2.SessionRecorder.OpenDataSourceFromId(dataSourceId);
		}

		/// <summary>Stops the recording of an entry's session.</summary>
		public static void StopRecording(Connection connection)
		{
			App.Logger.HandleError("Recording stopped: " + (connection == null ? string.Empty : connection.Name), DebugLevel.Verbose, false);
		}

		/// <summary>Tells the user that a credential entry is available again.</summary>
		public static void NotifyUserForAvailableCredentialEntry(Connection connection)
		{
			Diagnostics2.Dialogs.ShowNotification(string.Format("{0} is available.", connection == null ? string.Empty : connection.Name));
		}
	}

	/// <summary>Prompts and view actions.</summary>
	public static class Dialogs
	{
		private static bool isLoaded;

		/// <summary>Receives the notifications about sessions.</summary>
		public static BusyIndicator ConnectionNotifier => Diagnostics2.Dialogs.ConnectionNotifier;

		/// <summary>Whether the entry tree is loaded.</summary>
		public static bool IsLoaded => isLoaded;

		/// <summary>Runs an action (the console has no UI thread).</summary>
		public static void InvokeIfRequired(Action action)
		{
			Diagnostics2.Dialogs.Invoke(action);
		}

		/// <summary>Loads the entry tree of the current data source.</summary>
		public static void LoadConnectionTree(bool refresh, bool keepSelection)
		{
			if (refresh)
				ConnectionService2.RefreshSource();
			Diagnostics2.Dialogs.MainView.RefreshView(keepSelection);
			isLoaded = true;
		}

		/// <summary>Selects the entry set by the quick connect.</summary>
		public static void ApplyQuickConnectState()
		{
			if (QuickConnect.Connection != null)
				Diagnostics2.Dialogs.MainView.SelectConnections(new[] { QuickConnect.Connection });
		}

		/// <summary>Closes the current data source's view.</summary>
		public static void CloseDataSource()
		{
			Diagnostics2.Dialogs.MainView.Clear();
			isLoaded = false;
		}

		/// <summary>Refreshes the titles of the session tabs.</summary>
		public static void UpdateAllTabsTitle()
		{
			Diagnostics2.Dialogs.MainView.UpdateView();
		}

		/// <summary>Waits the given milliseconds.</summary>
		public static void Sleep(int milliseconds)
		{
			Diagnostics2.Dialogs.Sleep(milliseconds);
		}

		/// <summary>Asks for a confirmation; true when confirmed.</summary>
		public static bool MessageBoxConfirm(string question, bool defaultAnswer, MessageBoxIcon icon)
		{
			return Diagnostics2.Dialogs.ShowConfirmation(question, defaultAnswer, icon);
		}

		/// <summary>Asks for a confirmation; true when confirmed.</summary>
		public static bool Confirm(string question, bool defaultAnswer, MessageBoxIcon icon)
		{
			return Diagnostics2.Dialogs.ShowConfirmation(question, defaultAnswer, icon);
		}

		/// <summary>Asks for the comment of an entry being closed; null when cancelled.</summary>
		public static string MessageBoxPrompt(Connection connection, DateTime openedAt)
		{
			return Diagnostics2.Dialogs.PromptOpenComment(connection);
		}

		/// <summary>Shows an error.</summary>
		public static void ShowError(string message)
		{
			Diagnostics2.Dialogs.ShowError(message);
		}

		/// <summary>
		/// Asks the user to sign in at <paramref name="authUrl"/> and to give the authorization code the
		/// sign-in hands to <paramref name="redirectUri"/>; null when cancelled.
		/// </summary>
		public static string ShowAuthorizationDialog(string secret, string account, bool showBrowser, string redirectUri, string authUrl)
		{
			Diagnostics2.Dialogs.ShowMessage("Sign in to " + account + " at " + authUrl);
			string code = Diagnostics2.Dialogs.ReadText("Authorization code:");
			return string.IsNullOrWhiteSpace(code) ? null : code.Trim();
		}

		/// <summary>Asks the password of a support session; null when cancelled.</summary>
		public static string GetSessionPassword(string companyId, string accessToken)
		{
			string password = Diagnostics2.Dialogs.ReadText("Session password:");
			return string.IsNullOrEmpty(password) ? null : password;
		}

		/// <summary>Shows an error; <paramref name="log"/> also writes it to the log.</summary>
		public static void ShowError(string message, bool log)
		{
			if (log)
				App.Logger.HandleError(message, DebugLevel.Error, false);
			Diagnostics2.Dialogs.ShowError(message);
		}

		/// <summary>Shows a message, as a warning when asked.</summary>
		public static void ShowMessage(string message, bool isWarning)
		{
			Diagnostics2.Dialogs.ShowMessage(message, isWarning);
		}

		/// <summary>Writes output to the console.</summary>
		public static void ShowOutput(string message)
		{
			Diagnostics2.Dialogs.ShowMessage(message);
		}

		/// <summary>Shows an information; true once shown.</summary>
		public static bool ShowInformationMessage(string message)
		{
			Diagnostics2.Dialogs.ShowInformation(message);
			return true;
		}

		/// <summary>Asks a question: OK for yes, Cancel otherwise.</summary>
		public static DialogResult ShowInformationQuestion(string question)
		{
			return Diagnostics2.Dialogs.Confirm(question) ? DialogResult.OK : DialogResult.Cancel;
		}

		/// <summary>Asks for a text about an entry (its status message).</summary>
		public static (bool Canceled, string Message) ShowInformationInputQuestion(Connection connection, string defaultText)
		{
			string text = Diagnostics2.Dialogs.ReadText(string.Format("{0} [{1}]:", connection == null ? string.Empty : connection.Name, defaultText));
			if (text == null)
				return (true, defaultText);
			return (false, text.Length == 0 ? defaultText : text);
		}

		/// <summary>Shows a warning; true once shown.</summary>
		public static bool ShowWarning(string message, bool log)
		{
			if (log)
				App.Logger.HandleError(message, DebugLevel.Warning, false);
			Diagnostics2.Dialogs.ShowWarning(message);
			return true;
		}

		/// <summary>Shows a warning with its details; true once shown.</summary>
		public static bool ShowWarning(string message, string details, bool log)
		{
			if (!string.IsNullOrEmpty(details))
				message = message.Contains("{0}") ? string.Format(message, details) : message + " " + details;
			if (log)
				App.Logger.HandleError(message, DebugLevel.Warning, false);
			Diagnostics2.Dialogs.ShowWarning(message);
			return true;
		}
	}
}
