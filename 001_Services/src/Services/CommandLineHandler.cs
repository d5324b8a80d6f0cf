/*
 * Parses the application's startup arguments and turns them into actions: opening connection files
 * or URLs, opening, closing or filtering sessions, changing passwords, registering a serial, or
 * opening a template. ProcessStartupArguments deals with single special switches and the
 * single-instance check, then hands off to RunCommandLine, which either opens a file or URL
 * directly or parses switches through the lazily built CommandLineManager. InitializeArguments
 * copies switch values into the static fields below and picks one Action. ProcessCommandLine then
 * sends that Action to a Do/Perform method. Most results are either finished here or only stored
 * on QuickConnect's static members, in which case the method returns null instead of an exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Utils.CommandLine;

namespace App
{
	public static class CommandLineHandler
	{
		public static string SpareText01;
		public static string SpareText02;
		public static string SpareText03;
		public static string SpareText04;
		public static string SpareText05;
		public static string SpareText06;
		public static string SpareText07;
		public static string SpareText08;
		public static string SpareText09;
		public static string SpareText10;
		public static string SpareText11;
		public static string SpareText12;
		public static string SpareText13;
		public static string SpareText14;
		public static string SpareText15;
		public static string SpareText16;
		public static string SpareText17;
		public static string SpareText18;
		public static string SpareText19;
		public static string SpareText20;
		public static string SpareText21;
		public static string SpareText22;
		public static string SpareText23;

		private static CommandLineManager _commandLineManager = null;
		/// <summary>
		/// Created on first access, and only then are the switches registered, so any caller
		/// reading CommandLine gets a manager that already knows every switch.
		/// </summary>
		public static CommandLineManager CommandLine
		{
			get
			{
				if (_commandLineManager == null)
				{
					_commandLineManager = new CommandLineManager();
					// LoadCommandLines returns at once while _commandLineManager is null, so the
					// field must be assigned before this call.
					LoadCommandLines();
				}

				return _commandLineManager;
			}
		}

		/// <summary>
		/// InitializeArguments picks exactly one of these per run; OpenVPN is never assigned by the
		/// code shown.
		/// </summary>
		private enum Action { Open, ChangePassword, Register, OpenTemplate, Close, CloseVPN, OpenVPN, Filter }
		public static bool ConsoleMode { get; private set; }
		/// <summary>
		/// These static fields are filled by InitializeArguments and read by the Do/Perform
		/// methods. Nothing here clears them, so values from an earlier run stay unless a later run
		/// overwrites them.
		/// </summary>
		private static Action consoleAction;
		private static Guid[] connectionIDs = null;
		private static Guid? dataSourceID = null;
		private static string department = null;
		private static string domain = null;
		private static string filter = null;
		private static bool closeSwitchFound = false;
		private static string hostname = null;
		private static string newPassword = null;
		private static string registrationName = null;
		private static string registrationSerial = null;
		private static string password = null;
		private static string port = null;
		private static string filterTarget = null;
		private static string tabTitle = null;
		private static string templateID = null;
		private static string userName = null;
		/// <summary>
		/// Set only when "/restart" is the single startup argument.
		/// </summary>
		public static bool RestartSwitchFound { get; private set; }

		/// <summary>
		/// Rebuilt on every access: each GUID from "/sessionId" is looked up again, and IDs with no
		/// matching connection are dropped. It is null when there is no data source or no IDs, and
		/// an empty array when none of the IDs resolve.
		/// </summary>
		private static Connection[] Connections
		{
			get
			{
				if (CurrentDataSource == null) return null;
				if (connectionIDs == null || connectionIDs.Length == 0) return null;

				List<Connection> list = new List<Connection>();
				foreach (Guid id in connectionIDs)
				{
					Connection connection = ConnectionService2.FindConnection(id, null);
					if (connection != null)
					{
						list.Add(connection);
					}
				}

				return list.ToArray();
			}
		}

		/// <summary>
		/// Looked up by dataSourceID on each access; it is null unless "/enterpriseDataSourceId"
		/// parsed as a GUID.
		/// </summary>
		private static DataSourceBase CurrentDataSource
		{
			get
			{
				if (dataSourceID == null) return null;

				return DataSourceManager.FindDataSourceById((Guid)dataSourceID);
			}
		}
		private static String ConsoleHelpMessage { get { return Messages.ConsoleManagerHelpMessage; } }

		/// <summary>
		/// Starts the defaults folder path through the shell with the "open" verb, passing anchor
		/// as the arguments. It then waits up to 20000 ms (20 seconds) for the process to exit. The
		/// returned process may still be running, or may be null if Process.Start returned none.
		/// </summary>
		public static Process LaunchShellCommand(String anchor)
		{
			Process helpProcess = Process.Start(new ProcessStartInfo(AppDirectories.ExecutableDefaultsFolder)
			{
				UseShellExecute = true,
				Verb = "open",
				Arguments = anchor
			});

			if (helpProcess != null)
			{
				helpProcess.WaitForExit(20000);
			}

			return helpProcess;
		}

		/// <summary>
		/// Registers every switch the parser accepts. Bool options only record whether they were
		/// present, and value options collect the values that follow them. "/close" also answers to
		/// "/c".
		/// </summary>
		private static void LoadCommandLines()
		{
			if (_commandLineManager == null) return;

			_commandLineManager.RegisterCommandLineSwitch(new BoolCommandLineOption("/close", "/c"));
			_commandLineManager.RegisterCommandLineSwitch(new BoolCommandLineOption("/closevpn"));
			_commandLineManager.RegisterCommandLineSwitch(new BoolCommandLineOption("/closeonterminate"));

			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/filter"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/enterpriseDataSourceId"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/department"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/sessionId"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/newPassword"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/registrationName"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/registrationSerial"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/hostname"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption(StringTable.DecodeString(941198)));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/username"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/domain"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/password"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/filterTarget"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/tabTitle"));
			_commandLineManager.RegisterCommandLineSwitch(new ValueCommandLineOption("/openTemplate"));

			// The help text is the manager's default message.
			_commandLineManager.DefaultMessage = ConsoleHelpMessage;
		}

		/// <summary>
		/// Copies parsed switch values into the static fields and sets consoleAction. The order of
		/// checks decides which action wins: "/closevpn", then "/filter", then "/newPassword", then
		/// registration, then "/openTemplate", then Open. It returns false only after writing an
		/// error for a bad GUID or missing registration or hostname values.
		/// </summary>
		private static bool InitializeArguments()
		{
			BoolCommandLineOption closeCommand = (BoolCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/close");
			if (closeCommand == null)
			{
				closeCommand = (BoolCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/c");
			}

			// "/close" does not choose an Action. ProcessCommandLine checks this flag first and
			// prints the help text instead.
			if (closeCommand.Found)
			{
				CommandLineHandler.closeSwitchFound = true;
			}

			BoolCommandLineOption closeOnDisconnect = (BoolCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/closeonterminate");
			if (closeOnDisconnect != null)
			{
				if (closeOnDisconnect.Found)
				{
					QuickConnect.CloseOnDisconnnect = true;
				}
			}

			// The department is read only when the data source ID parses as a GUID; a bad GUID
			// makes the whole run fail.
			ValueCommandLineOption enterpriseDataSourceIdCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/enterpriseDataSourceId");
			if (enterpriseDataSourceIdCmd != null)
			{
				if (enterpriseDataSourceIdCmd.Values.Length > 0)
				{
					try
					{
						CommandLineHandler.dataSourceID = new Guid(enterpriseDataSourceIdCmd.Values[0]);

						ValueCommandLineOption departmentCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/department");
						if (departmentCmd != null)
						{
							if (departmentCmd.Values.Length > 0)
							{
								CommandLineHandler.department = departmentCmd.Values[0];
							}
						}
					}
					catch
					{
						ConsoleManagerWriteLine(Messages.ConsoleManagerInvalidDataSourceId);
						return false;
					}
				}
			}

			ValueCommandLineOption sessionIDCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/sessionId");
			if (sessionIDCmd != null)
			{
				if (sessionIDCmd.Values.Length > 0)
				{
					try
					{
						// The value is split on ';' and empty pieces are dropped. For example,
						// "id1;;id2" gives two GUIDs. A single bad piece rejects the whole list.
						String[] values = StringUtils.NullToEmpty(sessionIDCmd.Values[0]).Split(new String[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
						var Session_IDs = new List<Guid>();
						foreach (String id in values)
						{
							Session_IDs.Add(new Guid(id));
						}
						CommandLineHandler.connectionIDs = Session_IDs.ToArray();
					}
					catch
					{
						ConsoleManagerWriteLine(Messages.ConsoleManagerInvalidSessionIdSpecified);
						return false;
					}
				}
			}

			BoolCommandLineOption closeSessionCommand = (BoolCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/closevpn");
			if (closeSessionCommand != null)
			{
				if (closeSessionCommand.Found)
				{
					// Returning here skips reading every switch below, so a Close run carries only
					// the data source and session IDs.
					CommandLineHandler.consoleAction = Action.Close;
					return true;
				}
			}

			// "/filterTarget" is read before "/filter" returns, so the Filter action gets both
			// values.
			ValueCommandLineOption filterCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/filterTarget");
			if (filterCmd != null)
			{
				if (filterCmd.Values.Length > 0)
				{
					CommandLineHandler.filterTarget = filterCmd.Values[0];
				}
			}

			ValueCommandLineOption filterCmd1 = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/filter");
			if (filterCmd1 != null)
			{
				if (filterCmd1.Values.Length > 0)
				{
					CommandLineHandler.filter = filterCmd1.Values[0];
					CommandLineHandler.consoleAction = Action.Filter;
					return true;
				}
			}

			ValueCommandLineOption changePasswordCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/newPassword");
			ValueCommandLineOption registrationNameCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/registrationName");
			ValueCommandLineOption registrationSerialCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/registrationSerial");
			ValueCommandLineOption addTemplateConnectionFromFileCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/openTemplate");

			ValueCommandLineOption hostnameCMD = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/hostname");
			ValueCommandLineOption portCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch(StringTable.DecodeString(941198));
			ValueCommandLineOption userCMD = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/username");
			ValueCommandLineOption domainCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/domain");
			ValueCommandLineOption passwordCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/password");

			// Connection details and the tab title are stored before the password and registration
			// checks. This lets Open and OpenTemplate use them whichever branch is taken later.
			if (hostnameCMD != null)
			{
				if (hostnameCMD.Values.Length > 0)
				{
					CommandLineHandler.hostname = hostnameCMD.Values[0];
				}
			}

			if (portCmd != null)
			{
				if (portCmd.Values.Length > 0)
				{
					CommandLineHandler.port = portCmd.Values[0];
				}
			}

			if (userCMD != null)
			{
				if (userCMD.Values.Length > 0)
				{
					CommandLineHandler.userName = userCMD.Values[0];
				}
			}

			if (domainCmd != null)
			{
				if (domainCmd.Values.Length > 0)
				{
					CommandLineHandler.domain = domainCmd.Values[0];
				}
			}

			if (passwordCmd != null)
			{
				if (passwordCmd.Values.Length > 0)
				{
					CommandLineHandler.password = passwordCmd.Values[0];
				}
			}

			ValueCommandLineOption tabTitleCmd = (ValueCommandLineOption)CommandLine.GetCommandLineOptionBySwitch("/tabTitle");
			if (tabTitleCmd != null)
			{
				if (tabTitleCmd.Values.Length > 0)
				{
					CommandLineHandler.tabTitle = tabTitleCmd.Values[0];
				}
			}

			if (changePasswordCmd != null)
			{
				if (changePasswordCmd.Values.Length > 0)
				{
					CommandLineHandler.newPassword = changePasswordCmd.Values[0];
					CommandLineHandler.consoleAction = Action.ChangePassword;
					return true;
				}
			}

			// Giving either registration switch selects Register, but both must have values. A
			// leading ':' is trimmed from each value before StringUtils.RemoveQuotes is applied.
			if ((registrationNameCmd != null && registrationNameCmd.Values.Length > 0)
				|| (registrationSerialCmd != null && registrationSerialCmd.Values.Length > 0))
			{
				CommandLineHandler.consoleAction = Action.Register;

				if (registrationNameCmd == null || registrationNameCmd.Values.Length == 0)
				{
					ConsoleManagerWriteLine(Messages.ConsoleManagerTheNewRegistrationNameMustBeSpecified);
					return false;
				}

				if (registrationSerialCmd == null || registrationSerialCmd.Values.Length == 0)
				{
					ConsoleManagerWriteLine(Messages.ConsoleManagerTheNewRegistrationSerialNumberMustBeSpecified);
					return false;
				}

				CommandLineHandler.registrationName = StringUtils.RemoveQuotes(registrationNameCmd.Values[0].TrimStart(new Char[] { ':' }));
				CommandLineHandler.registrationSerial = StringUtils.RemoveQuotes(registrationSerialCmd.Values[0].TrimStart(new Char[] { ':' }));
			}
			else
			{
				// "/openTemplate" needs "/hostname" as well. Without a template value, the action
				// falls back to Open.
				if (addTemplateConnectionFromFileCmd != null)
				{
					if (addTemplateConnectionFromFileCmd.Values.Length > 0)
					{
						if (hostnameCMD == null || hostnameCMD.Values.Length == 0)
						{
							ConsoleManagerWriteLine(Messages.ConsoleManagerTheHostNameMustBeSpecified);
							return false;
						}

						CommandLineHandler.templateID = addTemplateConnectionFromFileCmd.Values[0];
						CommandLineHandler.consoleAction = Action.OpenTemplate;
						return true;
					}
				}

				CommandLineHandler.consoleAction = Action.Open;
			}

			return true;
		}

		/// <summary>
		/// Clears the parsed state and registers the switches again so a new argument list can be
		/// processed. The static fields set by earlier runs are not cleared here.
		/// </summary>
		public static void ResetCommandLine()
		{
			CommandLine.Reset();
			LoadCommandLines();
		}

		/// <summary>
		/// Returns null when args is null or empty, or when a single "/restart", "/debug" or
		/// "/forceupdate" was handled. When another instance is already running, the arguments go
		/// to LoadDataSources and the result is 0. Otherwise it returns the exit code from
		/// RunCommandLine, which may also be null.
		/// </summary>
		public static int? ProcessStartupArguments(String[] args)
		{
			int? result = null;

			if (args == null) return null;

			if (args.Length == 1)
			{
				string arg = args[0];

				if (StringUtils.AreCaseInsensitiveEquals(arg, "/restart"))
				{
					RestartSwitchFound = true;
					// "/restart" pauses this thread for 2 seconds before startup goes on.
					Thread.Sleep(2000);
				}
				else if (StringUtils.AreCaseInsensitiveEquals(arg, "/debug"))
				{
					//nothing
				}
				else if (StringUtils.AreCaseInsensitiveEquals(arg, "/forceupdate"))
				{
					Diagnostics2.Current2.OpenForceUpdateDialog();
				}
				else
				{
					if (!SingleInstanceGuard.EnsureSingleInstance(true))
					{
						Diagnostics2.CurrentUserScope.LoadDataSources(args);
						return 0;
					}

					result = RunCommandLine(new string[] { arg });
				}
			}
			else if (args.Length > 1)
			{
				if (!SingleInstanceGuard.EnsureSingleInstance(true))
				{
					Diagnostics2.CurrentUserScope.LoadDataSources(args);
					return 0;
				}
				result = RunCommandLine(args);
			}

			return result;
		}

		public static int? RunCommandLine(string[] args)
		{
			if (args.Length == 1)
			{
				string arg = args[0];

				if (File.Exists(arg))
				{
					return ConnectWithFile(arg);
				}
				else if (arg.StartsWith("rdmurl://", true, System.Globalization.CultureInfo.InvariantCulture))
				{
					return ConnectionUriParser.ApplyParsedUri(arg);
				}
			}

			ConsoleMode = true;

			ConsoleManagerWriteLine(String.Empty);
			ConsoleManagerWriteLine(Diagnostics2.CurrentUserScope.ApplicationName + StringTable.DecodeString(1181) + Diagnostics2.AppInfo.VersionText);
			ConsoleManagerWriteLine(String.Format(Messages.ConsoleManagerCopyright, DateTime.Now.Year));

			if (args.Length > 0)
			{
				if (CommandLine.Process(args))
				{
					return ProcessCommandLine();
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns -1 on failure, 0 on success, or null when the work was only stored on
		/// QuickConnect. Close, Filter, Register and OpenTemplate are sent on before the data
		/// source check, so they run without "/enterpriseDataSourceId". Open and ChangePassword
		/// need a data source and a paid edition.
		/// </summary>
		private static int? ProcessCommandLine()
		{
			if (!InitializeArguments())
			{
				return -1;
			}

			if (closeSwitchFound)
			{
				return ProcessErrorCommand();
			}

			// Runtime settings are applied before any action so the actions see current options.
			OptionManager.ApplyRuntimeSettings();

			if (consoleAction == Action.Close)
			{
				return DoClose();
			}
			if (consoleAction == Action.Filter)
			{
				return DoFilter();
			}
			if (consoleAction == Action.Register)
			{
				return DoRegister();
			}
			else if (consoleAction == Action.OpenTemplate)
			{
				return DoOpenTemplate();
			}

			if (CurrentDataSource == null)
			{
				Diagnostics2.Dialogs.LogError(Messages.ConsoleManagerDataSourceNotFound, false);
				ConsoleManagerWriteLine(Messages.ConsoleManagerDataSourceNotFound);
				return -1;
			}
			// The data source is opened and synced when the service has none, has a different one,
			// or has no connections loaded. This makes the Connections lookup below search the
			// requested data source.
			if (ConnectionService2.CurrentDataSource == null || ConnectionService2.CurrentDataSource.ID != CurrentDataSource.ID || ConnectionService2.AllConnections2.Length == 0)
			{
				Diagnostics2.SessionRecorder.OpenDataSourceFromId(CurrentDataSource.ID);

				if (ConnectionService2.CurrentDataSource.ID != CurrentDataSource.ID)
				{
					ConnectionService2.CurrentDataSource = CurrentDataSource;
				}
				ConnectionService2.SyncDataSource(CurrentDataSource);
			}

			// With no resolvable session IDs, only the data source and department are handed to
			// QuickConnect, and the result is null.
			if (ArrayUtils.IsNullOrEmpty(Connections))
			{
				QuickConnect.DataSourceID = CurrentDataSource.ID;
				if (!String.IsNullOrEmpty(department))
				{
					if (CurrentDataSource != null)
					{
						QuickConnect.Department = department;
					}
				}
				return null;
			}

			if (!LicenseManager.IsPaidEdition)
			{
				ConsoleManagerWriteLine(Messages.ConsoleManagerEnterpriseOnly);
				return -1;
			}

			switch (consoleAction)
			{
				case Action.Open: return PerformOpen();
				case Action.ChangePassword: return PerformChangePassword();
			}

			ConsoleManagerWriteLine(Messages.ConsoleManagerNoActionSpecified);
			return -1;
		}

		/// <summary>
		/// Each resolved connection is tried on its own. A connection that refuses the password is
		/// reported and skipped, and the method still returns 0 when at least one connection was
		/// resolved.
		/// </summary>
		private static int PerformChangePassword()
		{
			if (ArrayUtils.IsNullOrEmpty(Connections))
				return -1;

			foreach (Connection session in Connections)
			{
				if (session.SetPassword(newPassword))
				{
					ConnectionService2.SaveConnection(CurrentDataSource, session, null, ConnectionDataSourceDestination.Both, true);
					ConsoleManagerWriteLine(String.Format(Messages.ConsoleManagerPasswordChangedForX, session.Name));
				}
				else
				{
					ConsoleManagerWriteLine(String.Format(Messages.ConsoleManagerThePpasswordCantBeChangedForX, session.Name));
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the raw session IDs, not resolved connections, so the IDs need not exist in any
		/// data source; it returns -1 only when none were given.
		/// </summary>
		private static int? DoClose()
		{
			if (ArrayUtils.IsNullOrEmpty(connectionIDs))
				return -1;

			QuickConnect.ConnectionIDs = connectionIDs;
			QuickConnect.Close = true;
			return 0;
		}

		private static int? DoFilter()
		{
			QuickConnect.Filter = filter;
			QuickConnect.TabPageName = filterTarget;
			return null;
		}

		/// <summary>
		/// Embedded and folder-link connections are gathered for QuickConnect and switch the exit
		/// code to null. Other connections are opened directly with exit code 0. The connection
		/// details are copied to QuickConnect after the loop.
		/// </summary>
		private static int? PerformOpen()
		{
			if (ArrayUtils.IsNullOrEmpty(Connections))
				return -1;

			int? exitCode = 0;

			List<Guid> linkedConnectionIDs = new List<Guid>();

			QuickConnect.Action = ProtocolHandlerAction.Open;

			foreach (Connection connection in Connections)
			{
				if (connection.OpenEmbedded || connection.ConnectionType == ConnectionType.FolderLink)
				{
					QuickConnect.DataSourceID = CurrentDataSource.ID;

					linkedConnectionIDs.Add(connection.ID);

					exitCode = null;
					continue;
				}

				if (!OptionManager.CurrentOption.OpenSessionShortcutSilent)
				{
					ConsoleManagerWriteLine(String.Format(Messages.ConsoleManagerOpeningSessionX, connection.Name), false);
				}

				// Reads as (!optionAllows || meta != Default) ? meta == True : true. With the
				// option off, only a meta value of True gives true. With the option on and meta
				// Default it is true, and with meta False it is false.
				bool hasMultipleConnectionSet = !OptionManager.CurrentOption.AllowMultipleConnectionPerSession || connection.MetaInformation.AllowMultipleConnections != DefaultBoolean.Default ? connection.MetaInformation.AllowMultipleConnections == DefaultBoolean.True : true;

				// A connection limited to one instance that is a single non-type connection ends
				// the method with null. The remaining connections and the QuickConnect assignments
				// after the loop are then skipped.
				if (!hasMultipleConnectionSet)
				{
					if (ConnectionService2.IsSingleNonTypeConnection(connection))
					{
						if (OptionManager.CurrentOption.ReconnectOnDoubleClick)
						{
							if (ConnectionService2.NeedsPrompt(connection))
							{
								Diagnostics2.SessionRecorder.ReconnectSession(connection);
								return null;
							}
						}

						ConnectionService2.RefreshConnectionState(connection);
						return null;
					}
				}

				ConnectionService2.OpenConnection(connection, OpenConnectionMode.Default);
			}

			QuickConnect.ConnectionIDs = linkedConnectionIDs.ToArray();
			QuickConnect.TabPageName = tabTitle;
			QuickConnect.TabTitle = tabTitle;
			QuickConnect.TabPageName = filterTarget;
			QuickConnect.HostName = hostname;
			QuickConnect.PortText = port;
			QuickConnect.UserName = userName;
			QuickConnect.Domain = domain;
			QuickConnect.Password = StringUtils.ToSecureString(password);
			return exitCode;
		}

		/// <summary>
		/// Needs a paid edition, a template ID and a hostname. An embedded template only stores its
		/// values on QuickConnect and returns null. Any other template opens a quick connect
		/// straight away, with templateID passed as QuickConnectType.
		/// </summary>
		private static int? DoOpenTemplate()
		{
			if (!LicenseManager.IsPaidEdition)
			{
				ConsoleManagerWriteLine(String.Format(Messages.ConsoleManagerThisCommandCanOnlyBeUsedWithAnXEdition, LicenseManager.EnterpriseEditionName));
				return -1;
			}

			if (String.IsNullOrEmpty(templateID) || String.IsNullOrEmpty(hostname))
			{
				ConsoleManagerWriteLine(Messages.ConsoleManagerInvalidParameters);
				return -1;
			}

			Connection templateConnection = TemplateManager.FindTemplateById(templateID);

			if (templateConnection == null)
			{
				ConsoleManagerWriteLine(Messages.ConsoleManagerUnableToFindTheTemplate);
				return -1;
			}

			if (templateConnection.OpenEmbedded)
			{
				QuickConnect.TemplateID = templateID;
				QuickConnect.TabPageName = filterTarget;
				QuickConnect.TabTitle = tabTitle;
				QuickConnect.HostName = hostname;
				QuickConnect.PortText = port;
				QuickConnect.UserName = userName;
				QuickConnect.Domain = domain;
				QuickConnect.Password = StringUtils.ToSecureString(password);
				QuickConnect.Action = ProtocolHandlerAction.Open;
				return null;
			}

			// An empty port gives 0. "3389" gives 3389, and a non-numeric value such as "abc"
			// gives -1.
			int portValue = 0;
			if (!String.IsNullOrEmpty(port) && !int.TryParse(port, out portValue))
			{
				ConsoleManagerWriteLine(Messages.ConsoleManagerInvalidParameters);
				return -1;
			}

			if (QuickConnectHelper.OpenQuickConnect(new QuickConnectOptions() { TabTitle = tabTitle, HostName = hostname, Port = portValue, UserName = userName, Domain = domain, Password = StringUtils.ToSecureString(password), QuickConnectType = templateID }))
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// The name and serial are written to the current options before validation, because
		/// ValidateStoredSerial checks the stored values. Options are saved only when the result is
		/// a paid edition. Otherwise the validation error is printed and the result is -1.
		/// </summary>
		private static int DoRegister()
		{
			OptionManager.CurrentOption.RegistrationName = registrationName;
			OptionManager.CurrentOption.RegistrationSerial = registrationSerial;
			RegistrationError registrationError = LicenseManager.ValidateStoredSerial(true);

			if (LicenseManager.IsPaidEdition)
			{
				OptionManager.SaveOptions(false);
				ConsoleManagerWriteLine(Messages.ConsoleManagerRegistrationSuccessful);
				return 0;
			}

			ConsoleManagerWriteLine(Messages.ConsoleManagerInvalidSerialNumberSpecified);
			OptionManager.CurrentOption.RegistrationName = registrationName;
			OptionManager.CurrentOption.RegistrationSerial = registrationSerial;
			ConsoleManagerWriteLine(StringTable.DecodeString(940960) + registrationError.ToString());
			return -1;
		}

		/// <summary>
		/// A single connection is returned whatever its type. With more than one, it returns the
		/// first non-group connection whose type has a registered handler, then the first group,
		/// and otherwise null.
		/// </summary>
		private static Connection GetOpenableConnection(Connection[] listConnection)
		{
			if (ArrayUtils.IsNullOrEmpty(listConnection)) return null;
			if (listConnection.Length == 1) return listConnection[0];

			foreach (Connection connection in listConnection)
			{
				if (connection.ConnectionType != ConnectionType.Group)
				{
					if (ConnectionHandlerRegistry.IsSupported(connection.ConnectionType, connection.ConnectionSubType))
					{
						return connection;
					}
				}
			}

			foreach (Connection connection in listConnection)
			{
				if (connection.ConnectionType == ConnectionType.Group)
				{
					return connection;
				}
			}

			return null;
		}

		/// <summary>
		/// Extensions are compared in upper case. Three extensions are read as XML lists of
		/// connections, and the second of them also has its file deleted after reading, with delete
		/// errors ignored. ".RDP" files become a detached Remote Desktop connection. Any other
		/// file, or an RDP file that fails to parse, starts the forced updater and returns 0.
		/// </summary>
		private static int? ConnectWithFile(string file)
		{
			string ext = StringUtils.NullToEmpty(Path.GetExtension(file)).ToUpper();

			if (ext == StringTable.DecodeString(16633).ToUpper() || ext == StringTable.DecodeString(941269).ToUpper() || ext == StringTable.DecodeString(18693).ToUpper())
			{
				string txt = FileUtils.ReadAllText(file);
				// Text that is not XML is reported as an encrypted file and not deserialized.
				if (!SerializationUtils.IsXml(txt))
				{
					Diagnostics2.Dialogs.LogError(Messages.UnableToOpenEncryptedFile, false);
					return -1;
				}

				Connection[] lstConnection = (Connection[])ObjectSerializer.DeserializeFromString(txt, typeof(Connection[]), false, null);

				if (ext == StringTable.DecodeString(941269).ToUpper())
				{
					try
					{
						File.Delete(file);
					}
					catch { }
				}

				if (lstConnection.Length > 0)
				{
					Connection connection = GetOpenableConnection(lstConnection);
					if (connection == null) return -1;

					// Embedded connections are passed to QuickConnect with the whole list as
					// linked connections. Other connections are opened here.
					if (connection.OpenEmbedded)
					{
						QuickConnect.Connection = connection;
						QuickConnect.LinkedConnections = lstConnection;
						QuickConnect.Action = ProtocolHandlerAction.Open;
						return null;
					}

					ConnectionService2.OpenConnection(connection, OpenConnectionMode.Default);
					return 0;
				}
				return -1;
			}

			if (ext == ".RDP")
			{
				Connection connection = ConnectionService2.CreateConnection(ConnectionType.RemoteDesktop, false);
				connection.DisplayMode = ConnectionDisplayMode.Detach;
				if (ConnectionFileIO.ParseRdpFile(connection, file))
				{
					QuickConnect.Connection = connection;
					return null;
				}
			}

			try
			{
				AutoUpdater.StartUpdaterForce();
			}
			catch (Exception e)
			{
				Logger.LogException(e);

				Diagnostics2.Dialogs.LogError(Messages.ConsoleManagerTheApplicationIsUnableToExecuteTheAutoUpdate, false);
			}
			return 0;
		}

		/// <summary>
		/// Reached when "/close" or "/c" was given; it prints the help text and returns -1.
		/// </summary>
		private static int ProcessErrorCommand()
		{
			ConsoleManagerWriteLine(ConsoleHelpMessage, true);
			return -1;
		}

		#region Console Write Line
		/// <summary>
		/// Each console line is also logged at Info level before it is written to standard output.
		/// </summary>
		private static void ConsoleManagerWriteLine(string str, bool setMode = true)
		{
			Logger.HandleError(str, DebugLevel.Info, false);
			Console.WriteLine(str);
		}
		#endregion
	}
}
