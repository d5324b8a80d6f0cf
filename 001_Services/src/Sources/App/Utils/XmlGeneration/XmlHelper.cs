/*
 * Moves text and connection lists between the app and the macOS general pasteboard, and can erase
 * copied text after a countdown. Pasteboard calls run through main-thread invocations whose
 * results are captured into locals. Single-line copies arm a countdown and start a
 * ClipboardWatcher that rewrites the copied text every half second. The On1Second handler counts
 * down, clears at zero, and on the next tick stops the watcher and clears again. Connections
 * become XML stored under both a text type and a data type, and paste reads that data back.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static class ClipboardService
    {
        /// <summary>
        /// Non-null only between StartClipboardTimer and the next ClearClipboardTimer; starting a
        /// new watcher stops the old one, so at most one is kept.
        /// </summary>
        private static ClipboardWatcher clipboardWatcher;
        private static int currentClearClipboardDelay = -1;
        private static readonly SecureClipboardProvider secureClipboardProvider = new SecureClipboardProvider();
        private static readonly string clipboardDataDataType = StringTable.DecodeString(902464);
        private static readonly string clipboardTextDataType = StringTable.DecodeString(902529);

        static ClipboardService()
        {
            // Subscribes once for the life of the process, so OnClearTimerTick runs on every
            // On1Second event, whether or not a copy is pending.
            AutoUpdater.On1Second += OnClearTimerTick;
        }

        /// <summary>
        /// Current Value of the clear clipboard throttling values. Will count down to 0 and then clear the clipboard if needed
        /// </summary>
        public static int CurrentClearClipboardDelay
        {
            get { return currentClearClipboardDelay; }
            private set { currentClearClipboardDelay = value; }
        }

        public static int ClearClipboardDelay
        {
            get { return OptionManager.CurrentOption.ClearClipboardDelay; }
        }

        #region MacOS Peformance Threadding Collision Fix

        /// <summary>
        /// Example with a delay of 2: ticks go 2→1 and 1→0, then 0 clears the pasteboard and sets
        /// -1. The watcher can still rewrite the text until the next tick, when the negative branch
        /// stops it and clears once more. Later ticks do nothing because the watcher is null.
        /// </summary>
        public static void OnClearTimerTick()
        {
            if (CurrentClearClipboardDelay < 0)
            {
                ClearClipboardTimer();
            }
            else if (CurrentClearClipboardDelay == 0)
            {
                CurrentClearClipboardDelay = -1;
                bool returnValue = ClearClipboard();
            }
            else
            {
                CurrentClearClipboardDelay--;
            }
        }

        /// <summary>
        /// The captured value is checked after the main-thread call returns; only the presence of
        /// the data type is tested, not whether its content parses.
        /// </summary>
        public static bool HasConnectionData
        {
            get
            {
                NSData data = null;

                Diagnostics2.Dialogs.InvokeOnMainThread(() =>
                {
                    data = NSPasteboard.GeneralPasteboard.GetDataForType(clipboardDataDataType);
                });

                if (data == null)
                {
                    return false;
                }

                return true;
            }
        }

        public static void CopyConnections(Business.Connection[] connections, Business.Connection[] connectionWithCredentials, ConnectionMergeOptions copyOption)
        {
            var list = new System.Collections.Generic.List<Business.Connection>();

            foreach (Business.Connection con in connections)
            {
                // Serializing and then deserializing the copy gives each entry its own objects,
                // detached from the live connection; entries that deserialize to null are dropped.
                var serialized = ObjectSerializer.Serialize(con.CreateCopy(!copyOption.ChangeID, copyOption.IncludeSubConnections));
                Business.Connection c = ObjectSerializer.Deserialize(serialized, typeof(Business.Connection), true, null) as Business.Connection;
                if (c != null)
                {
                    list.Add(c);
                }
            }

            if (copyOption.ResolveVariables)
            {
                foreach (var tempCon in list)
                {
                    PathNormalizer.GetMacroConnection(false, false, tempCon, 0);
                }
            }

            if (copyOption.IncludePasswordHistory == false)
            {
                foreach (var tempCon in list)
                {
                    tempCon.ClearPasswordHistory();
                }
            }

            ConnectionTracker.AddToSubConnectionClipboard(list.ToArray(), connectionWithCredentials);

            // The same XML bytes go under both types, so text-only readers see the XML while
            // HasConnectionData and PasteConnections look for the data type.
            var xml = ObjectSerializer.Serialize(list.ToArray());
            var data = NSData.FromString(xml);

            Diagnostics2.Dialogs.InvokeOnMainThread(() =>
            {
                // DeclareTypes empties the pasteboard and must come before the writes; both types
                // are declared in one call so that neither write wipes the other.
                var dataType = NSPasteboard.GeneralPasteboard.DeclareTypes(new string[] { clipboardTextDataType, clipboardDataDataType }, null);
                var textDataCopied = NSPasteboard.GeneralPasteboard.SetDataForType(data, clipboardTextDataType);
                var dataDataCopied = NSPasteboard.GeneralPasteboard.SetDataForType(data, clipboardDataDataType);
            });
        }

        /// <summary>
        /// Writes the text without arming the countdown, so it is never cleared automatically; a
        /// null or empty item shows a notification and returns false.
        /// </summary>
        public static bool CopyText(string item, bool showNotification = false)
        {
            if (string.IsNullOrEmpty(item))
            {
                Diagnostics2.Notifications.ShowSystemNotification(Messages.ClipboardNotification, Messages.NothingToCopyToTtheClipboard, null);
                return false;
            }

            return SetClipboardText(item);
        }

        public static bool CopyTextArray(string[] values, bool showNotification)
        {
            // Only the first entry is checked for emptiness; later entries are passed on as given.
            if (ArrayUtils.IsNullOrEmpty(values) || string.IsNullOrEmpty(values[0]))
            {
                Diagnostics2.Dialogs.ShowDialogNotification(Messages.NothingToCopyToTtheClipboard);
                return false;
            }

            // Returns true once the values are handed to the secure provider; the provider's own
            // outcome is not reported.
            secureClipboardProvider.PublishSecureStrings(values, OptionManager.CurrentOption.ClipboardSecureCopyDelay);

            return true;
        }

        public static bool CopyTextWithMethod(string valueToSend, bool showNotification = false)
        {
            // Methods other than SingleLineFormat go through CopyTextArray as a one-item array,
            // which does its own empty check.
            if (OptionManager.CurrentOption.ClipboardCopy != ClipboardCopyMethod.SingleLineFormat)
            {
                return CopyTextArray(new[] { valueToSend }, showNotification);
            }
            if (string.IsNullOrEmpty(valueToSend))
            {
                Diagnostics2.Notifications.ShowSystemNotification(Messages.ClipboardNotification, Messages.NothingToCopyToTtheClipboard, null);
                return false;
            }

            // The countdown is armed before the write. The watcher starts only after a successful
            // write, so its constructor captures the text just copied.
            CurrentClearClipboardDelay = ClearClipboardDelay;
            if (SetClipboardText(valueToSend))
            {
                StartClipboardTimer();
                return true;
            }

            return false;
        }

        public static string GetClipboardText()
        {
            string retour = String.Empty;

            NSObject inspector = new NSObject();
            inspector.InvokeOnMainThread(() =>
            {
                // GetStringForType returns null when there is no text of this type, so the result
                // can be null rather than empty.
                retour = NSPasteboard.GeneralPasteboard.GetStringForType(clipboardTextDataType);
            });

            return retour;
        }

        public static Business.Connection[] PasteConnections(string curProj)
        {
            if (!HasConnectionData)
            {
                return null;
            }

            NSData data = null;

            // The pasteboard is read again after HasConnectionData, so the null check below still
            // covers content that changed in between.
            Diagnostics2.Dialogs.InvokeOnMainThread(() =>
            {
                data = NSPasteboard.GeneralPasteboard.GetDataForType(clipboardDataDataType);
            });

            if (data == null)
            {
                return null;
            }

            NSString output = NSString.FromData(data, NSStringEncoding.UTF8);
            if (output == null)
            {
                return null;
            }

            string buff = output.ToString();
            // The XML is parsed as an import into project curProj, and the import summary is shown
            // before the connections are returned.
            ConnectionQueryResult result = ConnectionFileIO.PrepareConnectionsFromFile(curProj, buff, null);

            if (result == null)
            {
                return null;
            }

            ConnectionFileIO.ShowImportResult(result, ImportMode.Default);

            return result.Connections;
        }

        public static bool SetClipboardText(string text)
        {
            bool succeeded = false;

            NSObject inspector = new NSObject();
            inspector.InvokeOnMainThread(() =>
            {
                // Declaring only the text type replaces earlier content, so connection data is
                // gone and HasConnectionData becomes false.
                NSPasteboard.GeneralPasteboard.DeclareTypes(new string[] { clipboardTextDataType }, null);
                succeeded = NSPasteboard.GeneralPasteboard.SetStringForType(text, clipboardTextDataType);
            });

            return succeeded;
        }


        /// <returns><c>true</c>, if clipboard was cleared, <c>false</c> otherwise.</returns>
        private static bool ClearClipboard()
        {
            bool retVal = false;

            NSObject inspector = new NSObject();
            inspector.InvokeOnMainThread(() =>
            {
                retVal = NSPasteboard.GeneralPasteboard.ClearContents() > 0;
            });

            return retVal;
        }

        private static void ClearClipboardTimer()
        {
            // Stop(true) also clears the pasteboard, so clearing happens only when a watcher
            // exists.
            if (clipboardWatcher != null)
            {
                clipboardWatcher.Stop(true);
            }
            clipboardWatcher = null;
        }

        private static void StartClipboardTimer()
        {
            if (clipboardWatcher != null)
            {
                // The old watcher stops without clearing, so the text just written stays on the
                // pasteboard.
                clipboardWatcher.Stop(false);
            }
            clipboardWatcher = new ClipboardWatcher();
        }

        #endregion ClipboardHelper

        /// <summary>
        /// Keeps the text present at creation and writes it back to the pasteboard every half
        /// second until stopped.
        /// </summary>
        private sealed class ClipboardWatcher : IDisposable
        {
            readonly string clipboardData;
            readonly NSTimer timer;
            public ClipboardWatcher()
            {
                clipboardData = NSPasteboard.GeneralPasteboard.GetStringForType(clipboardTextDataType);
                timer = NSTimer.CreateRepeatingScheduledTimer(0.5, TimerCallback);
            }

            public void Stop(bool clearCliboard)
            {
                Dispose();
                if (clearCliboard)
                {
                    ClipboardService.ClearClipboard();
                }
            }

            public void Dispose()
            {
                timer.Invalidate();
                timer.Dispose();
            }

            private void TimerCallback(NSTimer timer)
            {
                if (this.timer.IsValid)
                {
                    ClipboardService.SetClipboardText(clipboardData);
                }
            }
        }
    }
}
