/*
 * Carries out a connection's event settings around connecting: a before-connection event with
 * optional wake-on-LAN and a TCP reachability poll, an optional before-connection prompt, an
 * after-connection event, and a delayed typing macro or macro script. ProcessEvent dispatches one
 * ConnectionEvent by its type for both the before and after paths. StartAfterConnectionTypingMacro
 * starts a TypingMacroTimer that carries its Connection. TimerElapsed, attached through
 * Dispatcher.Pending, stops that timer on its first tick and runs the macro in the connection's
 * configured mode.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Timer = System.Timers.Timer;

namespace App
{
    public static class ConnectionEventRunner
    {
        /// <summary>
        /// Handles the connection event after the connection
        /// </summary>
        public static bool RunBeforeConnectionEvents(Connection con)
        {
            // A null connection yields false and runs nothing.
            if (con == null)
            {
                return false;
            }

            // The method returns true for any non-null connection, whatever ProcessEvent reports
            // here.
            var ret = ProcessEvent(con.Events.GetAfterConnectionEvent(), con);

            // With the typing macro disabled, no timer is scheduled.
            if (!con.Events.AfterConnectionTypingMacroEnabled)
            {
                return true;
            }

            StartAfterConnectionTypingMacro(con);
            return true;
        }

        /// <summary>
        /// Handles the connection event before the connection
        /// </summary>
        public static bool ConnectWithWakeOnLanAndPortCheck(Connection con)
        {
            if (con == null)
            {
                return false;
            }

            // The before-connection event runs ahead of any power-on step, so its command or
            // prompt happens even if wake-on-LAN later fails.
            var cle = con.Events.GetBeforeConnectionEvent(false);
            var ret = ProcessEvent(cle, con);

            // Only PowerOnAfterPromptMessage mode sends wake-on-LAN and polls the port; other
            // modes return the event result directly.
            if (con.Events.BeforeConnectionPowerOnMode == BeforeConnectionPowerOnMode.PowerOnAfterPromptMessage)
            {
                if (!ConnectionChecker.SendWakeOnLan(con))
                {
                    Diagnostics2.Dialogs.LogError(Messages.WakeOnLANFailedPleaseVerifyYourSettings, false);
                    return false;
                }

                int port;
                // A HostPort of zero or below counts as unset, so the registry supplies the port.
                if (con.HostPort < 1)
                {
                    port = ConnectionHandlerRegistry.GetPort(con);
                }
                else
                {
                    port = con.HostPort;
                }

                // The delegate sets autoEvent, and the check below reads it after ShowWaitProgress
                // returns, which carries the poll's outcome out of the wait dialog.
                var autoEvent = false;
                Diagnostics2.Dialogs.ShowWaitProgress(string.Format(Messages.TryingToReachHostOnPortX, port), delegate
                {
                    var retryCount = 0;
                    // Makes up to retry count plus one attempts and stops at the first success;
                    // with a retry count of 2, retryCount values 0, 1 and 2 pass the test, giving
                    // three attempts.
                    while (!autoEvent && retryCount <= con.Events.BeforeConnectionWOLRetryCount)
                    {
                        retryCount++;
                        autoEvent = ConnectionChecker.TryTcpConnect(con.Host, port, con.Events.BeforeConnectionWOLPortScanTimeout);
                    }
                }, null);

                if (!autoEvent)
                {
                    Diagnostics2.Dialogs.LogError(String.Format(Messages.TheHostIsUnreachableOnPortX, port), false);
                    return false;
                }
            }

            // Once the host is reached, the before-connection event's result decides, so a null
            // event still gives false.
            return ret;
        }

        public static bool HasBeforeConnectionPrompt(Connection con)
        {
            if (con == null)
            {
                return false;
            }

            // A prompt not marked late is shown now and its result returned; a late prompt is not
            // shown here and true is returned.
            if (!con.Events.BeforeConnectionPromptMessageLate)
            {
                return ShowBeforeConnectionPrompt(con.Events);
            }

            return true;
        }

        public static void StartAfterConnectionTypingMacro(Connection con)
        {
            // Manual mode needs macro text and Script mode needs a macro ID, and either one
            // missing cancels scheduling; any other mode still schedules the timer.
            if (con.Events.AfterConnectionMode == AfterConnectionMacroMode.Manual)
            {
                if (string.IsNullOrEmpty(con.Events.AfterConnectionTypingMacro))
                {
                    return;
                }
            }

            if (con.Events.AfterConnectionMode == AfterConnectionMacroMode.Script)
            {
                if (string.IsNullOrEmpty(con.Events.AfterConnectionTypingMacroID))
                {
                    return;
                }
            }
            
            var timer = new TypingMacroTimer(con);
            timer.Elapsed += Dispatcher.Pending(TimerElapsed);
            // The delay is a fixed 500 ms plus the initial delay in seconds; an initial delay of 3
            // gives 3500 ms.
            timer.Interval = 500 + (con.Events.AfterConnectionTypingMacroInitialDelay * 1000);
            timer.Start();
        }

        /// <summary>
        /// Helper method for displaying the prompt message and prompt passcode
        /// </summary>
        public static bool ShowBeforeConnectionPrompt(ConnectionEvents c)
        {
            // A message with no passcode is only displayed, and the method returns true.
            if (!string.IsNullOrEmpty(c.BeforeConnectionPromptMessage) && string.IsNullOrEmpty(c.BeforeConnectionPassCode))
            {
                Diagnostics2.Dialogs.PromptMessageDisplay(c.BeforeConnectionPromptMessage);
                return true;
            }

            // Any passcode, with or without a message, goes through
            // HandleBeforeConnectionPromptEvent, whose result decides; with neither set, true is
            // returned.
            if (!string.IsNullOrEmpty(c.BeforeConnectionPromptMessage) || !string.IsNullOrEmpty(c.BeforeConnectionPassCode))
            {
                return Diagnostics2.Dialogs.HandleBeforeConnectionPromptEvent(c);
            }

            return true;
        }

        private static bool ProcessEvent(ConnectionEvent cle, Connection con)
        {
            // A null event gives false; every non-null type, unknown ones included, returns true
            // whatever the command, copy or macro does.
            if (cle == null)
            {
                return false;
            }

            switch (cle.EventType)
            {
                case ConnectionEventType.None:
                    return true;
                case ConnectionEventType.ExecuteExternalCommandlet:
                    // The command line event passes CommandLine, and the script event below passes
                    // ScriptFileName; the other arguments are identical.
                    PathJoiner.ExecuteExternal(cle.CommandLine, cle.UseDefaultWorkingDirectory, null, cle.WaitForExit, cle.Timeout, true, cle.Pause);
                    return true;
                case ConnectionEventType.ExecuteExternalScript:
                    PathJoiner.ExecuteExternal(cle.ScriptFileName, cle.UseDefaultWorkingDirectory, null, cle.WaitForExit, cle.Timeout, true, cle.Pause);
                    return true;
                case ConnectionEventType.PromptMessage:
                    if (!string.IsNullOrEmpty(cle.PromptMessage))
                    {
                        Diagnostics2.Dialogs.PromptMessageDisplay(cle.PromptMessage);
                    }
                    return true;
                case ConnectionEventType.MacroScript:
                    var c = ConnectionService2.FindConnection(cle.MacroScriptConnectionID);
                    Diagnostics2.Macros.ExecuteMacroScriptConnection(con, c, ExecuteMacroScriptMode.Connect);
                    return true;
                case ConnectionEventType.CopyToClipboard:
                    // The stored clipboard value passes through PathNormalizer.Decrypt before it
                    // is copied.
                    var ret = ClipboardService.CopyText(PathNormalizer.Decrypt(cle.CopyToClipboard), false);
                    return true;
                default:
                    return true;
            }
        }
        
        static void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            var timer = sender as Timer;
            // Stopping first matters because System.Timers.Timer resets automatically by default,
            // so it would otherwise fire again while the macro runs.
            timer.Stop();

            // Only a TypingMacroTimer carries a connection; any other timer is just stopped.
            if (!(timer is TypingMacroTimer))
            {
                return;
            }
            
            var cet = (TypingMacroTimer)timer;

            switch (cet.Connection.Events.AfterConnectionMode)
            {
                case AfterConnectionMacroMode.Manual:
                    // The alert is skipped when the option disables it, but typing goes ahead
                    // either way.
                    if (!OptionManager.CurrentOption.DisableExecuteTypingMacroBalloon)
                    {
                        var msg = String.Format(Messages.ExecutingMacroForX, cet.Connection.NameFormatted);
	                    Diagnostics2.AlertBar.DisplayMessage(Diagnostics2.CurrentUserScope.MainWindow, msg, ImageLoader.LoadImage(ImageKey.RibbonExecuteMacroLarge));
                    }

                    // Passes the macro text, the per-key and per-command delay values, the
                    // connection and CurrentUser2.IsActive.
                    MacroRunner.TypeText(cet.Connection.Events.AfterConnectionTypingMacro, cet.Connection.Events.AfterConnectionTypingMacroDelayValue, cet.Connection.Events.AfterConnectionTypingMacroCommandDelayValue, cet.Connection, CurrentUser2.IsActive);

                    break;
                case AfterConnectionMacroMode.Script:
                    // Script mode looks up the macro connection by its stored ID at the moment the
                    // timer fires.
                    Diagnostics2.Macros.ExecuteMacroScriptConnection(ConnectionService2.FindConnection(cet.Connection.Events.AfterConnectionTypingMacroID), ExecuteMacroScriptMode.Connect, cet.Connection);
                    break;
            }
        }

        /// <summary>
        /// Holds the connection so the single static Elapsed handler knows whose macro to run.
        /// </summary>
        private sealed class TypingMacroTimer : Timer
        {
            private readonly Connection connection;

            public TypingMacroTimer(Connection connection)
            {
                this.connection = connection;
            }

            public Connection Connection
            {
                get
                {
                    return connection;
                }
            }
        }
    }
}
