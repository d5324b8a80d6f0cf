/*
 * Centralizes exception handling for the application: it searches exception chains for a given
 * type or message text, formats exception details and error reports, and decides how each failure
 * is shown or logged. HandleException is the entry point. It checks a fixed, ordered list of known
 * failures through MatchesException and MatchesSqlErrorNumber, which both delegate to recursive
 * chain walks. Dialog-bound cases are queued to the UI thread through ShowErrorDialog, where
 * RunErrorDialog chooses between going offline, showing a dialog or silently cancelling.
 * RunErrorDialog always schedules ResetUserCancelled afterwards, so the UserCancelled flag it sets
 * on the current data source is only temporary.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using System.Runtime.InteropServices;
using System.Threading;

using System.IO;
using System.Windows.Forms;



using Daldevel.Utils;
using System.Data.SqlClient;
using System.Web.Services.Protocols;
using MySql.Data.MySqlClient;
using System.Net;
using Rebex.Net;






namespace App
{
    /// <summary>
    /// All members are static, so the re-entrancy flag used by HandleException is shared by every
    /// caller in the process.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Walks the chain depth first, following InnerException and also every entry of an
        /// AggregateException, and returns the first exception that is of type T and passes the
        /// message filter. For example, with T = SqlException, an AggregateException wrapping
        /// Exception("x", sqlEx) recurses into its first entry, which is not T, then into that
        /// entry's InnerException and returns sqlEx.
        /// </summary>
        public static T FindException<T>(Exception e, params string[] exceptionMessageToMatch) where T : Exception
        {
            // Ends the recursion when the chain runs out, so an absent exception yields null
            // rather than throwing.
            if (e == null)
                return null;

            var ex = e as T;

            // With no patterns given, as judged by ArrayUtils.IsNullOrEmpty, the type match alone
            // is enough.
            if (ex != null)
                if (ArrayUtils.IsNullOrEmpty(exceptionMessageToMatch))
                    return ex;

            // Patterns are substring tests on Message, and empty or null entries are skipped. For
            // example, a message of "The operation has timed out" matches the pattern "timed out".
            // A T whose message matches nothing is not returned; the search keeps going down its
            // inner exceptions.
            if (ex != null && exceptionMessageToMatch != null)
                if (exceptionMessageToMatch.Any(a => (!String.IsNullOrEmpty(a) && ex.Message.Contains(a))))
                    return ex;

            var aggrex = e as AggregateException;
            // A non-aggregate exception has only one child to follow, its InnerException.
            if (aggrex == null)
                return FindException<T>(e.InnerException, exceptionMessageToMatch);

            // Entries are searched in order and the first hit wins, so a match in an earlier entry
            // hides later ones.
            foreach (var exception in aggrex.InnerExceptions)
            {
                ex = FindException<T>(exception, exceptionMessageToMatch);
                if (ex != null)
                    return ex;
            }

            return null;
        }

        /// <summary>
        /// Uses the same search rules as FindException. With T = Exception and a pattern, any
        /// exception anywhere in the chain whose message contains the text counts as a match.
        /// </summary>
        public static bool MatchesException<T>(Exception e, params string[] exceptionMessageToMatch) where T : Exception
        {
            return FindException<T>(e, exceptionMessageToMatch) != null;
        }


        /// <summary>
        /// Builds a multi-line text of type name, message and stack trace, then recurses into the
        /// inner and aggregated exceptions, so nested causes are indented only by their headings.
        /// secondaryMessage is added for the top exception only, because recursive calls do not
        /// pass it on.
        /// </summary>
        public static String GetExceptionDetails(Exception e, string secondaryMessage = null)
        {
            String result = String.Empty;

            // For a WebException that carries a response, the response URI is placed before
            // everything else.
            var webexception = e as WebException;
            if(webexception != null)
            {
                if (webexception.Response != null)
                {
                    result += "RequestUri(" + webexception.Response.ResponseUri + ")" + Environment.NewLine;
                }
            }

            // {2} is used twice to leave a blank line between the message and the stack trace.
            result += String.Format("{0}: {1}{2}{2}{3}", e.GetType().Name, e.Message, Environment.NewLine, e.StackTrace);

            if (!String.IsNullOrEmpty(secondaryMessage))
            {
                result += String.Format("{0}{0}Secondary Message: {1}", Environment.NewLine, secondaryMessage);
            }

            if (e.InnerException != null)
                result += Environment.NewLine + Environment.NewLine + "InnerException: " + GetExceptionDetails(e.InnerException);

            // AggregateException.InnerException is the first of InnerExceptions, so that first
            // entry also appears under the InnerException heading above.
            var aggrex = e as AggregateException;
            if (aggrex != null)
            {
                foreach (var exception in aggrex.InnerExceptions)
                {
                    result += Environment.NewLine + Environment.NewLine + "AggregateException: " + GetExceptionDetails(exception);
                }
            }




            return result;
        }

        /// <summary>
        /// Fills a format string from StringTable with fourteen values, passed by position as {0}
        /// to {13}. Sections that do not apply stay as empty strings, so they leave no text behind.
        /// </summary>
        public static string BuildErrorReport(string exceptionID, bool getVerboseReport, string stack = null)
        {
            string serverType = string.Empty;
            string serverInfo = string.Empty;

            // Without a current data source, the server type and version slots stay empty.
            if (ConnectionService2.CurrentDataSource != null)
            {
                serverType = ConnectionService2.CurrentDataSource.DataSourceType.ToString();
                serverInfo = ConnectionService2.CurrentDataSource.GetVersionString();

                // The trailing newline is added only when there is version text, so an empty
                // version adds no blank line.
                if (!String.IsNullOrEmpty(serverInfo))
                    serverInfo += Environment.NewLine;
            }

            String registrationInformation = String.Empty;
            String isValidText = String.Empty;
            String upgradeText = String.Empty;

            // Registration, serial and subscription lines are filled only for the paid edition;
            // otherwise they stay empty.
            if (LicenseManager.IsPaidEdition)
            {

                registrationInformation = String.Format("Registered To: {0}{1}", OptionManager.CurrentOption.RegistrationName, Environment.NewLine);
                String registrationSerial = OptionManager.CurrentOption.RegistrationSerial;
                // When the default registration is not in use, the stored serial is replaced by a
                // placeholder text in the report.
                if (!OptionManager.CurrentOption.UseDefaultRegistration)
                    registrationSerial = "ACTIVATION IN PROGRESS";

                isValidText = String.Format("Registration Serial: {0}{1}", registrationSerial, Environment.NewLine);

                if (LicenseManager.UpgradeExpiration.HasValue)
                    upgradeText = String.Format("Subscription Expiration: {0}{1}", LicenseManager.GetUpgradeMessage(), Environment.NewLine);
            }

            // The terminal services flag is lower-cased, so it appears as "true" or "false".
            String message = String.Format(StringTable.DecodeString(914682),
                serverType,
                serverInfo,
                registrationInformation,
                isValidText,
                upgradeText,
                ProductInfo.Application.Name,
                Diagnostics2.AppInfo.Version,
                AppEnvironment.RunningSinceText,
                AppEnvironment.MemoryUsageText,
                Diagnostics2.SessionManager.SessionCount,
                (SystemUtils.IsRunningInTerminalServices).ToString().ToLower(),
                exceptionID,
                ScreenScale.ScaleFactorPercent,
                AppDirectories.ExecutableDirectory);

            // The stack section is appended after the formatted body, and only when a stack is
            // supplied.
            if (!String.IsNullOrEmpty(stack))
            {
                message += StringTable.DecodeString(914994) + stack;
            }

            // A verbose report from the exception manager goes last, after a newline.
            if (getVerboseReport)
            {
                message += Environment.NewLine + Diagnostics2.ExceptionManager.GenerateVerboseReport();
            }

            return message;
        }



        /// <summary>
        /// Returns true when the exception was dealt with here (ignored, logged or shown), and
        /// false only when no rule matched and the stack trace points into a known component. Rules
        /// are tested top to bottom and the first match wins, so a more specific rule must stay
        /// above a broader one that would also match.
        /// </summary>
        public static bool HandleException(Exception e)
        {
            // A second call made while one is running is reported as handled straight away, so
            // handling that itself fails cannot recurse without end.
            if (applicationIsCurrentlyHandlingException)
                return true;

            applicationIsCurrentlyHandlingException = true;

            // The finally block clears the flag on every return, including the early ones.
            try
            {
                if (MatchesException<ThreadAbortException>(e))
                {
                    // Ignore ThreadAbortException.

                    return true; // handled
                }

                // Disposed-object errors are logged but show no dialog.
                if (MatchesException<ObjectDisposedException>(e))
                {
                    Logger.HandleError(e);

                    return true; // handled
                }

                // Matches either a FileNotFoundException or any exception in the chain whose
                // message contains this text.
                if (MatchesException<FileNotFoundException>(e, "LastPass") || MatchesException<Exception>(e, "LastPass"))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(e.Message, false);
                    return true;
                }

                if (MatchesException<LicenseException>(e))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(e.Message, false);
                    return true;
                }

                // The timeout texts are the same message in several languages, because the match
                // is done on the localized Message. Only this 403 wording lands here; the "(403)
                // Forbidden." wording is handled by the next rule.
                if (MatchesException<System.Net.WebException>(e, "The request failed with HTTP status 403: Forbidden.", "The operation has timed out", "Le délai imparti est écoulé", "Se agotó el tiempo de espera de la operación", "Die Zeitgrenze für den Vorgang wurde erreicht"))
                {
                    Logger.HandleError(e);

                    // Wraps the error in a MaintenanceException. RunErrorDialog's silent
                    // DataSourceException branches exclude that type, so the dialog path is taken.
                    e = new MaintenanceException(e.Message, e);
                    ShowErrorDialog(DataSourceManager.CurrentDataSource, e, null, false);
                    return true;
                }

                if (MatchesException<System.Net.WebException>(e, "The remote server returned an error: (403) Forbidden.") || MatchesException<System.IO.FileNotFoundException>(e, "The remote server returned an error: (403) Forbidden.") || MatchesException<System.MissingMethodException>(e))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.ApplicationRequiredDotNetFramework46, true);
                    return true;
                }

                // The FTP message must contain this exact text, trailing space included; a match
                // is only logged.
                if (MatchesException<Rebex.Net.FtpException>(e, "430 Authentication required. "))
                {
                    Logger.LogException(e);
                    return true;
                }

                if (MatchesException<InvalidOperationException>(e, "The specified path does not exist"))
                {
                    Diagnostics2.Dialogs.LogError(Messages.AccessIn32BitOnly, true);
                    return true;
                }

                // These rules end handling with no log and no dialog at all.
                if (MatchesException<InvalidComObjectException>(e, "COM object that has been separated from its underlying RCW cannot be used."))
                {
                    return true;
                }

                if (MatchesException<SoapException>(e, "Problem processing request. Please try again.") || MatchesException<Exception>(e, "Sorry, there was a problem processing your request."))
                {
                    Logger.HandleError(e);

                    return true; // handled
                }

                // Each line tests the same access-denied message in a different display language.
                if (MatchesException<System.ComponentModel.Win32Exception>(e, "Access is denied")
                    || MatchesException<System.ComponentModel.Win32Exception>(e, "Accès refusé")
                    || MatchesException<System.ComponentModel.Win32Exception>(e, "Acceso denegado")
                    || MatchesException<System.ComponentModel.Win32Exception>(e, "Zugriff verweigert")
                    || MatchesException<System.ComponentModel.Win32Exception>(e, "Доступ запрещен")
                    || MatchesException<System.ComponentModel.Win32Exception>(e, "拒绝访问"))
                {
                    return true;
                }

                if ((MatchesException<AccessViolationException>(e, "Attempted to read or write protected memory"))
                    || (MatchesException<AccessViolationException>(e, "Tentative de lecture ou d’écriture dans une zone de mémoire protégée."))
                    || (MatchesException<AccessViolationException>(e, "Intento de lectura o escritura de un área de memoria protegida")))
                {
                    Logger.LogException(e);

                    return true; // handled
                }

                if (MatchesException<FileNotFoundException>(e, "Remote Desktop Services objects are registered"))
                {
                    return true; // handled
                }

                if (MatchesException<SEHException>(e, "External component has thrown an exception"))
                {
                    Logger.LogException(e);

                    return true; // handled
                }

                if (MatchesException<FileNotFoundException>(e, "System.Web.Mvc"))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.IISMustBeInstalledToAccessThisFeature, false);
                    return true;
                }

                // SQL timeouts in any of the listed languages are logged, then shown with a hint
                // about reaching the database.
                if (MatchesException<System.Data.SqlClient.SqlException>(e, "Timeout expired") || MatchesException<System.Data.SqlClient.SqlException>(e, "Le délai d'attente imparti s'est écoulé avant la fin de l'opération") || MatchesException<System.Data.SqlClient.SqlException>(e, "Tiempo de espera agotado transcurrido antes de que la operación haya finalizado") || MatchesException<System.Data.SqlClient.SqlException>(e, "Das Zeitlimit für den Vorgang wurde überschritten, bevor der Vorgang abgeschlossen wurde") || MatchesException<System.Data.SqlClient.SqlException>(e, "Превышено время ожидания до завершения операции") || MatchesException<System.Data.SqlClient.SqlException>(e, "在操作完成前或便已过期"))
                {
                    Logger.LogException(e);
                    ShowErrorDialog(DataSourceManager.CurrentDataSource, e, Messages.UnableToAccessDatabaseCheckVPN, false);
                    return true;
                }

                if (MatchesException<Exception>(e, StringTable.DecodeString(917854)))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.AccessOnlyIn32Bit, false);
                    return true;
                }

                // A DataSourceException anywhere in the chain goes to the dialog flow, which may
                // switch the data source offline.
                if (MatchesException<DataSourceException>(e))
                {
                    ShowErrorDialog(DataSourceManager.CurrentDataSource, e, null, false);

                    return true;
                }

                if (MatchesException<FileNotFoundException>(e, "PowerShell is not installed on this machine."))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.ShowLinkMessage(Messages.PleaseInstallPowerShell, StringTable.DecodeString(918069), DataSourceImages.PowerShell);
                    return true;
                }

                if (MatchesException<Exception>(e, "FIPS Security Policy"))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.FIPSMustBeEnabled, false);
                    return true;
                }

                if (MatchesException<FileNotFoundException>(e, "VMware.VimAutomation.Core"))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.PleaseInstallVMwareVSpherePowerCLI, false);
                    return true; // handled
                }

                if (MatchesException<InvalidCastException>(e, "Unable to cast COM object") || MatchesException<InvalidCastException>(e, "'System.__ComObject' to interface type 'IWshRuntimeLibrary.IWshShortcut'"))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(StringTable.DecodeString(918480) + e.Message, false);
                    return true;
                }

                if (MatchesException<COMException>(e, "The specified module could not be found."))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.UnableToCompleteOperationPendingRestart, false);
                    return true;
                }

                if (MatchesException<InvalidOperationException>(e, "http://www.w3.org/2001/XMLSchema"))
                {
                    Logger.HandleError(e);

                    return true;
                }

                // Checks the SqlException error numbers listed here before the generic
                // SqlException rule below; otherwise that rule would take them to the error dialog
                // instead of the exception dialog.
                if (MatchesSqlErrorNumber(e, 208, 515, 547, 2627, 8152))
                {
                    Logger.LogException(e);

                    ShowExceptionDialog(DataSourceManager.CurrentDataSource, e);
                    return true;
                }

                // Broad fallback for database errors; it stays after the specific SQL rules above.
                if (MatchesException<SqlException>(e)
                    || MatchesException<MySqlException>(e)
                    || MatchesException<InvalidOperationException>(e, "Exception has been thrown by the target"))
                {
                    ShowErrorDialog(DataSourceManager.CurrentDataSource, e, null, false);
                    return true;
                }
                else if (MatchesException<Exception>(e, "Could not load file or assembly"))
                {
                    // Assembly load failures ask for the verbose report in the dialog.
                    ShowErrorDialog(DataSourceManager.CurrentDataSource, e, null, true);
                    return true; // handled
                }
                else if (MatchesException<OfflineModeException>(e))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(Messages.NoInternetDetected, false);
                    return true;
                }
                else if (MatchesException<InvalidCredentialsException>(e))
                {
                    Logger.HandleError(e);

                    Diagnostics2.Dialogs.LogError(e.Message, false);

                    return true;
                }


                // An unmatched exception whose stack trace shows none of the known component
                // markers is logged and reported handled. Only unmatched exceptions that do show
                // those markers return false to the caller.
                if (!IsKnownComponentStackTrace(e))
                {
                    Logger.LogException(e);

                    return true;
                }
            }
            finally
            {
                applicationIsCurrentlyHandlingException = false;
            }

            // Reached only after the finally block has cleared the re-entrancy flag.
            return false; // not handled

        }


        /// <summary>
        /// Set while HandleException runs. It is a single static flag, not tracked per thread.
        /// </summary>
        static Boolean applicationIsCurrentlyHandlingException = false;

        /// <summary>
        /// Like FindException, but it compares SqlException.Number against the given codes and
        /// follows only InnerException, not AggregateException entries. For example, a SqlException
        /// with Number 2627 and codes {208, 515, 547, 2627, 8152} gives true. With no codes given,
        /// any SqlException in the chain matches.
        /// </summary>
        public static bool MatchesSqlErrorNumber(Exception e, params int[] errorCodeToMatch)
        {
            if (e == null)
                return false;

            var sqlex = e as System.Data.SqlClient.SqlException;
            if (sqlex != null)
                if (ArrayUtils.IsNullOrEmpty(errorCodeToMatch))
                    return true;

            if (sqlex != null && errorCodeToMatch != null)
                if (errorCodeToMatch.Any(m => sqlex.Number == m))
                    return true;

            // A SqlException whose number is not listed does not stop the search; its inner
            // exceptions are still checked.
            return MatchesSqlErrorNumber(e.InnerException, errorCodeToMatch);
        }


        /// <summary>
        /// Queues the dialog logic to the UI thread through Dispatcher.RunOnUiThread, so it can be
        /// called from worker threads; the decision itself is made in RunErrorDialog.
        /// </summary>
        public static void ShowErrorDialog(DataSourceBase dataSource, Exception ex, string moreInformation = null, bool getVerboseReport = false)
        {
            Dispatcher.RunOnUiThread(() => RunErrorDialog(dataSource, ex, moreInformation, getVerboseReport), false);
        }

        public static void ShowExceptionDialog(DataSourceBase dataSource, Exception ex)
        {
            Dispatcher.RunOnUiThread(() => Diagnostics2.Dialogs.ShowExceptionMessage(ex), false);
        }

        /// <summary>
        /// Handles a fixed order of cases: user mismatch, inconsistent data, an error already on
        /// screen, then the offline-capable path or a plain dialog. Branches that set UserCancelled
        /// rely on the finally block to clear it again later.
        /// </summary>
        private static void RunErrorDialog(DataSourceBase dataSource, Exception ex, string moreInformation, bool getVerboseReport)
        {
            try
            {
                // A user mismatch is checked before the IsShowingError test, so its message is
                // shown even when another error dialog is open.
                var mismatch = FindException<UserMismatchException>(ex);
                if (mismatch != null)
                {
                    ConnectionService2.IsReady = false;
                    ConnectionService2.CurrentDataSource.UserCancelled = true;
                    Diagnostics2.Dialogs.LogError(String.Format(Messages.ConnectionFailedDueToMismatchOfUsersDuringTheAuthenticationProcess, mismatch.RequestedUser, mismatch.ReturnedUser), false);
                    return;
                }

                // Choosing Retry schedules ResumeOnline, which clears UserCancelled and refreshes
                // sessions.
                if (MatchesException<InconsistentDataException>(ex))
                {
                    ConnectionService2.IsReady = false;
                    ConnectionService2.CurrentDataSource.UserCancelled = true;
                    if (Diagnostics2.Dialogs.ShowExceptionMessage(ex) == DialogResult.Retry)
                        Dispatcher.RunDelayed(ResumeOnline, 100);
                    return;
                }

                // Prevents stacking a second error dialog over one that is already showing.
                if (Diagnostics2.Dialogs.IsShowingError)
                    return;

                if (AppRuntime.CanGoOffline(dataSource))
                {
                    // A plain data source error shows no dialog. The data source is switched
                    // offline only if it was in the middle of going online.
                    if (ex is DataSourceException && !(ex is MaintenanceException))
                    {
                        if (dataSource.IsGoingOnline)
                            AppRuntime.GoOffline(dataSource, true);

                        ConnectionService2.CurrentDataSource.UserCancelled = true;
                        return;
                    }

                    // Goes offline without asking when the exception requests it or the data
                    // source or identity is set to stay offline.
                    if (ex is GoOfflineException || dataSource.AutoGoOffline || ConnectionIdentity.KeepOfflineMode)
                    {
                        ConnectionService2.IsReady = true;
                        AppRuntime.GoOffline(dataSource, true);
                        return;
                    }

                    Diagnostics2.Dialogs.HideWindow(Diagnostics2.Dialogs.ConnectionNotifier, false);

                    // In restricted mode no dialog is shown, and the connection state is left as
                    // it is.
                    if (AppRuntime.IsRestricted)
                        return;

                    // OK cancels the connection, and Yes switches to offline mode with IsReady
                    // set. Any other result returns without changing the state.
                    switch (Diagnostics2.Dialogs.ShowErrorDialog(dataSource, ex, moreInformation, true, getVerboseReport))
                    {
                        case DialogResult.OK:
                            ConnectionService2.IsReady = false;
                            ConnectionService2.CurrentDataSource.UserCancelled = true;
                            return;
                        case DialogResult.Yes:
                            ConnectionService2.IsReady = true;
                            AppRuntime.GoOffline(dataSource, true);
                            return;
                    }
                    return;
                }

                // Without offline support, a plain data source error only marks the data source as
                // cancelled.
                if (ex is DataSourceException && !(ex is MaintenanceException))
                {
                    ConnectionService2.CurrentDataSource.UserCancelled = true;
                    return;
                }

                // This dialog call passes false where the offline path passes true.
                Diagnostics2.Dialogs.ShowErrorDialog(dataSource, ex, moreInformation, false, getVerboseReport);
                ConnectionService2.IsReady = false;
                ConnectionService2.CurrentDataSource.UserCancelled = true;
            }
            finally
            {
                // Runs after every branch, including the early returns, so UserCancelled is
                // cleared again after a delay of 100 units.
                Dispatcher.RunDelayed(ResetUserCancelled, 100);
            }
        }

        private static void ResumeOnline()
        {
            DataSourceManager.CurrentDataSource.UserCancelled = false;
            Diagnostics2.SessionRecorder.Refresh(false, false, false, true, true);
        }

        /// <summary>
        /// The null check covers a data source that was cleared before the delayed call ran.
        /// </summary>
        private static void ResetUserCancelled()
        {
            if (ConnectionService2.CurrentDataSource != null)
                ConnectionService2.CurrentDataSource.UserCancelled = false;
        }

        /// <summary>
        /// Tests the lower-cased stack trace for marker texts. For example, a frame containing
        /// "System.Data.SQLite" becomes "system.data.sqlite" and gives true. A null exception or a
        /// null stack trace gives false.
        /// </summary>
        public static bool IsKnownComponentStackTrace(Exception errorDescription)
        {
            if (errorDescription == null)
                return false;


            // A missing stack trace becomes an empty string, so the Contains checks below return
            // false instead of throwing.
            var lowered = (errorDescription.StackTrace != null ? errorDescription.StackTrace.ToLower() : String.Empty);
            if (lowered.Contains("system.data.sqlite"))
            {
                return true;
            }

            return lowered.Contains("remote_desktop_manager_windows.dll") || lowered.Contains("rdmregistration.cs");
        }
    }
}
