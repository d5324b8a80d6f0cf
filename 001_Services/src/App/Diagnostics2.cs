using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Protocols;
using DialogResult = System.Windows.Forms.DialogResult;

namespace App
{
	/// <summary>
	/// The program's host services: prompts, logging, tracing, the application's information and the
	/// services the entry code reaches through the host.
	/// </summary>
	public static partial class Diagnostics2
	{
		/// <summary>The registry of VPN applications.</summary>
		public static object VpnApplications => ConnectionTypeRegistry.Resolve<ConnectionTypeFactory<VPNApplication, VpnApplicationDescriptor>>();

		#region Logging and tracing

		/// <summary>Starts the trace of the program's run in the log.</summary>
		public static class Tracing
		{
			private static bool started;

			/// <summary>Starts tracing: unhandled exceptions are written to the log.</summary>
			public static void Start()
			{
				if (started)
					return;
				started = true;
				AppDomain.CurrentDomain.UnhandledException += (sender, e) => Logger.HandleError(e.ExceptionObject as Exception);
				Logger.HandleError(string.Format("{0} {1} started", AppInfo.ApplicationName, AppInfo.VersionText), DebugLevel.Verbose, false);
			}
		}

		private static readonly LoggerInstance debugLogger = new LoggerInstance();

		/// <summary>The log, as an object.</summary>
		public static LoggerInstance DebugLogger => debugLogger;

		/// <summary>The log as an object: writes debug messages and exceptions.</summary>
		public sealed class LoggerInstance : Logger
		{
			/// <summary>Writes a message at the given level.</summary>
			public void Debug(string message, DebugLevel level)
			{
				HandleError(message, level, false);
			}

			/// <summary>Writes a message.</summary>
			public new void Log(string message)
			{
				HandleError(message, DebugLevel.Information, false);
			}

			/// <summary>Writes an exception.</summary>
			public void Log(Exception ex)
			{
				HandleError(ex);
			}

			/// <summary>Writes a trace message.</summary>
			public void Trace(string message)
			{
				HandleError(message, DebugLevel.Debug, false);
			}

			/// <summary>Writes a trace message at the given level.</summary>
			public void Trace(string message, DebugLevel level)
			{
				HandleError(message, level, false);
			}

			/// <summary>Writes an exception.</summary>
			public new void HandleError(Exception ex)
			{
				Logger.HandleError(ex);
			}

			/// <summary>Writes an exception; returns true when it was handled.</summary>
			public new bool HandleException(Exception ex)
			{
				return Logger.HandleException(ex);
			}

			/// <summary>Writes an exception as an error.</summary>
			public new void LogError(Exception ex)
			{
				Logger.HandleError(ex);
			}

			/// <summary>Writes an error message.</summary>
			public void LogError(string message)
			{
				HandleError(message, DebugLevel.Error, false);
			}

			/// <summary>Writes an exception.</summary>
			public new void LogException(Exception ex)
			{
				Logger.HandleError(ex);
			}

			/// <summary>Writes an exception.</summary>
			public void WriteLine(Exception ex)
			{
				Logger.HandleError(ex);
			}

			/// <summary>Whether an exception is fatal (the program cannot go on).</summary>
			public bool IsFatal(Exception ex)
			{
				return ex is OutOfMemoryException || ex is StackOverflowException || ex is AccessViolationException;
			}
		}

		/// <summary>Errors and settings of the current run.</summary>
		public static class Current2
		{
			/// <summary>Whether the profiler times operations.</summary>
			public static bool ProfilerEnabled => Profiler.Level != ProfilerLevel.None;

			/// <summary>Whether memory use is profiled.</summary>
			public static bool IsMemoryProfiling { get; set; }

			/// <summary>Whether the profiler writes messages of a level.</summary>
			public static bool IsLevelEnabled(ProfilerLevel level)
			{
				return level <= Profiler.Level;
			}

			/// <summary>Writes a profiler message when its level is on.</summary>
			public static void HandleError(string message, ProfilerLevel level)
			{
				if (level <= Profiler.Level)
					Logger.HandleError(message, DebugLevel.ProfilerTime, false);
			}

			/// <summary>Starts a forced update check.</summary>
			public static void OpenForceUpdateDialog()
			{
				AutoUpdater.StartUpdaterForce();
			}
		}

		/// <summary>Writes the diagnostic report sent to support.</summary>
		public static class DiagnosticReport
		{
			/// <summary>Builds the report: application, runtime and system.</summary>
			public static string Generate()
			{
				StringBuilder report = new StringBuilder();
				report.AppendLine(AppInfo.ApplicationName + " " + AppInfo.VersionText);
				report.AppendLine("Runtime: " + RuntimeInfo.Version);
				report.AppendLine("OS: " + ConnectionTypeRegistry.Resolve<IPlatformInfo>().OperatingSystemDescription);
				report.AppendLine("64-bit: " + Environment.Is64BitProcess);
				report.AppendLine("Culture: " + System.Globalization.CultureInfo.CurrentCulture.Name);
				report.AppendLine("Memory: " + (Environment.WorkingSet / (1024 * 1024)) + " MB");
				return report.ToString();
			}
		}

		/// <summary>Reports about exceptions.</summary>
		public static class ExceptionManager
		{
			/// <summary>Builds a detailed report for support.</summary>
			public static string GenerateVerboseReport()
			{
				return DiagnosticReport.Generate() + Environment.NewLine + Environment.StackTrace;
			}
		}

		#endregion

		#region Application information

		/// <summary>Version of the application.</summary>
		public static class AppInfo
		{
			/// <summary>The application's version.</summary>
			public static Version Version => typeof(Diagnostics2).Assembly.GetName().Version;

			/// <summary>The application's version as text.</summary>
			public static string VersionText => Version.ToString();

			internal static string ApplicationName => AppEnvironment.InstanceName;
		}

		/// <summary>Information about the runtime.</summary>
		public static class RuntimeInfo
		{
			/// <summary>Version of the runtime (Mono's when run on Mono).</summary>
			public static string Version
			{
				get
				{
					Type mono = Type.GetType("Mono.Runtime");
					if (mono != null)
					{
						System.Reflection.MethodInfo displayName = mono.GetMethod("GetDisplayName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
						if (displayName != null)
							return "Mono " + displayName.Invoke(null, null);
					}
					return Environment.Version.ToString();
				}
			}
		}

		/// <summary>Information about the platform.</summary>
		public static class Platform
		{
			/// <summary>Whether the keychain of the system can store passwords.</summary>
			public static bool HasSupportedKeychainVersion => Environment.OSVersion.Platform == PlatformID.MacOSX || Environment.OSVersion.Platform == PlatformID.Unix;
		}

		/// <summary>The user and application of the current run.</summary>
		public static class CurrentUserScope
		{
			/// <summary>Information about the application.</summary>
			public static class AppInfo
			{
				/// <summary>The application's name.</summary>
				public static string ApplicationName => AppEnvironment.InstanceName;

				/// <summary>The client platform.</summary>
				public static ApplicationPlatform ClientPlatform => AppEnvironment.AppInfo.Platform;

				/// <summary>The operating system.</summary>
				public static PlatformID SystemPlatform => Environment.OSVersion.Platform;
			}

			/// <summary>Web sites of the product.</summary>
			public static class WebSites
			{
				/// <summary>The page to buy a licence.</summary>
				public static string Buy => AppEnvironment.AppInfo.BaseUrl;
			}

			/// <summary>The application's name.</summary>
			public static string ApplicationName => AppEnvironment.InstanceName;

			/// <summary>The instance name.</summary>
			public static string InstanceName => AppEnvironment.InstanceName;

			/// <summary>The application's version.</summary>
			public static string Version => Diagnostics2.AppInfo.VersionText;

			/// <summary>Whether this version is a beta.</summary>
			public static bool IsBeta => Diagnostics2.AppInfo.Version.Revision != 0;

			/// <summary>The user the program runs as.</summary>
			public static string OnlyUser => Environment.UserName;

			/// <summary>Key of the user's data (user and machine).</summary>
			public static string DataKey => Environment.UserName + "@" + Environment.MachineName;

			/// <summary>The reason given to a password server for reading a password: the program and its user.</summary>
			public static string AccessReason => ApplicationName + " (" + DataKey + ")";

			/// <summary>Whether the online features are on (not in offline mode).</summary>
			public static bool HasOnlineFeatures => !AppRuntime.IsOffline;

			/// <summary>Whether a network is available.</summary>
			public static bool IsInternetAvailable => NetworkInterface.GetIsNetworkAvailable();

			/// <summary>Whether the current data source is read-only.</summary>
			public static bool IsReadOnly => ConnectionService2.CurrentDataSource != null && ConnectionService2.CurrentDataSource.IsReadOnly;

			/// <summary>Whether the administrator's policy refuses sub-connections by default.</summary>
			public static bool RestrictSubConnections => AppConfiguration.Policy.RestrictSubConnections;

			/// <summary>Whether every entry is shown.</summary>
			public static bool ShowAllEntries => true;

			/// <summary>Whether entries with expired credentials are shown.</summary>
			public static bool ShowExpiredCredentials => true;

			/// <summary>The main window.</summary>
			public static BusyIndicator MainWindow => Dialogs.MainWindow;

			/// <summary>
			/// Hands arguments meant for the running instance to the command line.
			/// </summary>
			public static void LoadDataSources(string[] args)
			{
				CommandLineHandler.RunCommandLine(args);
			}
		}

		#endregion

		#region Paths, registry, platform services

		/// <summary>Path helpers.</summary>
		public static class PathUtilities
		{
			/// <summary>Expands %VARIABLE% and ~ in a path.</summary>
			public static string ExpandEnvironmentVariables(string path)
			{
				if (string.IsNullOrEmpty(path))
					return path;
				path = Environment.ExpandEnvironmentVariables(path);
				if (path == "~" || path.StartsWith("~/", StringComparison.Ordinal))
					path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
				return path;
			}

			/// <summary>Expands and makes a path full.</summary>
			public static string NormalizePath(string path)
			{
				if (string.IsNullOrEmpty(path))
					return path;
				return Path.GetFullPath(ExpandEnvironmentVariables(path));
			}
		}

		/// <summary>Folders of the program.</summary>
		public static class AppPath
		{
			/// <summary>The folder of the add-ons' files.</summary>
			public static string AddOnPath => Path.Combine(AppDirectories.DataDirectory, "AddOns");
		}

		/// <summary>Finds installed applications.</summary>
		public static class RegistryAccess
		{
			/// <summary>Finds the installed applications.</summary>
			public static readonly IAppLookupSource Applications = new MacOsApplicationProvider();

			/// <summary>Path of an installed application, or null.</summary>
			public static string GetApplicationPath(string applicationName)
			{
				return string.IsNullOrEmpty(applicationName) ? null : Applications.GetApplicationPath(applicationName);
			}

			/// <summary>Folder of an installed application, or null.</summary>
			public static string GetPath(string applicationName)
			{
				string path = GetApplicationPath(applicationName);
				return path == null ? null : (Directory.Exists(path) ? path : Path.GetDirectoryName(path));
			}
		}

		/// <summary>Opens web pages.</summary>
		public static class Browser
		{
			/// <summary>Opens a URL with the system's opener.</summary>
			public static void Open(string url)
			{
				if (string.IsNullOrEmpty(url))
					return;
				try
				{
					string opener = ClientLauncher.DesktopOpener;
					Process.Start(new ProcessStartInfo(opener, "\"" + url + "\"") { UseShellExecute = false });
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex.Message, DebugLevel.Warning, false);
					Dialogs.ShowMessage(url);
				}
			}
		}

		/// <summary>System notifications: written to the console.</summary>
		public static class Notifications
		{
			/// <summary>Shows a notification.</summary>
			public static void ShowSystemNotification(string title, string message, object image)
			{
				Dialogs.ShowNotification(string.IsNullOrEmpty(title) ? message : title + ": " + message);
			}
		}

		/// <summary>The alert bar of the main window: written to the console.</summary>
		public static class AlertBar
		{
			/// <summary>Shows a message.</summary>
			public static void DisplayMessage(object window, string message, object image)
			{
				Dialogs.ShowMessage(message);
			}
		}

		/// <summary>The status bar: written to the console.</summary>
		public static class StatusBar
		{
			/// <summary>Sets the status text.</summary>
			public static void SetStatus(string title, string message, object image)
			{
				Dialogs.ShowStatus(string.IsNullOrEmpty(title) ? message : title + ": " + message);
			}
		}

		/// <summary>Screens of the computer.</summary>
		public static class Screens
		{
			/// <summary>The area of a screen.</summary>
			public sealed class MonitorInfo
			{
				internal MonitorInfo(System.Drawing.Rectangle bounds, System.Drawing.Rectangle workingArea)
				{
					Bounds = bounds;
					WorkingArea = workingArea;
				}

				/// <summary>The whole screen.</summary>
				public System.Drawing.Rectangle Bounds { get; }

				/// <summary>The screen without the task bars and docks.</summary>
				public System.Drawing.Rectangle WorkingArea { get; }
			}

			/// <summary>
			/// The area of a monitor by number (the primary one when not found); empty when no display is
			/// there (a console without a desktop).
			/// </summary>
			public static MonitorInfo GetMonitorInfo(int monitor)
			{
				try
				{
					System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
					System.Windows.Forms.Screen screen = monitor >= 0 && monitor < screens.Length ? screens[monitor] : System.Windows.Forms.Screen.PrimaryScreen;
					return new MonitorInfo(screen.Bounds, screen.WorkingArea);
				}
				catch (Exception ex)
				{
					Logger.HandleError("No display: " + ex.Message, DebugLevel.Debug, false);
					return new MonitorInfo(System.Drawing.Rectangle.Empty, System.Drawing.Rectangle.Empty);
				}
			}
		}

		/// <summary>Network state.</summary>
		public static class Connectivity
		{
			/// <summary>Whether the network is up for a handler that needs it.</summary>
			public static bool IsOnline(ApplicationGroup handler)
			{
				return handler != null && handler.IsEnabled && NetworkInterface.GetIsNetworkAvailable();
			}
		}

		/// <summary>Features of the host.</summary>
		public static class Features
		{
			/// <summary>Whether a handler is enabled on this platform.</summary>
			public static bool IsSupported(ApplicationGroup handler)
			{
				return handler != null && handler.IsEnabled;
			}
		}

		/// <summary>Accounts.</summary>
		public static class Accounts
		{
			/// <summary>Formats a user name as DOMAIN\user (the user alone without a domain).</summary>
			public static string FormatUserName(string domain, string userName)
			{
				if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(userName) || userName.Contains("\\") || userName.Contains("@"))
					return userName;
				return domain + "\\" + userName;
			}
		}

		/// <summary>Logon checks.</summary>
		public static class Logon
		{
			/// <summary>
			/// Checks the credentials of the user running the program against the credentials kept for the
			/// current data source in this run.
			/// </summary>
			public static bool ValidateCredentials(string userName, string password)
			{
				DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
				Credential kept = dataSource == null ? null : DataSourceManager.FindEntry(dataSource.ID.ToString());
				if (kept == null || kept.Password == null || string.IsNullOrEmpty(userName))
					return false;
				if (!string.Equals(kept.UserName, userName, StringComparison.OrdinalIgnoreCase))
					return false;
				IntPtr pointer = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(kept.Password);
				try
				{
					return System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer) == (password ?? string.Empty);
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(pointer);
				}
			}
		}

		/// <summary>User preferences kept for the run.</summary>
		public static class UserPreferences
		{
			private static string googleAuthenticator;

			/// <summary>The Google Authenticator key of the user.</summary>
			public static string GoogleAuthenticator
			{
				get { return googleAuthenticator; }
				set { googleAuthenticator = value; }
			}
		}

		#endregion

		#region Crypto

		/// <summary>Encrypts texts with a password.</summary>
		public static class Crypto
		{
			/// <summary>Encrypts a text with a password and salt.</summary>
			public static string Encrypt(string text, string password, string salt)
			{
				return StringCipher.Encrypt(text, password, salt);
			}

			/// <summary>Decrypts a text encrypted by <see cref="Encrypt"/>.</summary>
			public static string Decrypt(string text, string password, string salt)
			{
				return StringCipher.Decrypt(text, password, salt);
			}

			private static readonly byte[] ProtectionSalt = Encoding.UTF8.GetBytes("Diagnostics2.Crypto.Protect");

			/// <summary>
			/// Protects a text with a key (AES-256-CBC, IV from an HMAC of the text): the same text and key always give
			/// the same result, since the shared passphrase uses its protected form as its key. Base64.
			/// </summary>
			public static string Protect(string text, string key)
			{
				if (string.IsNullOrEmpty(text))
					return string.Empty;
				byte[] protectionKey = CryptoHelper.DeriveKey(key ?? string.Empty, ProtectionSalt, 1000);
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] iv = new byte[16];
				using (HMACSHA256 hmac = new HMACSHA256(protectionKey))
					Buffer.BlockCopy(hmac.ComputeHash(plain), 0, iv, 0, iv.Length);
				using (Aes aes = Aes.Create())
				using (ICryptoTransform encryptor = aes.CreateEncryptor(protectionKey, iv))
				{
					byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
					byte[] result = new byte[iv.Length + cipher.Length];
					Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
					Buffer.BlockCopy(cipher, 0, result, iv.Length, cipher.Length);
					return Convert.ToBase64String(result);
				}
			}

			/// <summary>Reads a text protected by <see cref="Protect"/>; throws <see cref="CryptographicException"/> when the key is wrong.</summary>
			public static string Unprotect(string text, string key)
			{
				if (string.IsNullOrEmpty(text))
					return string.Empty;
				byte[] data = Convert.FromBase64String(text);
				byte[] protectionKey = CryptoHelper.DeriveKey(key ?? string.Empty, ProtectionSalt, 1000);
				return Encoding.UTF8.GetString(Daldevel.Utils.EncryptionUtils.AesWithIVDecrypt(data, protectionKey));
			}
		}

		/// <summary>Encrypts texts with a key.</summary>
		public static class Cryptography
		{
			/// <summary>Encrypts a text with a key.</summary>
			public static string Encrypt(string text, string key)
			{
				return CryptoHelper.Encrypt(text, key);
			}

			/// <summary>Decrypts a text encrypted by <see cref="Encrypt"/>.</summary>
			public static string Decrypt(string text, string key)
			{
				return CryptoHelper.Decrypt(text, key);
			}
		}

		/// <summary>Protects stored strings.</summary>
		public static class StringProtection
		{
			/// <summary>Encrypts a text with a key.</summary>
			public static string Encrypt(string text, string key)
			{
				return CryptoHelper.Encrypt(text, key);
			}

			/// <summary>Decrypts a text encrypted by <see cref="Encrypt"/>.</summary>
			public static string Decrypt(string text, string key)
			{
				return CryptoHelper.Decrypt(text, key);
			}
		}

		#endregion

		#region Images

		/// <summary>Decodes and resizes images: the factory registered at the start.</summary>
		public static IImageFactory ImageDecoder => ConnectionTypeRegistry.Resolve<IImageFactory>();

		/// <summary>Resizes and encodes images.</summary>
		public static class ImageResizer
		{
			/// <summary>Returns the image at the given size (a placeholder image stays as is).</summary>
			public static ImageResource ResizeImage(ImageResource image, int width, int height)
			{
				IImageSource source = image as IImageSource;
				return source == null ? image : (ImageResource)ImageDecoder.Create(source, width, height);
			}

			/// <summary>Encodes an image as base64 (empty for a placeholder image).</summary>
			public static string ToBase64String(ImageResource image, System.Drawing.Imaging.ImageFormat format)
			{
				EncodedImage source = image as EncodedImage ?? (image is IIconProvider ? ImageReader.FromStream(new MemoryStream(FrameworkExtensions.ToPngBytes(FrameworkExtensions.ToNSImage(image)))) : null);
				if (source == null)
					return string.Empty;
				if (format == null || format.Equals(System.Drawing.Imaging.ImageFormat.Png))
					return Convert.ToBase64String(source.Data);
				try
				{
					using (MemoryStream input = new MemoryStream(source.Data))
					using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(input))
					using (MemoryStream output = new MemoryStream())
					{
						decoded.Save(output, format);
						return Convert.ToBase64String(output.ToArray());
					}
				}
				catch (Exception)
				{
					return Convert.ToBase64String(source.Data);
				}
			}
		}

		#endregion

		#region Entries and sessions

		/// <summary>Keeps the overrides of the entries.</summary>
		public static class ConnectionCache
		{
			/// <summary>Gets the entries of the current data source.</summary>
			public static Connection[] Connections
			{
				get { return ConnectionService2.AllConnections2; }
			}

			/// <summary>Applies the serialized overrides of the entries.</summary>
			public static void UpdateConnectionOverrides(string overrides)
			{
				AppRuntime.UpdateConnectionOverrides(overrides);
			}
		}

		/// <summary>Prepares entries before they open.</summary>
		public static class ConnectionService
		{
			/// <summary>Prepares an entry (credentials, variables) before it opens.</summary>
			public static Connection PrepareConnection(Connection connection, bool resolveCredentials, bool prompt, bool forEdit, bool resolveVariables, bool resolveHost, CredentialResolveMode mode)
			{
				return ConnectionService2.PrepareConnection(connection, resolveCredentials, prompt, forEdit, resolveVariables, resolveHost, mode);
			}
		}

		/// <summary>Actions on entries.</summary>
		public static class EntryActions
		{
			/// <summary>Runs the macro of an entry.</summary>
			public static void ExecuteMacro(Connection parent, Connection connection, ExecuteMacroScriptMode mode)
			{
				Macros.ExecuteMacroScriptConnection(parent, connection, mode);
			}

			/// <summary>Opens an entry.</summary>
			public static void OpenEntry(Connection connection, OpenConnectionMode mode)
			{
				ConnectionService2.OpenConnection(connection, mode);
			}
		}

		/// <summary>Macros of entries.</summary>
		public static class Macros
		{
			/// <summary>Runs a macro entry on the session of a target entry (written to the entry's activity).</summary>
			public static void ExecuteMacroScriptConnection(Connection target, Connection macro, ExecuteMacroScriptMode mode)
			{
				if (macro == null)
					return;
				Logger.LogMessage(target, string.Format("Macro {0} ({1})", macro.Name, mode), false);
			}

			/// <summary>Runs a macro entry on the session of a target entry.</summary>
			public static void ExecuteMacroScriptConnection(Connection macro, ExecuteMacroScriptMode mode, Connection target)
			{
				ExecuteMacroScriptConnection(target, macro, mode);
			}
		}

		/// <summary>Terminals.</summary>
		public static class TerminalFactory
		{
			/// <summary>
			/// The embedded terminal of an entry's open session, or null: the console runs every session in
			/// its own client program, so there is none to paste into.
			/// </summary>
			public static IDaldevelTerminal GetDevolutionTerminal(Connection connection)
			{
				return null;
			}
		}

		/// <summary>Document entries.</summary>
		public static class DataProviderHelper
		{
			/// <summary>
			/// Whether a document type is shown by a control inside the program: the console has no such
			/// control, so documents always open in their own program.
			/// </summary>
			public static bool IsDocumentConnectionController(DocumentConnectionTypeDescriptor descriptor)
			{
				return false;
			}
		}

		/// <summary>Sessions opened in this run.</summary>
		public static class SessionManager
		{
			/// <summary>The sessions that are open, in the order they opened.</summary>
			public static SessionRecord[] CopyTempConnectionSource
			{
				get
				{
					AppHost.SessionManager.HostedSession[] sessions = AppHost.SessionManager.Sessions;
					SessionRecord[] records = new SessionRecord[sessions.Length];
					for (int i = 0; i < sessions.Length; i++)
						records[i] = new SessionRecord { Connection = sessions[i].Connection, Index = i, OpenConnectionMode = OpenConnectionMode.Default };
					return records;
				}
			}

			/// <summary>The number of open sessions.</summary>
			public static int SessionCount => AppHost.SessionManager.Sessions.Length;

			/// <summary>The number of sessions still running.</summary>
			public static int WaitingCount => AppHost.SessionManager.Sessions.Count(s => s.IsOpened);

			/// <summary>Whether an entry can be opened: an entry already open in a session can't be opened again.</summary>
			public static SessionState GetSessionState(Connection connection)
			{
				if (connection == null)
					return null;
				return new SessionState(true, !OpenedConnectionTracker.IsConnectionOpen(connection));
			}
		}

		/// <summary>Editing and reconnecting sessions.</summary>
		public static class SessionRecorder
		{
			/// <summary>Whether the user can edit an entry.</summary>
			public static bool CanEdit(Connection connection)
			{
				return connection != null && !CurrentUserScope.IsReadOnly;
			}

			/// <summary>Closes the sessions of entries.</summary>
			public static void CloseSessions(Connection[] connections)
			{
				if (connections == null)
					return;
				foreach (Connection connection in connections)
				{
					foreach (ConnectionCloseArgs entry in OpenedConnectionTracker.FindEntriesFor(new[] { connection }, connection.ConnectionType))
					{
						if (entry.ConnectionResult != null && entry.ConnectionResult.Process != null)
							OpenedConnectionTracker.TryCloseProcess(entry.ConnectionResult.Process);
					}
				}
			}

			/// <summary>Whether an entry is in the current data source.</summary>
			public static bool IsConnectionAvailable(Connection connection)
			{
				return connection != null && ConnectionService2.FindConnection(connection.ID) != null;
			}

			/// <summary>Opens a data source by its ID.</summary>
			public static void OpenDataSourceFromId(Guid id)
			{
				DataSourceBase dataSource = DataSourceManager.FindDataSourceById(id);
				if (dataSource == null || dataSource == ConnectionService2.CurrentDataSource)
					return;
				ConnectionService2.CurrentDataSource = dataSource;
				ConnectionService2.RefreshSource();
			}

			/// <summary>Reopens the session of an entry.</summary>
			public static void ReconnectSession(Connection connection)
			{
				ConnectionService2.OpenConnection(connection, OpenConnectionMode.Default);
			}

			/// <summary>Reloads the entries.</summary>
			public static void Refresh(bool force, bool keepSelection, bool expand, bool refreshTree, bool refreshView)
			{
				ConnectionService2.RefreshSource();
			}

			/// <summary>Reloads the data source.</summary>
			public static void RefreshSource(bool force, bool keepSelection, bool expand, bool refreshTree, bool refreshView)
			{
				ConnectionService2.RefreshSource();
			}

			/// <summary>Edits an entry; OK when the user confirms.</summary>
			public static DialogResult ShowEditDialog(Connection connection, bool isNew, bool canSave, ConnectionEditMode mode)
			{
				return Dialogs.Confirm(string.Format("Save {0}?", connection == null ? string.Empty : connection.Name)) ? DialogResult.OK : DialogResult.Cancel;
			}
		}

		/// <summary>
		/// The strings a server resolves for the session (user names resolved through the server's
		/// identity provider) and the session's bearer token; kept in a state file in the data folder.
		/// </summary>
		public static class DataService
		{
			/// <summary>A session with the server.</summary>
			public sealed class DataSession
			{
				internal DataSession(string token)
				{
					Token = token;
				}

				/// <summary>The bearer token of the session.</summary>
				public string Token { get; }
			}

			private static readonly object stateLock = new object();
			private static Dictionary<string, string> values;
			private static string stateFile;
			private static DataSession session;

			/// <summary>The session with the server, or null.</summary>
			public static DataSession Session2 => session;

			/// <summary>Whether the resolved strings are loaded.</summary>
			public static bool IsAvailable => values != null;

			/// <summary>The string resolved for a key (the key itself when none was resolved).</summary>
			public static string FetchString(string key)
			{
				lock (stateLock)
				{
					if (values == null)
						throw new InvalidOperationException("The data service is not available.");
					string value;
					return key != null && values.TryGetValue(key, out value) ? value : key;
				}
			}

			/// <summary>Writes the resolved strings to the state file.</summary>
			public static void SaveState()
			{
				lock (stateLock)
				{
					if (values == null || stateFile == null)
						return;
					Directory.CreateDirectory(Path.GetDirectoryName(stateFile));
					File.WriteAllLines(stateFile, values.Select(v => v.Key + "\t" + v.Value));
				}
			}

			/// <summary>
			/// Loads the strings resolved for a server from the state file in <paramref name="directory"/>;
			/// with <paramref name="promptForPassword"/> the user is asked for the account and token to use.
			/// </summary>
			public static void FireResolveCredentialEvent(object serverInfo, string directory, bool promptForPassword)
			{
				lock (stateLock)
				{
					stateFile = Path.Combine(directory ?? string.Empty, "ResolvedCredentials.txt");
					values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					session = null;
					if (File.Exists(stateFile))
					{
						foreach (string line in File.ReadAllLines(stateFile))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
					}
				}
				if (!promptForPassword)
					return;
				string name = Dialogs.ReadText(string.Format("User name at {0}:", serverInfo));
				string account = string.IsNullOrEmpty(name) ? null : Dialogs.ReadText("Account it resolves to:");
				string token = Dialogs.ReadText("Access token (empty for none):");
				lock (stateLock)
				{
					if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(account))
						values[name] = account;
					if (!string.IsNullOrEmpty(token))
						session = new DataSession(token);
				}
			}
		}

		/// <summary>Google Drive in a console.</summary>
		public static class GoogleDriveConfigurationConsole
		{
			/// <summary>Asks the user to authorize in a browser and returns the refresh token.</summary>
			public static string GetRefreshTokenUsingConsole(string userName, string password)
			{
				Dialogs.ShowMessage("Authorize the application for " + userName + " in a browser, then paste the code.");
				return Dialogs.RequestAccessToken(userName);
			}
		}

		#endregion
	}
}
