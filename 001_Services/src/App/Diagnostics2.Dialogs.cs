using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace App
{
	public static partial class Diagnostics2
	{
		private static readonly ConsoleDialogs dialogs = new ConsoleDialogs();

		/// <summary>The program's prompts.</summary>
		public static ConsoleDialogs Dialogs => dialogs;

		/// <summary>
		/// The program's prompts. The program runs in a console: a message is written to standard output
		/// (errors to standard error) and a question reads its answer from standard input; a closed or
		/// empty input answers "cancel" or "no".
		/// </summary>
		public sealed partial class ConsoleDialogs
		{
			internal ConsoleDialogs()
			{
			}

			private static readonly object consoleLock = new object();
			private static readonly BusyIndicator mainView = new BusyIndicator();
			private static bool isInitialized;
			private static bool isShowingError;
			private static bool messageShown;
			private static int waitProgressDelay;
			private static string status;

			#region Console helpers

			/// <summary>
			/// Writes a line to standard output, or to standard error for an error.
			/// </summary>
			private static void Write(string message, bool isError = false)
			{
				lock (consoleLock)
				{
					if (isError)
						Console.Error.WriteLine(message);
					else
						Console.Out.WriteLine(message);
				}
			}

			/// <summary>
			/// Writes a question and reads the answer line; null when standard input is closed.
			/// </summary>
			private static string ReadLine(string prompt, bool secret = false)
			{
				lock (consoleLock)
				{
					Console.Out.Write(prompt + " ");
					Console.Out.Flush();
					if (!secret || Console.IsInputRedirected)
						return Console.In.ReadLine();

					StringBuilder text = new StringBuilder();
					while (true)
					{
						ConsoleKeyInfo key = Console.ReadKey(true);
						if (key.Key == ConsoleKey.Enter)
							break;
						if (key.Key == ConsoleKey.Backspace)
						{
							if (text.Length > 0)
								text.Length--;
						}
						else if (key.KeyChar != '\0')
							text.Append(key.KeyChar);
					}
					Console.Out.WriteLine();
					return text.ToString();
				}
			}

			/// <summary>
			/// Asks a yes/no question; null when the input is closed or the answer is empty.
			/// </summary>
			private static bool? ReadYesNo(string question)
			{
				string answer = ReadLine(question + " [y/n]");
				if (string.IsNullOrWhiteSpace(answer))
					return null;
				answer = answer.Trim().ToLowerInvariant();
				return answer == "y" || answer == "yes";
			}

			/// <summary>
			/// Lets the user pick one of the given choices by number; -1 when cancelled.
			/// </summary>
			private static int ReadChoice(string question, IList<string> choices)
			{
				if (!string.IsNullOrEmpty(question))
					Write(question);
				for (int i = 0; i < choices.Count; i++)
					Write(string.Format("  {0}) {1}", i + 1, choices[i]));
				string answer = ReadLine("Choice (empty to cancel):");
				int index;
				if (answer == null || !int.TryParse(answer.Trim(), out index) || index < 1 || index > choices.Count)
					return -1;
				return index - 1;
			}

			/// <summary>Asks for a line of text; null when standard input is closed.</summary>
			internal string ReadText(string prompt)
			{
				return ReadLine(prompt);
			}

			private static DialogResult ToYesNo(bool? answer)
			{
				return answer == true ? DialogResult.Yes : DialogResult.No;
			}

			#endregion

			#region State

			/// <summary>Whether <see cref="Initialize"/> ran.</summary>
			public bool IsInitialized => isInitialized;

			/// <summary>Whether prompts can be shown.</summary>
			public bool IsReady => isInitialized;

			/// <summary>Whether a console is there to show prompts.</summary>
			public bool IsUiAvailable => isInitialized && !IsUnattended;

			/// <summary>
			/// Whether the program runs without a user: set by the environment variable
			/// <c>RDM_UNATTENDED</c> ("1" or "true").
			/// </summary>
			public bool IsUnattended
			{
				get
				{
					string value = Environment.GetEnvironmentVariable("RDM_UNATTENDED");
					return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
				}
			}

			/// <summary>Whether an error is being shown.</summary>
			public bool IsShowingError => isShowingError;

			/// <summary>Whether a message can be shown now.</summary>
			public bool CanShowMessage => isInitialized && !isShowingError;

			/// <summary>The console shows a busy message for long operations.</summary>
			public bool SupportsBusyIndicator => true;

			/// <summary>Whether a licence message was shown in this run.</summary>
			public bool MessageShown
			{
				get { return messageShown; }
				set { messageShown = value; }
			}

			/// <summary>The entry view mode: the console shows every entry.</summary>
			public ViewMode CurrentViewMode => ViewMode.None;

			/// <summary>The console's main view.</summary>
			public BusyIndicator MainView => mainView;

			/// <summary>The console's main window.</summary>
			public BusyIndicator MainWindow => mainView;

			/// <summary>Receives the notifications about entries.</summary>
			public BusyIndicator ConnectionNotifier => mainView;

			/// <summary>The entry tree view.</summary>
			public BusyIndicator NavigationView => mainView;

			/// <summary>The data-source view.</summary>
			public BusyIndicator DataSources => mainView;

			/// <summary>
			/// Prepares the prompts.
			/// </summary>
			public void Initialize()
			{
				isInitialized = true;
			}

			/// <summary>Returns whether a licence message was shown in this run.</summary>
			public bool WasMessageShown()
			{
				return messageShown;
			}

			/// <summary>Tells whether licence messages are forced; true when they may be shown.</summary>
			public bool GetMessageSettings(out bool isForced)
			{
				isForced = false;
				return CanShowMessage;
			}

			/// <summary>Ends the program.</summary>
			public void QuitApplication()
			{
				AppEnvironment.IsClosing = true;
				AppEnvironment.CleanupOnExit();
				Environment.Exit(0);
			}

			#endregion

			#region Threads and waits

			/// <summary>Runs an action; the console has no UI thread, so it runs now.</summary>
			public void Invoke(Action action)
			{
				action?.Invoke();
			}

			/// <summary>Runs an action on the main thread (now).</summary>
			public void InvokeOnMainThread(Action action)
			{
				action?.Invoke();
			}

			/// <summary>Runs an action on the main thread (now).</summary>
			public void RunOnMainThread(Action action)
			{
				action?.Invoke();
			}

			/// <summary>Runs an action on the UI thread (now).</summary>
			public void RunOnUiThread(Action action)
			{
				action?.Invoke();
			}

			/// <summary>Runs an action on the UI thread (now).</summary>
			public void InvokeOnUiThread(Action action)
			{
				action?.Invoke();
			}

			/// <summary>Runs an action and logs an exception instead of throwing it.</summary>
			public void SafeInvoke(Action action)
			{
				try
				{
					action?.Invoke();
				}
				catch (Exception ex)
				{
					Logger.HandleError(ex);
				}
			}

			/// <summary>Waits the given milliseconds.</summary>
			public void Sleep(int milliseconds)
			{
				if (milliseconds > 0)
					Thread.Sleep(milliseconds);
			}

			/// <summary>Waits the given milliseconds.</summary>
			public void Wait(int milliseconds)
			{
				Sleep(milliseconds);
			}

			/// <summary>Waits the given seconds.</summary>
			public void WaitSeconds(int seconds)
			{
				Sleep(seconds * 1000);
			}

			/// <summary>Waits the given milliseconds before going on.</summary>
			public void CallDelay(int milliseconds)
			{
				Sleep(milliseconds);
			}

			/// <summary>Waits the time a session window needs to appear.</summary>
			public void WaitForAsyncFormToAppear(int milliseconds)
			{
				Sleep(milliseconds);
			}

			#endregion

			#region Status and progress

			/// <summary>Shows a status message.</summary>
			public void ShowStatus(string message)
			{
				ShowStatus(message, 0);
			}

			/// <summary>Shows a status message (once while it stays the same).</summary>
			public void ShowStatus(string message, int delay)
			{
				if (string.IsNullOrEmpty(message) || message == status)
					return;
				status = message;
				Write(message);
			}

			/// <summary>Clears the status message.</summary>
			public void HideStatus()
			{
				status = null;
			}

			/// <summary>Shows a status message for a work done on another thread.</summary>
			public void StartForThread(string message)
			{
				ShowStatus(message, 0);
			}

			/// <summary>Shows a status message for a work done on another thread.</summary>
			public void StartForThread(string message, int delay)
			{
				ShowStatus(message, delay);
			}

			/// <summary>Ends the status shown by <see cref="StartForThread(string)"/>.</summary>
			public void End()
			{
				HideStatus();
			}

			/// <summary>Shows a progress message.</summary>
			public void ShowProgressWindow(string message, int delay)
			{
				ShowStatus(message, delay);
			}

			/// <summary>Hides the progress message.</summary>
			public void HideProgressWindow()
			{
				HideStatus();
			}

			/// <summary>Sets the delay before a wait message is shown.</summary>
			public void SetWaitProgressDelay(int delay)
			{
				waitProgressDelay = delay;
			}

			/// <summary>Runs an action while a wait message is shown.</summary>
			public void ShowWaitProgress(string message, Action action)
			{
				ShowWaitProgress(message, action, null);
			}

			/// <summary>
			/// Runs an action while a wait message is shown; the message is written when the action lasts
			/// longer than the wait delay.
			/// </summary>
			public void ShowWaitProgress(string message, Action action, WaitProgressOptions options)
			{
				using (Timer timer = new Timer(_ => { if (!string.IsNullOrEmpty(message)) Write(message); }, null, waitProgressDelay, Timeout.Infinite))
				{
					action?.Invoke();
				}
			}

			/// <summary>
			/// Runs a work that reports, through the worker it gets, how many of the <paramref name="total"/>
			/// items are done; the progress is written every tenth. The completion action runs afterwards.
			/// </summary>
			public void RunWithProgress(string message, int total, Action<System.ComponentModel.BackgroundWorker> work, Action completed)
			{
				Write(message);
				int lastTenth = 0;
				using (System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true })
				{
					worker.ProgressChanged += (sender, e) =>
					{
						int tenth = total > 0 ? e.ProgressPercentage * 10 / total : 10;
						if (tenth > lastTenth)
						{
							lastTenth = tenth;
							Write(string.Format("{0} {1}/{2}", message, e.ProgressPercentage, total));
						}
					};
					work?.Invoke(worker);
				}
				completed?.Invoke();
			}

			/// <summary>The message of a right check; with <paramref name="withQuestion"/> followed by what to do next.</summary>
			public string FormatResultMessage(CurrentUser2.RightResult result, bool withQuestion)
			{
				if (result == null)
					return string.Empty;
				string message = string.IsNullOrEmpty(result.Message) ? result.ToString() : result.Message;
				return withQuestion ? message + Environment.NewLine + "Skip this entry, skip all or cancel?" : message;
			}

			#endregion

			#region Messages

			/// <summary>Shows the state of the licence (trial, edition, upgrade period).</summary>
			public void ShowMessage()
			{
				string message = LicenseManager.GetTrialMessage();
				if (string.IsNullOrEmpty(message))
				{
					string upgrade = LicenseManager.GetUpgradeMessage();
					message = LicenseManager.EditionLabel + (string.IsNullOrEmpty(upgrade) ? string.Empty : " - " + upgrade);
				}
				Write(message);
				messageShown = true;
			}

			/// <summary>Shows a message.</summary>
			public void ShowMessage(string message)
			{
				Write(message);
			}

			/// <summary>Checks the browser extensions and shows the state of each.</summary>
			public void RunExtensionCheck()
			{
				Write("Chrome: " + ExtensionDetector.GetChromeExtensionStatus());
				Write("Edge: " + ExtensionDetector.GetEdgeExtensionStatus());
				Write("Safari: " + ExtensionDetector.GetSafariExtensionStatus());
				Write(ExtensionDetector.BrowserName + ": " + ExtensionDetector.GetFirefoxExtensionStatus());
			}

			/// <summary>Shows a message, as a warning when asked.</summary>
			public void ShowMessage(string message, bool isWarning)
			{
				if (isWarning)
					ShowWarning(message);
				else
					Write(message);
				messageShown = true;
			}

			/// <summary>
			/// Shows a message; a message that is a question (ends with "?") is answered yes or no. True
			/// for a plain message or a yes.
			/// </summary>
			public bool Show(string message)
			{
				if (message != null && message.TrimEnd().EndsWith("?", StringComparison.Ordinal))
					return ReadYesNo(message) == true;
				Write(message);
				return true;
			}

			/// <summary>Shows a message.</summary>
			public void MessageBoxShow(string message)
			{
				Write(message);
			}

			/// <summary>Shows a message that needs no answer.</summary>
			public void DisplayMessageBoxOk(string message)
			{
				Write(message);
			}

			/// <summary>Shows an information.</summary>
			public void ShowInformation(string message)
			{
				Write(message);
			}

			/// <summary>Shows a notification.</summary>
			public void ShowNotification(string message)
			{
				Write(message);
			}

			/// <summary>Shows a notification.</summary>
			public void ShowDialogNotification(string message)
			{
				Write(message);
			}

			/// <summary>Shows the message set on an entry before it opens.</summary>
			public void PromptMessageDisplay(string message)
			{
				Write(message);
			}

			/// <summary>Shows a message with a link to follow.</summary>
			public void ShowLinkMessage(string message, string link, object image)
			{
				Write(message);
				Write(link);
			}

			/// <summary>Shows a warning; the answer is OK (the warning asks nothing).</summary>
			public DialogResult ShowWarning(string message)
			{
				Write("Warning: " + message);
				return DialogResult.OK;
			}

			/// <summary>Shows a warning; <paramref name="log"/> also writes it to the log. True once shown.</summary>
			public bool ShowWarning(string message, bool log)
			{
				if (log)
					Logger.HandleError(message, DebugLevel.Warning, false);
				Write("Warning: " + message);
				return true;
			}

			/// <summary>Writes a warning to the log.</summary>
			public void WriteWarning(string message)
			{
				Logger.HandleError(message, DebugLevel.Warning, false);
			}

			/// <summary>Shows an error.</summary>
			public void ShowError(string message)
			{
				isShowingError = true;
				try
				{
					Write("Error: " + message, true);
				}
				finally
				{
					isShowingError = false;
				}
			}

			/// <summary>Shows an error; <paramref name="log"/> also writes it to the log.</summary>
			public void ShowError(string message, bool log)
			{
				if (log)
					Logger.HandleError(message, DebugLevel.Error, false);
				ShowError(message);
			}

			/// <summary>
			/// Shows an error about a data source; with <paramref name="canRetry"/> the user can retry.
			/// </summary>
			public DialogResult ShowError(object source, string message, bool canRetry)
			{
				ShowError(message);
				if (!canRetry)
					return DialogResult.OK;
				return ReadYesNo("Retry?") == true ? DialogResult.Retry : DialogResult.Cancel;
			}

			/// <summary>Shows an error.</summary>
			public void Error(string message)
			{
				ShowError(message);
			}

			/// <summary>
			/// Shows a connection error; Retry to try again, Cancel to stop.
			/// </summary>
			public DialogResult ShowConnectionError(object dataSource, string message, bool canRetry)
			{
				return ShowError(dataSource, message, canRetry);
			}

			/// <summary>Shows an exception; Retry to try again.</summary>
			public DialogResult ShowExceptionMessage(Exception ex)
			{
				return ShowError(null, ex == null ? string.Empty : ex.Message, true);
			}

			/// <summary>
			/// Shows an error of a data source with more information; with <paramref name="canRetry"/> the
			/// user can choose Retry to try again (OK otherwise).
			/// </summary>
			public DialogResult ShowErrorDialog(object dataSource, Exception ex, string moreInformation, bool canRetry, bool verboseReport)
			{
				StringBuilder message = new StringBuilder(ex == null ? string.Empty : ex.Message);
				if (!string.IsNullOrEmpty(moreInformation))
					message.AppendLine().Append(moreInformation);
				if (verboseReport && ex != null)
					message.AppendLine().Append(ex);
				return ShowError(dataSource, message.ToString(), canRetry) == DialogResult.Retry ? DialogResult.Retry : DialogResult.OK;
			}

			/// <summary>Shows an error when asked, else writes it to the log; returns whether it was shown.</summary>
			public bool LogError(string message, bool show)
			{
				if (show)
					ShowError(message);
				else
					Logger.HandleError(message, DebugLevel.Error, false);
				return show;
			}

			/// <summary>Writes an error with its details to the log, and shows it when asked.</summary>
			public bool LogError(string message, string details, bool show)
			{
				if (string.IsNullOrEmpty(details))
					return LogError(message, show);
				return LogError(message.Contains("{0}") ? string.Format(message, details) : message + " " + details, show);
			}

			/// <summary>Writes a message to the log.</summary>
			public void LogMessage(string message)
			{
				Logger.HandleError(message, DebugLevel.Information, false);
			}

			/// <summary>Writes a trace line to the log.</summary>
			public void Trace(string message)
			{
				Logger.HandleError(message, DebugLevel.Debug, false);
			}

			/// <summary>Writes a trace line to the log.</summary>
			public void WriteTrace(string message)
			{
				WriteTrace(message, false);
			}

			/// <summary>Writes a trace line to the log; an error trace is written as an error.</summary>
			public void WriteTrace(string message, bool isError)
			{
				Logger.HandleError(message, isError ? DebugLevel.Error : DebugLevel.Debug, false);
			}

			/// <summary>Writes a debug line to the log.</summary>
			public void DebugAddLine(string message)
			{
				Logger.HandleError(message, DebugLevel.Debug, false);
			}

			/// <summary>Shows a message that can be hidden for good.</summary>
			public (bool DontShowMessageAgain, DialogResult Result) ShowMessageWithDontShowAgain(string message)
			{
				Write(message);
				bool? hide = ReadYesNo("Don't show this message again?");
				return (hide == true, DialogResult.OK);
			}

			/// <summary>Shows the system message of a data source; it can be hidden for good.</summary>
			public (bool DontShowMessageAgain, DialogResult Result) ShowSystemMessage(string message)
			{
				return ShowMessageWithDontShowAgain(message);
			}

			/// <summary>Tells that the data source subscription expired.</summary>
			public void ShowDataSourceExpired()
			{
				ShowWarning(Messages.YourRemoteDesktopManagerServerSubscriptionIsExpired);
			}

			/// <summary>Tells that the subscription of the current data source expired; returns whether it was shown.</summary>
			public bool ShowExpiredMessage()
			{
				if (!CanShowMessage)
					return false;
				ShowWarning(Messages.YourRemoteDesktopManagerServerSubscriptionIsExpired);
				messageShown = true;
				return true;
			}

			/// <summary>Tells that the trial of the current data source expired; returns whether it was shown.</summary>
			public bool ShowTrialExpired()
			{
				if (!CanShowMessage)
					return false;
				DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
				ShowWarning(string.Format(Messages.TheDataSourceXCantBeLoadedWithAnExpiredTrial, dataSource == null ? string.Empty : dataSource.Name));
				messageShown = true;
				return true;
			}

			/// <summary>Tells that the free upgrade period is over.</summary>
			public void ShowFreeUpgradePeriodOver()
			{
				string message = LicenseManager.GetUpgradeMessage();
				if (!string.IsNullOrEmpty(message))
					ShowWarning(message);
				messageShown = true;
			}

			/// <summary>Starts the registration check; the user is told about its result.</summary>
			public void BeginRegistrationCheck()
			{
				messageShown = false;
			}

			/// <summary>
			/// The lock screen: with Touch ID chosen, the device is asked first; else, or when it does not recognise
			/// the owner, asks the application password (three tries) until it matches the version stamp, then unlocks.
			/// </summary>
			public void ShowLockScreen()
			{
				if (LockManager.UsesFingerprint && BiometricAuthenticator.AuthenticateUser(true, "Unlock " + AppInfo.ApplicationName, "Enter Password").IsSuccess)
					LockManager.IsLocked = false;
				for (int attempt = 0; attempt < 3 && LockManager.IsLocked; attempt++)
				{
					string password = ReadLine("Locked. Application password:", true);
					if (password == null)
						return;
					if (LockManager.IsVersionStampEqual(password))
						LockManager.IsLocked = false;
				}
			}

			#endregion

			#region Questions

			/// <summary>Asks a yes/no question.</summary>
			public DialogResult AskYesNo(string question)
			{
				return ToYesNo(ReadYesNo(question));
			}

			/// <summary>Asks a yes/no question; true for yes (no answer is no).</summary>
			public bool AskYesNo(string question, bool defaultAnswer, MessageBoxIcon icon)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>Asks a yes/no question.</summary>
			public DialogResult AskQuestion(string question)
			{
				return ToYesNo(ReadYesNo(question));
			}

			/// <summary>Asks a yes/no question; true for yes.</summary>
			public bool AskQuestion(string question, bool defaultAnswer, MessageBoxIcon icon)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>Asks a question with two answers: OK for the first, Cancel for the second.</summary>
			public DialogResult AskQuestion(string question, string okText, string cancelText)
			{
				int choice = ReadChoice(question, new[] { okText, cancelText });
				return choice == 0 ? DialogResult.OK : DialogResult.Cancel;
			}

			/// <summary>Asks a question with a title and two answers: Yes for the first, No for the second.</summary>
			public DialogResult AskQuestion(string title, string question, string yesText, string noText)
			{
				return ShowQuestion(title, question, yesText, noText);
			}

			/// <summary>Asks a yes/no question.</summary>
			public DialogResult Question(string question)
			{
				return ToYesNo(ReadYesNo(question));
			}

			/// <summary>Asks a yes/no question.</summary>
			public DialogResult ShowQuestion(string question)
			{
				return ToYesNo(ReadYesNo(question));
			}

			/// <summary>Asks a yes/no question; true for yes.</summary>
			public bool ShowQuestion(string question, bool defaultAnswer, MessageBoxIcon icon)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>Asks a question with two answers: Yes for the first, No for the second.</summary>
			public DialogResult ShowQuestion(string title, string question, string yesText, string noText)
			{
				int choice = ReadChoice(string.IsNullOrEmpty(title) ? question : title + ": " + question, new[] { yesText, noText });
				if (choice < 0)
					return DialogResult.Cancel;
				return choice == 0 ? DialogResult.Yes : DialogResult.No;
			}

			/// <summary>Writes an alert.</summary>
			public void ShowAlert(string message)
			{
				Write(message, true);
			}

			/// <summary>Asks the master password of a vault account (<see cref="PromptForPassphrase"/>).</summary>
			public PassphrasePromptResult PromptForPassword(string accountName)
			{
				return PromptForPassphrase(accountName);
			}

			/// <summary>Asks the master password of a 1Password data folder.</summary>
			public PassphrasePromptResult PromptMasterPassword(string dataFolder)
			{
				return PromptForPassword(dataFolder);
			}

			/// <summary>Lets the user pick a LastPass item; an empty answer takes the item the entry names.</summary>
			public ItemPromptResult SelectLastPassEntry(CredentialsConnection connection)
			{
				List<Daldevel.LastPassManagement.Account> accounts = (LastPassSession.GetAccounts() ?? Enumerable.Empty<Daldevel.LastPassManagement.Account>()).ToList();
				int choice = ReadChoice("LastPass item:", accounts.Select(a => a.Name).ToList());
				Daldevel.LastPassManagement.Account account = choice >= 0 ? accounts[choice] : accounts.FirstOrDefault(a => a.Name == connection.LastPassName);
				return new ItemPromptResult { Canceled = account == null, UuId = account == null ? null : account.Id };
			}

			/// <summary>Asks the id of a 1Password item; an empty answer takes the item the entry names.</summary>
			public ItemPromptResult PromptOnePasswordItem(CredentialsConnection connection)
			{
				string uuid = ReadLine("1Password item id:");
				uuid = string.IsNullOrWhiteSpace(uuid) ? connection.OnePasswordID : uuid.Trim();
				return new ItemPromptResult { Canceled = string.IsNullOrEmpty(uuid), UuId = uuid };
			}

			/// <summary>Asks the user to approve the log-on on another device; true when approved.</summary>
			public bool ConfirmOutOfBandApproval(string method)
			{
				return ReadYesNo("Approve the log-on with " + method + ", then answer yes.") ?? false;
			}

			/// <summary>Asks the code of a second factor.</summary>
			public SecondFactorPromptResult PromptForSecondFactor(Daldevel.LastPassManagement.Ui.SecondFactorMethod method)
			{
				string code = ReadLine(method + " code:");
				return new SecondFactorPromptResult { Canceled = string.IsNullOrWhiteSpace(code), Key = code == null ? null : code.Trim() };
			}

			/// <summary>Asks for a confirmation; true when confirmed.</summary>
			public bool Confirm(string question)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>Asks for a confirmation; true when confirmed.</summary>
			public bool Confirm(string question, bool defaultAnswer, MessageBoxIcon icon)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>Asks for a confirmation; true when confirmed.</summary>
			public bool ShowConfirmation(string question, bool defaultAnswer, MessageBoxIcon icon)
			{
				return ReadYesNo(question) ?? false;
			}

			/// <summary>
			/// Asks a question with up to three answers: Yes for the first, No for the second, Cancel for the
			/// third (or when cancelled).
			/// </summary>
			public DialogResult ShowChoice(string title, string question, string yesText, string noText, string cancelText)
			{
				List<string> choices = new List<string> { yesText, noText };
				if (!string.IsNullOrEmpty(cancelText))
					choices.Add(cancelText);
				int choice = ReadChoice(string.IsNullOrEmpty(title) ? question : title + ": " + question, choices);
				if (choice == 0)
					return DialogResult.Yes;
				if (choice == 1)
					return DialogResult.No;
				return DialogResult.Cancel;
			}

			/// <summary>
			/// Asks a question with up to three answers: Yes, No, Cancel in that order.
			/// </summary>
			public DialogResult ShowCustomDialog(object titleOrImage, string question, string yesText, string noText, string cancelText, string details)
			{
				if (!string.IsNullOrEmpty(details))
					Write(details);
				return ShowChoice(titleOrImage as string, question, yesText, noText, cancelText);
			}

			/// <summary>
			/// Shows a message with an image and up to three answers: Yes, No, Cancel in that order.
			/// </summary>
			public DialogResult ShowMessage(ImageResource image, string message, string yesText, string noText, string cancelText, string details)
			{
				return ShowCustomDialog(image, message, yesText, noText, cancelText, details);
			}

			/// <summary>Lets the user pick one of the given items; null when cancelled.</summary>
			public string ShowSelection(string title, string label, string[] items)
			{
				int choice = ReadChoice(string.IsNullOrEmpty(label) ? title : title + " - " + label, items ?? new string[0]);
				return choice < 0 ? null : items[choice];
			}

			/// <summary>Lets the user pick one of the offered reports; null when cancelled or none is offered.</summary>
			public Daldevel.RemoteDesktopManager.Business.Results.IdentityInfo GetTerminalEmbeddedViewer()
			{
				Daldevel.RemoteDesktopManager.Business.Results.IdentityInfo[] reports = ReportRegistry.EnabledReports;
				if (reports.Length == 0)
					return null;
				int choice = ReadChoice("Report", reports.Select(r => r.Name).ToArray());
				return choice < 0 ? null : reports[choice];
			}

			/// <summary>Asks what to do with an entry that already exists.</summary>
			public DuplicateAction AskDuplicateAction(string message, bool forMany)
			{
				List<DuplicateAction> actions = forMany
					? new List<DuplicateAction> { DuplicateAction.Overwrite, DuplicateAction.OverwriteAll, DuplicateAction.Duplicate, DuplicateAction.DuplicateAll, DuplicateAction.Skip, DuplicateAction.SkipAll }
					: new List<DuplicateAction> { DuplicateAction.Overwrite, DuplicateAction.Duplicate, DuplicateAction.Skip };
				int choice = ReadChoice(message, actions.Select(a => a.ToString()).ToList());
				return choice < 0 ? DuplicateAction.Cancel : actions[choice];
			}

			/// <summary>Asks whether to close the VPN of an entry: OK to close, Cancel to keep it, None when there is no answer.</summary>
			public DialogResult AskCloseVpn(Connection vpnConnection)
			{
				bool? answer = ReadYesNo(string.Format("Close the VPN {0}?", vpnConnection == null ? string.Empty : vpnConnection.Name));
				if (answer == null)
					return DialogResult.None;
				return answer.Value ? DialogResult.OK : DialogResult.Cancel;
			}

			/// <summary>Asks which entries of a play list to open at startup; null when cancelled.</summary>
			public ConnectionPlayList AskConfirmationForStartup(Connection[] connections)
			{
				if (connections == null || connections.Length == 0)
					return null;
				Write("Entries to open at startup:");
				List<Connection> selected = new List<Connection>();
				foreach (Connection connection in connections)
				{
					bool? answer = ReadYesNo("Open " + connection.Name + "?");
					if (answer == null)
						return null;
					if (answer.Value)
						selected.Add(connection);
				}
				return new ConnectionPlayList(string.Empty, selected.ToArray());
			}

			/// <summary>Asks for a comment before an entry opens; null when cancelled.</summary>
			public string PromptOpenComment(Connection connection)
			{
				return ReadLine(string.Format("Comment for {0}:", connection == null ? string.Empty : connection.Name));
			}

			/// <summary>
			/// Warns that an entry is already opened by someone; true to open it anyway.
			/// </summary>
			public bool ShowAlreadyOpenedWarning(Connection connection, string userName, string loggedUserName, string connectionUserName, string machineName, string startDate, string comment, string caption)
			{
				Write(string.Format("{0}: {1} is already opened by {2} ({3}) on {4} since {5}.",
					caption, connection == null ? string.Empty : connection.Name, userName, string.IsNullOrEmpty(connectionUserName) ? loggedUserName : connectionUserName, machineName, startDate));
				if (!string.IsNullOrEmpty(comment))
					Write(comment);
				return ReadYesNo("Open anyway?") ?? false;
			}

			/// <summary>Runs the prompt set on an entry before it opens: shows its message and, when a pass code is set, asks for it; true to go on.</summary>
			public bool HandleBeforeConnectionPromptEvent(ConnectionEvents events)
			{
				if (!string.IsNullOrEmpty(events.BeforeConnectionPromptMessage))
					Write(events.BeforeConnectionPromptMessage);
				if (string.IsNullOrEmpty(events.BeforeConnectionPassCode))
					return ReadYesNo("Open the entry?") ?? false;
				return ReadLine("Pass code:", true) == events.BeforeConnectionPassCode;
			}

			#endregion

			#region Passwords and credentials

			/// <summary>Starts a series of password prompts.</summary>
			public void BeginPasswordPrompt()
			{
				Write("A password is required.");
			}

			/// <summary>Asks for a password; null when cancelled.</summary>
			public string PromptForPassword(string title, string defaultValue)
			{
				string password = ReadLine((string.IsNullOrEmpty(title) ? "Password" : title) + ":", true);
				return password ?? defaultValue;
			}

			/// <summary>Asks for a password; null when cancelled.</summary>
			public string ShowPasswordInput(string title, string defaultValue)
			{
				return ReadLine((string.IsNullOrEmpty(title) ? "Password" : title) + ":", true);
			}

			/// <summary>Asks for a passphrase; null when cancelled.</summary>
			public string UserPrompt(string title, string defaultValue)
			{
				return ReadLine((string.IsNullOrEmpty(title) ? "Passphrase" : title) + ":", true);
			}

			/// <summary>Asks for the master key of a file.</summary>
			public (bool Canceled, string MasterKey) AskMasterKey()
			{
				string key = ReadLine("Master key:", true);
				return (key == null, key);
			}

			/// <summary>Asks for a password (twice when a new one is set).</summary>
			public PasswordDialogResult ShowPasswordDialog(bool isNew)
			{
				string password = ReadLine("Password:", true);
				if (password == null)
					return new PasswordDialogResult { Cancel = true };
				if (isNew)
				{
					string again = ReadLine("Confirm password:", true);
					if (again != password)
					{
						ShowError("The passwords do not match.");
						return new PasswordDialogResult { Cancel = true };
					}
				}
				return new PasswordDialogResult { Password = password };
			}

			/// <summary>Asks for the password of a database.</summary>
			public PasswordDialogResult ShowDatabasePasswordDialog()
			{
				string password = ReadLine("Database password:", true);
				if (password == null)
					return new PasswordDialogResult { Cancel = true };
				return new PasswordDialogResult { Password = password };
			}

			/// <summary>Asks for a user name and password.</summary>
			public CredentialResult GetLoginCredential(string userName, bool userNameEditable, string database, bool savePassword)
			{
				return PromptForCredentialInfoAD(userName, userNameEditable, database, savePassword);
			}

			/// <summary>Asks for a user name (when editable) and password.</summary>
			public CredentialResult PromptForCredentialInfoAD(string userName, bool userNameEditable, string database, bool savePassword)
			{
				if (!string.IsNullOrEmpty(database))
					Write(database);
				if (userNameEditable || string.IsNullOrEmpty(userName))
				{
					string name = ReadLine(string.Format("User name [{0}]:", userName));
					if (name == null)
						return new CredentialResult { Cancel = true };
					if (name.Length > 0)
						userName = name;
				}
				string password = ReadLine("Password:", true);
				if (password == null)
					return new CredentialResult { Cancel = true, UserName = userName };
				return new CredentialResult { UserName = userName, Password = password.ToSecureString() };
			}

			/// <summary>Asks for a login, password and domain.</summary>
			public LoginPasswordData PromptForLoginAndPassword(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool allowRemember, bool showDomain, bool allowCancel)
			{
				CredentialResult result = PromptForCredentialInfoAD(userName, userNameEditable, database, false);
				if (result.Cancel)
					return new LoginPasswordData { Cancel = true };
				if (showDomain)
				{
					string newDomain = ReadLine(string.Format("Domain [{0}]:", domain));
					if (!string.IsNullOrEmpty(newDomain))
						domain = newDomain;
				}
				return new LoginPasswordData { UserName = result.UserName, Password = result.Password.FromSecureString(), Domain = domain, RememberCredentials = allowRemember && ReadYesNo("Remember the credentials?") == true };
			}

			/// <summary>Asks for credentials (user name, password, domain).</summary>
			public CredentialPromptResult PromptForCredentials(string userName, string domain, string message)
			{
				if (!string.IsNullOrEmpty(message))
					Write(message);
				string name = ReadLine(string.Format("User name [{0}]:", userName));
				if (name == null)
					return new CredentialPromptResult { Canceled = true };
				if (name.Length > 0)
					userName = name;
				string newDomain = ReadLine(string.Format("Domain [{0}]:", domain));
				if (newDomain == null)
					return new CredentialPromptResult { Canceled = true };
				if (newDomain.Length > 0)
					domain = newDomain;
				string password = ReadLine("Password:", true);
				if (password == null)
					return new CredentialPromptResult { Canceled = true };
				return new CredentialPromptResult { UserName = userName, Domain = domain, Password = password };
			}

			/// <summary>Asks for the credentials of a data source, with the offline option.</summary>
			public CredentialPromptResult PromptForCredentials(string userName, string domain, bool showOffline, bool userNameEditable, bool canGoOffline)
			{
				return PromptCredentials(userName, domain, showOffline, userNameEditable, canGoOffline);
			}

			/// <summary>Asks for the credentials of a data source, with the offline option.</summary>
			public CredentialPromptResult PromptCredentials(string userName, string domain, bool showOffline, bool userNameEditable, bool canGoOffline)
			{
				if (showOffline && canGoOffline && ReadYesNo("Go offline?") == true)
					return new CredentialPromptResult { GoOffline = true };
				CredentialResult result = PromptForCredentialInfoAD(userName, userNameEditable || string.IsNullOrEmpty(userName), null, false);
				if (result.Cancel)
					return new CredentialPromptResult { Canceled = true };
				return new CredentialPromptResult { UserName = result.UserName, Domain = domain, Password = result.Password.FromSecureString() };
			}

			/// <summary>Asks for the credentials of a database, with the offline option.</summary>
			public CredentialPromptResult PromptCredentials(string userName, bool userNameEditable, string database, string domain, bool showDomain, bool showOffline, bool canGoOffline, bool allowCancel)
			{
				if (!string.IsNullOrEmpty(database))
					Write(database);
				if (showOffline && canGoOffline && ReadYesNo("Go offline?") == true)
					return new CredentialPromptResult { GoOffline = true };
				LoginPasswordData data = PromptForLoginAndPassword(userName, userNameEditable, null, domain, false, false, showDomain, allowCancel);
				if (data.Cancel)
					return new CredentialPromptResult { Canceled = true };
				return new CredentialPromptResult { UserName = data.UserName, Domain = data.Domain, Password = data.Password };
			}

			/// <summary>Asks which kind of credentials to use.</summary>
			public CredentialPromptResult PromptCredentialType()
			{
				CredentialPromptResult result = PromptForCredentials(string.Empty, string.Empty, null);
				return result;
			}

			/// <summary>Asks the values of the fields of a web form; null when cancelled.</summary>
			public WebCustomAutoFillHtmlItem[] PromptCustomAutoFillItems(WebCustomAutoFillHtmlItem[] items)
			{
				if (items == null)
					return null;
				foreach (WebCustomAutoFillHtmlItem item in items)
				{
					string value = ReadLine(string.Format("{0} [{1}]:", item.Name, item.Value));
					if (value == null)
						return null;
					if (value.Length > 0)
						item.Value = value;
				}
				return items;
			}

			/// <summary>
			/// Asks for credentials and puts them in <paramref name="toUpdate"/>; with
			/// <paramref name="updateDataSource"/> they are also kept for the current data source.
			/// </summary>
			public void ApplyCredentials(global::RemoteDesktopManager.AddOn.CredentialInfo toUpdate, bool updateDataSource)
			{
				if (toUpdate == null)
					return;
				CredentialPromptResult result = PromptForCredentials(toUpdate.UserName, toUpdate.Domain, null);
				if (result.Canceled)
					return;
				toUpdate.UserName = result.UserName;
				toUpdate.Domain = result.Domain;
				toUpdate.Password = result.Password;
				if (updateDataSource && ConnectionService2.CurrentDataSource != null)
					KeepCredentials(ConnectionService2.CurrentDataSource.ID.ToString(), result.UserName, result.Password);
			}

			private static void KeepCredentials(string dataSourceId, string userName, string password)
			{
				Credential existing = DataSourceManager.FindEntry(dataSourceId);
				if (existing != null)
					DataSourceManager.RemoveEntry(dataSourceId);
				SecureString secure = new SecureString();
				foreach (char c in password ?? string.Empty)
					secure.AppendChar(c);
				secure.MakeReadOnly();
				DataSourceManager.AddEntry(new Credential { DataSourceId = dataSourceId, UserName = userName, Password = secure });
			}

			/// <summary>
			/// Asks for the credentials of the current data source when none are kept, and keeps them for
			/// the run.
			/// </summary>
			public void LoadCredentials()
			{
				DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
				if (dataSource == null || DataSourceManager.FindEntry(dataSource.ID.ToString()) != null)
					return;
				CredentialResult result = PromptForCredentialInfoAD(null, true, dataSource.Name, false);
				if (!result.Cancel)
					KeepCredentials(dataSource.ID.ToString(), result.UserName, result.Password.FromSecureString());
			}

			/// <summary>The data source to make current: the current one, else the default one.</summary>
			public DataSourceBase LoadCurrentDataSource()
			{
				return ConnectionService2.CurrentDataSource ?? DataSourceManager.GetDefaultDataSource();
			}

			/// <summary>Asks for a new password for a user; true when changed.</summary>
			public bool ShowChangePassword(RepositoryBase security, UserEntity user, bool forced)
			{
				return ChangeReaderPassword(security, user, forced);
			}

			/// <summary>Asks for a new password for a user; true when changed.</summary>
			public bool ChangeReaderPassword(RepositoryBase security, UserEntity user, bool forced)
			{
				if (security == null || user == null)
					return false;
				return AskNewPassword(security, user);
			}

			/// <summary>Asks for a new password of a user that must change it; true when changed.</summary>
			public bool ChangePassword(Guid userId)
			{
				RepositoryBase security = ConnectionService2.CurrentDataSource == null ? null : ConnectionService2.CurrentDataSource.Security;
				UserEntity user = security == null ? null : security.GetUserById(userId);
				if (user == null)
					return false;
				return AskNewPassword(security, user);
			}

			/// <summary>Asks a new password twice and sets it on the user; true when changed.</summary>
			private bool AskNewPassword(RepositoryBase security, UserEntity user)
			{
				string password = ReadLine("New password:", true);
				if (string.IsNullOrEmpty(password))
					return false;
				if (ReadLine("Confirm password:", true) != password)
				{
					ShowError("The passwords do not match.");
					return false;
				}
				return security.ChangeUserPassword(user, password);
			}

			/// <summary>Asks for the login of an online account.</summary>
			public CredentialsDialogResult ShowCredentialsDialog(string email, string password, RDMOLoginMode mode, bool automaticSignIn)
			{
				if (mode != RDMOLoginMode.PasswordOnly && mode != RDMOLoginMode.TotpChallengeOnly)
				{
					string newEmail = ReadLine(string.Format("E-mail [{0}]:", email));
					if (newEmail == null)
						return new CredentialsDialogResult { Canceled = true };
					if (newEmail.Length > 0)
						email = newEmail;
				}
				string newPassword = ReadLine(mode == RDMOLoginMode.TotpChallengeOnly ? "Code:" : "Password:", true);
				if (newPassword == null)
					return new CredentialsDialogResult { Canceled = true };
				return new CredentialsDialogResult { Email = email, Password = newPassword, AutomaticSignIn = automaticSignIn };
			}

			/// <summary>Asks for the login of an online account.</summary>
			public CredentialsDialogResult ShowOnlineLoginDialog(string email, string password, RDMOLoginMode mode, bool automaticSignIn)
			{
				return ShowCredentialsDialog(email, password, mode, automaticSignIn);
			}

			/// <summary>Asks for the login of an online account.</summary>
			public CredentialsDialogResult ShowLoginDialog(string email, string password, RDMOLoginMode mode, bool automaticSignIn)
			{
				return ShowCredentialsDialog(email, password, mode, automaticSignIn);
			}

			/// <summary>Asks for the password of a new online account (twice).</summary>
			public CredentialsDialogResult PromptForSetupPassword(string email, string password, RDMOLoginMode mode, bool automaticSignIn)
			{
				CredentialsDialogResult result = ShowCredentialsDialog(email, password, mode, automaticSignIn);
				if (result.Canceled)
					return result;
				if (ReadLine("Confirm password:", true) != result.Password)
				{
					ShowError("The passwords do not match.");
					return new CredentialsDialogResult { Canceled = true };
				}
				return result;
			}

			/// <summary>Asks for the access token of a cloud account after it is authorized in a browser.</summary>
			public string RequestAccessToken(string appKey)
			{
				Write(string.Format("Authorize the application {0} in a browser, then paste the code.", appKey));
				return ReadLine("Code:");
			}

			#endregion

			#region Two-factor

			/// <summary>Asks for a two-factor code; true when given.</summary>
			public bool ShowTwoFactor(TwoFactorInfo info, bool configure)
			{
				string code = ReadLine("Two-factor code:");
				if (string.IsNullOrEmpty(code))
					return false;
				info.ValidationCode = code.Trim();
				return true;
			}

			/// <summary>Asks for a two-factor code sent to an e-mail address; true when given.</summary>
			public bool InputTwoFactor(TwoFactorInfo info, string email, object language, Guid id)
			{
				if (!string.IsNullOrEmpty(email))
					Write(string.Format("A code was sent to {0}.", email));
				return ShowTwoFactor(info, false);
			}

			/// <summary>Asks for a Google Authenticator code; true when given.</summary>
			public bool ShowGoogleAuthenticatorInput(TwoFactorInfo info, string loginName)
			{
				if (!string.IsNullOrEmpty(loginName))
					Write(loginName);
				return ShowTwoFactor(info, false);
			}

			/// <summary>Asks for a code sent by SMS; true when given.</summary>
			public bool ShowSmsInput(TwoFactorInfo info, bool twilio)
			{
				Write("A code was sent by SMS.");
				return ShowTwoFactor(info, false);
			}

			/// <summary>Asks for a Yubikey one-time password; true when given.</summary>
			public bool ShowYubikeyInput(TwoFactorInfo info)
			{
				return ShowTwoFactor(info, false);
			}

			/// <summary>Asks for an RSA/ARS code; true when given.</summary>
			public bool ShowArsInput(TwoFactorInfo info)
			{
				return ShowTwoFactor(info, false);
			}

			/// <summary>Asks for a two-factor code; "offline" goes offline instead, an empty answer cancels.</summary>
			public TwoFactorPromptResult PromptTwoFactorCode(TwoFactorInfo info, bool allowOffline, bool googleAuthenticator, bool firstTry)
			{
				string code = ReadLine(googleAuthenticator ? "Authenticator code:" : "Two-factor code:");
				if (string.IsNullOrWhiteSpace(code))
					return new TwoFactorPromptResult { Canceled = true };
				if (allowOffline && code.Trim().Equals("offline", StringComparison.OrdinalIgnoreCase))
					return new TwoFactorPromptResult { GoOffline = true };
				info.ValidationCode = code.Trim();
				return new TwoFactorPromptResult { ValidationCode = info.ValidationCode };
			}

			/// <summary>Asks for the Duo settings of a user; true when given.</summary>
			public bool ShowDuoConfiguration(TwoFactorInfo info, object dataSource, TwoFactorUsageMode mode, object language)
			{
				string account = ReadLine("Duo account name:");
				if (string.IsNullOrEmpty(account))
					return false;
				info.AccountName = account.Trim();
				info.IsConfigured = true;
				return true;
			}

			/// <summary>Lets the user pick the Duo device.</summary>
			public DuoDevice SelectDuoDevice(DuoDevice[] devices)
			{
				if (devices == null || devices.Length == 0)
					return null;
				int choice = ReadChoice("Duo device:", devices.Select(d => d.ToString()).ToList());
				return choice < 0 ? null : devices[choice];
			}

			/// <summary>Asks for the Duo passcode of a device and checks it with the callback.</summary>
			public DuoAuthenticationResult ShowDuoAuthentication(DuoDevice device, TwoFactorUsageMode mode, string userName, Func<DuoCapability, string, string, RDMSLoginInfo> callback)
			{
				string passcode = ReadLine("Duo passcode (empty for a push):");
				if (passcode == null)
					return new DuoAuthenticationResult { Canceled = true };
				passcode = passcode.Trim();
				if (passcode.Length > 0)
					return new DuoAuthenticationResult { Passcode = passcode };
				Write("Approve the push on your device.");
				RDMSLoginInfo info = callback(DuoCapability.Push, device == null ? null : device.ToString(), null);
				return new DuoAuthenticationResult { LoginInfo = info, Canceled = info == null };
			}

			/// <summary>
			/// Asks whether to trust a server's key that is unknown or changed: "a" accepts it for good, "o"
			/// for this session; anything else refuses it.
			/// </summary>
			public Daldevel.Protocols.SshServerAuthenticationResponse ShowServerAuthentication(Daldevel.Protocols.SshServerAuthenticationCode code, string fingerprint)
			{
				Write(string.Format(code == Daldevel.Protocols.SshServerAuthenticationCode.FingerprintMismatch
					? "The server's key changed: {0}" : "The server's key is unknown: {0}", fingerprint));
				string answer = ReadLine("Accept it always (a), once (o) or refuse (r)?");
				answer = answer == null ? string.Empty : answer.Trim().ToLowerInvariant();
				if (answer == "a")
					return Daldevel.Protocols.SshServerAuthenticationResponse.Allow;
				if (answer == "o")
					return Daldevel.Protocols.SshServerAuthenticationResponse.KeyAcceptedOnce;
				throw new System.Security.Authentication.AuthenticationException("The server's key was refused.");
			}

			/// <summary>Asks whether to trust a server's host key; returns the user's answer.</summary>
			public Task<string> GetHostFingerprintAsync()
			{
				return Task.FromResult(ReadLine("Host fingerprint:"));
			}

			/// <summary>Asks whether to trust a server's host key; returns the user's answer.</summary>
			public Task<string> GetHostKeyFingerprintAsync()
			{
				return Task.FromResult(ReadLine("Host key fingerprint:"));
			}

			#endregion

			#region Entries, templates, repositories

			/// <summary>Adds entries to the current data source and selects them.</summary>
			public void AddConnections(Connection[] connections, string group)
			{
				if (connections == null)
					return;
				foreach (Connection connection in connections)
				{
					if (!string.IsNullOrEmpty(group))
						connection.Group = group;
					ConnectionService2.SaveConnection(ConnectionService2.CurrentDataSource, connection, (Connection)null);
				}
				mainView.SelectConnections(connections);
			}

			/// <summary>Copies a play list.</summary>
			public ConnectionPlayList CloneConnectionPlayList(ConnectionPlayList source)
			{
				if (source == null)
					return null;
				ConnectionPlayList copy = new ConnectionPlayList(source.Name, source.List);
				copy.Description = source.Description;
				copy.Image = source.Image;
				copy.ImageMD5 = source.ImageMD5;
				copy.WaitTime = source.WaitTime;
				return copy;
			}

			/// <summary>Shows an entry for editing; the console keeps it as is and returns the state.</summary>
			public object ShowConnectionEditor(object state)
			{
				return state;
			}

			/// <summary>Shows an attachment; OK when the user keeps it.</summary>
			public DialogResult ShowAttachmentEditor(object attachment, bool readOnly, string fileName)
			{
				Write(fileName);
				return ReadYesNo("Keep the attachment?") == true ? DialogResult.OK : DialogResult.Cancel;
			}

			/// <summary>Lets the user pick a template.</summary>
			public TemplateSelectionResult SelectTemplate(Connection[] templates, bool allowMany, bool allowNone)
			{
				if (templates == null || templates.Length == 0)
					return new TemplateSelectionResult(allowNone ? DialogResult.OK : DialogResult.Cancel, new Guid[0]);
				int choice = ReadChoice("Template:", templates.Select(t => t.Name).ToList());
				if (choice < 0)
					return new TemplateSelectionResult(DialogResult.Cancel, new Guid[0]);
				return new TemplateSelectionResult(DialogResult.OK, new[] { templates[choice].ID });
			}

			/// <summary>Lets the user pick a repository.</summary>
			public RepositorySelection SelectRepository(List<RepositoryEntity> repositories)
			{
				int choice = ReadChoice("Repository:", repositories.Select(r => r.Name).ToList());
				if (choice < 0)
					return new RepositorySelection { Canceled = true };
				return new RepositorySelection { Repository = repositories[choice] };
			}

			/// <summary>Lets the user pick a repository.</summary>
			public RepositorySelectionResult SelectRepository(RepositoryEntity[] repositories)
			{
				int choice = ReadChoice("Repository:", repositories.Select(r => r.Name).ToList());
				if (choice < 0)
					return new RepositorySelectionResult { Canceled = true };
				return new RepositorySelectionResult { Repository = repositories[choice] };
			}

			/// <summary>Clears the configuration of an entry's override; the new override, or null when cancelled.</summary>
			public BaseConnectionOverride ClearConfigurationConnection(Connection connection, BaseConnectionOverride connectionOverride, object mode)
			{
				return ClearOverride(connection, connectionOverride);
			}

			/// <summary>Clears the macro of an entry's override; the new override, or null when cancelled.</summary>
			public BaseConnectionOverride ClearConfigurationMacro(Connection connection, BaseConnectionOverride connectionOverride, object mode)
			{
				return ClearOverride(connection, connectionOverride);
			}

			/// <summary>Clears the external tool of an entry's override; the new override, or null when cancelled.</summary>
			public BaseConnectionOverride ClearUpdateExternalTool(Connection connection, BaseConnectionOverride connectionOverride, object mode)
			{
				return ClearOverride(connection, connectionOverride);
			}

			/// <summary>Clears the settings of an entry's override; the new override, or null when cancelled.</summary>
			public BaseConnectionOverride ClearUpdateGenericConnection(Connection connection, BaseConnectionOverride connectionOverride, object mode)
			{
				return ClearOverride(connection, connectionOverride);
			}

			private static BaseConnectionOverride ClearOverride(Connection connection, BaseConnectionOverride connectionOverride)
			{
				if (ReadYesNo(string.Format("Clear the override of {0}?", connection == null ? string.Empty : connection.Name)) != true)
					return null;
				BaseConnectionOverride result = new BaseConnectionOverride();
				result.ConnectionID = connectionOverride != null ? connectionOverride.ConnectionID : connection.ID;
				return result;
			}

			/// <summary>Refreshes the view.</summary>
			public void Refresh(bool reload)
			{
				mainView.Refresh();
			}

			/// <summary>Refreshes everything.</summary>
			public void RefreshAll()
			{
				mainView.RefreshDataSources();
			}

			/// <summary>Refreshes the entry tree.</summary>
			public void RefreshTree()
			{
				mainView.UpdateView();
			}

			/// <summary>Hides a window.</summary>
			public void HideWindow(object window, bool dispose)
			{
				(window as BusyIndicator)?.SetBusy(false);
			}

			/// <summary>Asks for files to open; the callback gets the paths, or null when cancelled.</summary>
			public void OpenDialog(string pattern, bool multiSelect, Action<string[]> callback, bool modal)
			{
				ShowOpenFileBrowser(pattern, multiSelect, callback, modal);
			}

			/// <summary>Asks for files to open; the callback gets the paths, or null when cancelled.</summary>
			public void ShowOpenFileBrowser(string pattern, bool multiSelect, Action<string[]> callback, bool modal)
			{
				string answer = ReadLine(string.Format("File to open ({0}):", pattern));
				if (string.IsNullOrWhiteSpace(answer))
				{
					callback?.Invoke(null);
					return;
				}
				string[] files = multiSelect ? answer.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).ToArray() : new[] { answer.Trim() };
				callback?.Invoke(files);
			}

			/// <summary>Asks for a file to save; the callback gets the path, or null when cancelled.</summary>
			public void ShowSaveFileDialog(string title, string fileName, bool overwritePrompt, bool addExtension, Action<string> callback, bool modal)
			{
				string answer = ReadLine(string.Format("{0} [{1}]:", title, fileName));
				if (answer == null)
				{
					callback?.Invoke(null);
					return;
				}
				callback?.Invoke(answer.Length == 0 ? fileName : answer.Trim());
			}

			#endregion

			#region Batch actions

			/// <summary>Asks the protocol of the PuTTY entries a conversion makes.</summary>
			public PuttyRebexDialogResult ShowConvertToPuttyRebexDialog()
			{
				var types = (BatchActionPuttyRebexConnectionType[])Enum.GetValues(typeof(BatchActionPuttyRebexConnectionType));
				int index = ReadChoice(LabelSource.mnuConvertDaldevelTerminalToPuttyRebex, types.Select(t => t.ToString()).ToList());
				return new PuttyRebexDialogResult { Canceled = index < 0, TargetType = index < 0 ? default(BatchActionPuttyRebexConnectionType) : types[index] };
			}

			/// <summary>Asks the kind of the terminal entries made from iTerm entries.</summary>
			public DaldevelTerminalDialogResult ShowConvertToDaldevelTerminalDialog()
			{
				return AskTerminalType(LabelSource.mnuConvertITermToSsh, BatchActionDaldevelTerminalConnectionType.Telnet, BatchActionDaldevelTerminalConnectionType.Raw, BatchActionDaldevelTerminalConnectionType.XModem, BatchActionDaldevelTerminalConnectionType.ZModem);
			}

			/// <summary>Asks the kind of the terminal entries made from PuTTY entries.</summary>
			public DaldevelTerminalDialogResult ShowConvertToTerminalDialog()
			{
				return AskTerminalType(LabelSource.mnuConvertPuttyRebexToDaldevelTerminal, BatchActionDaldevelTerminalConnectionType.Telnet, BatchActionDaldevelTerminalConnectionType.SSH2, BatchActionDaldevelTerminalConnectionType.GatewayRDG, BatchActionDaldevelTerminalConnectionType.GatewayRDCB);
			}

			private static DaldevelTerminalDialogResult AskTerminalType(string question, params BatchActionDaldevelTerminalConnectionType[] types)
			{
				int index = ReadChoice(question, types.Select(t => t.ToString()).ToList());
				return new DaldevelTerminalDialogResult { Canceled = index < 0, TargetType = index < 0 ? default(BatchActionDaldevelTerminalConnectionType) : types[index] };
			}

			/// <summary>Asks the AppleScript to run on the entries; null or empty when cancelled.</summary>
			public string AskAppleScript()
			{
				return ReadLine(LabelSource.mnuCustomAppleScript + ":");
			}

			/// <summary>Asks for the value of a credential entry given when it is used; not connected when none is given.</summary>
			public CredentialSession GetCredentialSession(CredentialsConnection connection)
			{
				string value = ReadLine("Value:", true);
				var session = new CredentialSession { IsConnected = value != null };
				session.CredentialDynamicParameter.Result = !string.IsNullOrEmpty(value);
				session.CredentialDynamicParameter.Value = value;
				return session;
			}

			/// <summary>Runs a command of an action.</summary>
			public void RunCommand(ActionCommand command)
			{
				if (command != null)
					command.Execute();
			}

			/// <summary>Shows or hides the preview of the terminal entries.</summary>
			public void SetHidePreviewTerminal(bool hide)
			{
				mainView.Refresh();
			}

			/// <summary>Redraws the view; <paramref name="reload"/> reads the entries again.</summary>
			public void Invalidate(bool reload)
			{
				Refresh(reload);
			}

			#endregion

			#region Support

			/// <summary>Asks for the details of an error report; null when cancelled.</summary>
			public SupportInfo ShowErrorReportDialog(SupportInfo info, string attachment)
			{
				return ShowSupportMessageDialog(info, null, attachment);
			}

			/// <summary>Asks for the details of a support message; null when cancelled.</summary>
			public SupportInfo ShowSupportMessageDialog(SupportInfo info, string defaultMessage, string attachment)
			{
				SupportInfo result = info ?? new SupportInfo();
				string name = ReadLine(string.Format("Name [{0}]:", result.Name));
				if (name == null)
					return null;
				if (name.Length > 0)
					result.Name = name;
				string email = ReadLine(string.Format("E-mail [{0}]:", result.Email));
				if (email == null)
					return null;
				if (email.Length > 0)
					result.Email = email;
				string message = ReadLine(string.Format("Message [{0}]:", defaultMessage));
				if (message == null)
					return null;
				result.Message = message.Length > 0 ? message : defaultMessage;
				return result;
			}

			/// <summary>Asks for the details of a support e-mail.</summary>
			public SupportEmailDialogResult ShowSupportEmailDialog(SupportInfo info, bool allowAttachments, string attachment)
			{
				SupportInfo result = ShowSupportMessageDialog(info, null, attachment);
				if (result == null)
					return new SupportEmailDialogResult { Canceled = true };
				return new SupportEmailDialogResult
				{
					EmailInfo = result,
					SendDiagnostic = allowAttachments && ReadYesNo("Send the diagnostic report?") == true,
					SendDataSourceInfo = allowAttachments && ReadYesNo("Send the data source information?") == true
				};
			}

			#endregion
		}
	}
}
