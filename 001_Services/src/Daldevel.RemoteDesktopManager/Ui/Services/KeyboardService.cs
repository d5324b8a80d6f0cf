/*
 * Expands placeholders in macro text and then delivers the result to a remote session in one of
 * three ways: as a single typed string, as a paste started on the UI thread, or as a token
 * sequence replayed keystroke by keystroke. For the keystroke path, SplitMacroString turns the
 * text into tokens using MacroReader, ReadSingleParenthesis and ReadSingleBrance. SendAsBratThread
 * then walks those tokens on a queued worker, where it sleeps between steps. Each actual key
 * press, window switch or shortcut is marshalled to the UI thread through
 * Dispatcher.RunOnUiThread. All key sending goes through one KeyboardSender, which is resolved
 * once when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public static class MacroRunner
    {
        /// <summary>
        /// The Mac* key codes are used only as the main key or the modifiers of combined presses.
        /// When a key is sent without modifiers, the standard VirtualKeyCode values are used
        /// instead.
        /// </summary>
        private const VirtualKeyCode MacCommandKey = (VirtualKeyCode)55;
        private const VirtualKeyCode MacShiftKey = (VirtualKeyCode)56;
        private const VirtualKeyCode MacOptionKey = (VirtualKeyCode)58;
        private const VirtualKeyCode MacControlKey = (VirtualKeyCode)59;
        private const VirtualKeyCode MacReturnKey = (VirtualKeyCode)36;
        private const VirtualKeyCode MacTabKey = (VirtualKeyCode)48;
        private const VirtualKeyCode MacForwardDeleteKey = (VirtualKeyCode)117;

        /// <summary>
        /// Resolved from ConnectionTypeRegistry once, at type initialization. The Keyboard property
        /// and every send path share this single instance.
        /// </summary>
        private static readonly KeyboardSender LegacyKeyboardService = ConnectionTypeRegistry.Resolve<KeyboardSender>();

        public static KeyboardSender Keyboard
        {
            get { return LegacyKeyboardService; }
        }

        /// <summary>
        /// Uses a 300 ms delay and a 50 ms key delay, passes no connection and leaves password
        /// typing off, so the placeholder that needs allowPasswordTyping stays unreplaced.
        /// </summary>
        public static void TypeText(string text)
        {
            TypeText(text, 300, 50, null, false);
        }

        /// <summary>
        /// Placeholders are replaced in a fixed order before the delivery path is chosen. The first
        /// path that applies wins: text typing, then clipboard paste, then keystroke replay. Only
        /// the replay path uses keyDelay. The delay value serves as the paste delay or as the pause
        /// length.
        /// </summary>
        public static void TypeText(string text, int delay, int keyDelay, Connection connection, bool allowPasswordTyping)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // These two flags come from different checks and can differ. When both are true, text
            // typing wins because it returns first. The text-typing flag is also false whenever
            // the typing optimization option is disabled.
            bool useTextTyping = !OptionManager.CurrentOption.DisableTypingMacroOptimization && RemoteSessions.IsTerminalCompatible(connection);
            bool useClipboard = ConnectionConverters.IsTerminalCompatible(connection);

            if (text.Contains(StringTable.DecodeString(941387)))
            {
                string server = ConnectionService2.GetDataServer(connection, true);
                text = text.Replace(StringTable.DecodeString(941387), server);
            }

            if (text.Contains(StringTable.DecodeString(941408)))
            {
                string password = ConnectionService2.GetDataPassword(connection, true);
                text = text.Replace(StringTable.DecodeString(941408), password);
            }

            // Without allowPasswordTyping, this placeholder is left in the text and is later typed
            // or sent as literal macro content.
            if (allowPasswordTyping)
            {
                if (text.Contains(StringTable.DecodeString(941425)))
                {
                    string domain = ConnectionService2.GetDataDomain(connection, true);
                    // The substituted value is rewritten only when it will go through the macro
                    // parser. With text typing, the raw value is sent as is.
                    if (!useTextTyping)
                        domain = EncodeMacroPassword(domain);

                    text = text.Replace(StringTable.DecodeString(941425), domain);
                }
            }

            // Skipped when connection is null, so the placeholder then stays in the text.
            if (text.Contains(StringTable.DecodeString(941446)) && connection != null)
            {
                string password = connection.Events.AfterConnectionTypingMacroPassword;
                if (!useTextTyping)
                    password = EncodeMacroPassword(password);

                text = text.Replace(StringTable.DecodeString(941446), password);
            }

            // Runs after all substitutions, so substituted values are processed together with the
            // rest of the text.
            text = PathNormalizer.EncodeSpecialCharacters(text, connection, 0, true);

            // The result of TypeString is not inspected, and no fallback to the other paths
            // happens.
            if (useTextTyping)
            {
                bool success = RemoteSessions.TypeString(connection, new[] { text });
                return;
            }

            // The paste is started on the UI thread and this method returns at once, without
            // waiting for the paste to finish.
            if (useClipboard)
            {
                Diagnostics2.Dialogs.RunOnUiThread(() => ConnectionConverters.StartPaste(connection, new[] { text }, delay));
                return;
            }

            // The first table string is replaced only when the second one is absent anywhere in
            // the text. The same mapping to 941479 is applied again for a token that equals 941381
            // exactly in SendAsBratThread.
            if (text.Contains(StringTable.DecodeString(941381)))
            {
                if (!text.Contains(StringTable.DecodeString(941384)))
                {
                    text = text.Replace(StringTable.DecodeString(941381), StringTable.DecodeString(941479));
                }
            }

            // Splitting runs on the calling thread. A FormatException from ReadSingleParenthesis
            // therefore propagates out of TypeText, and in that case nothing is queued or sent.
            IEnumerable<string> lines = SplitMacroString(text);
            Dispatcher.QueueUserWorkItem(x => SendAsBratThread(delay, keyDelay, lines));
        }

        /// <summary>
        /// Runs on a worker thread so that Thread.Sleep never blocks the UI. Each token is checked
        /// against the markers in a fixed order, and the first match decides the action. Marker
        /// checks other than the 941381 comparisons are case-insensitive because they upper-case
        /// the token first.
        /// </summary>
        private static void SendAsBratThread(int delay, int keyDelay, IEnumerable<string> items)
        {
            try
            {
                foreach (string item in items)
                {
                    // Each lambda below captures this per-iteration copy. The UI-thread work
                    // therefore sees the token that queued it.
                    string s = item;

                    if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941486)))
                    {
                        Thread.Sleep(delay);
                    }
                    else if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941501)) ||
                        s.ToUpperInvariant().Contains(StringTable.DecodeString(941528)))
                    {
                        Dispatcher.RunOnUiThread(() => TryRefreshWindows(), false);
                        Thread.Sleep(keyDelay);
                    }
                    else if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941553)) || s.ToUpperInvariant().Contains(StringTable.DecodeString(941582)))
                    {
                        Dispatcher.RunOnUiThread(() => SendCtrlAltF6(), false);
                        Thread.Sleep(keyDelay);
                    }
                    else if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941617)))
                    {
                        Dispatcher.RunOnUiThread(() => ActivateWindow(s), false);
                        Thread.Sleep(keyDelay);
                    }
                    else
                    {
                        // A new list is created for every token, so modifiers collected for one
                        // Enter or Tab never carry over to the next.
                        var vk = new List<VirtualKeyCode>();

                        if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941634)))
                        {
                            Dispatcher.RunOnUiThread(() => SendEnter(vk, s), false);
                        }
                        else if (s.ToUpperInvariant().Contains(StringTable.DecodeString(941649)))
                        {
                            Dispatcher.RunOnUiThread(() => SendTab(vk, s), false);
                        }
                        else if (s == StringTable.DecodeString(941381))
                        {
                            Dispatcher.RunOnUiThread(() => ShortcutSender.SendShortcut(StringTable.DecodeString(941479)), false);
                        }
                        else if (s.Contains(StringTable.DecodeString(941381)))
                        {
                            Dispatcher.RunOnUiThread(() => ShortcutSender.SendShortcut(s), false);
                        }
                        else
                        {
                            Dispatcher.RunOnUiThread(() => LegacyKeyboardService.TypeCharacters(s), false);

                            // The pause is skipped for tokens that are empty or whitespace only,
                            // so such tokens add no delay.
                            if (!string.IsNullOrEmpty(s.Trim()))
                                Thread.Sleep(keyDelay);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The first failure ends the whole macro, because the loop is inside the try
                // block. The error is shown with the full exception text at the Detailed debug
                // level, and with only its message otherwise.
                Dispatcher.RunOnUiThread(delegate
                {
                    Logger.HandleError(e);
                    if (OptionManager.CurrentOption.HasDebugLevel(DebugLevel.Detailed))
                    {
                        Diagnostics2.Dialogs.LogError(Messages.UnableToExecuteTheMacroCrLfCrLf + e, false);
                    }
                    else
                    {
                        Diagnostics2.Dialogs.LogError(Messages.UnableToExecuteTheMacroCrLfCrLf + e.Message, false);
                    }
                }, false);
            }
        }

        public static void SendCtrlAltF6()
        {
            // Presses the key stored in MacForwardDeleteKey while CONTROL and MENU are held.
            Keyboard.DoKeyPress(new[] { VirtualKeyCode.CONTROL, VirtualKeyCode.MENU }, MacForwardDeleteKey);
        }

        public static void SendEnter()
        {
            SendEnter(new List<VirtualKeyCode>(), string.Empty);
        }

        public static void TypeCharacters(string chars)
        {
            LegacyKeyboardService.TypeCharacters(chars);
        }

        /// <summary>
        /// Returns the result of WindowFinder.SwitchToPreviousWindow. Any exception is logged and
        /// turned into false.
        /// </summary>
        public static bool TryRefreshWindows()
        {
            try
            {
                return WindowFinder.SwitchToPreviousWindow();
            }
            catch (Exception e)
            {
                Logger.HandleError(e);
            }

            return false;
        }

        /// <summary>
        /// Appends to the caller's list in the order shift, option, control, command. Each modifier
        /// is added at most once, however often its marker appears in the text.
        /// </summary>
        private static void AddModifierKeys(string text, List<VirtualKeyCode> vk)
        {
            if (text.Contains(StringTable.DecodeString(28243)))
                vk.Add(MacShiftKey);
            if (text.Contains(StringTable.DecodeString(109175)))
                vk.Add(MacOptionKey);
            if (text.Contains(StringTable.DecodeString(941341)))
                vk.Add(MacControlKey);
            if (text.Contains(StringTable.DecodeString(30557)))
                vk.Add(MacCommandKey);
        }

        /// <summary>
        /// For example, a token that contains only the shift marker gives vk = [MacShiftKey], which
        /// leads to DoKeyPress([MacShiftKey], MacReturnKey). A token with no markers sends a plain
        /// RETURN instead.
        /// </summary>
        private static void SendEnter(List<VirtualKeyCode> vk, string text)
        {
            AddModifierKeys(text, vk);
            if (vk.Count == 0)
            {
                LegacyKeyboardService.DoKeyPress(VirtualKeyCode.RETURN);
                return;
            }

            LegacyKeyboardService.DoKeyPress(vk.ToArray(), MacReturnKey);
        }

        /// <summary>
        /// Works the same way as SendEnter, with TAB and MacTabKey as the main keys.
        /// </summary>
        private static void SendTab(List<VirtualKeyCode> vk, string text)
        {
            AddModifierKeys(text, vk);
            if (vk.Count == 0)
            {
                LegacyKeyboardService.DoKeyPress(VirtualKeyCode.TAB);
                return;
            }

            LegacyKeyboardService.DoKeyPress(vk.ToArray(), MacTabKey);
        }

        /// <summary>
        /// Re-enumerates windows on every pass and activates the first visible window whose title
        /// contains the extracted text, using a case-sensitive ordinal match. It retries until a
        /// match is found or the user declines the confirmation.
        /// </summary>
        private static void ActivateWindow(string text)
        {
            bool found = false;
            while (!found)
            {
                // Takes text.Length - 9 characters starting at index 8 of the trimmed token. For a
                // 20-character token, that is characters 8 through 18.
                string title = text.Trim().Substring(8, text.Length - 9).Trim();
                WindowFinder.RefreshWindows();
                foreach (WindowFinder.WindowInfo window in WindowFinder.List)
                {
                    if (window.Title.Contains(title) && window.IsVisible)
                    {
                        WindowFinder.ActivateWindow(window);
                        found = true;
                        break;
                    }
                }

                if (!found && !Diagnostics2.Dialogs.Confirm(string.Format(Messages.UnableToFindAWindowContainingTheTitleX, title)))
                    return;
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged. The replacements are chained, so each later
        /// one also sees the output of the earlier ones. The first string it searches for is the
        /// same one AddModifierKeys reads as the option marker.
        /// </summary>
        private static string EncodeMacroPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return password;

            return password.Replace(StringTable.DecodeString(109175), StringTable.DecodeString(941354))
                .Replace(StringTable.DecodeString(941361), StringTable.DecodeString(941364))
                .Replace(StringTable.DecodeString(851463), StringTable.DecodeString(941371));
        }

        /// <summary>
        /// Modifier characters stay attached to the key that follows them. A buffer is flushed as
        /// its own token only when it contains no modifier or separator. For example, "ab cd" gives
        /// "ab", the 1181 token and "cd", while "^(ab)" gives the single token "^(ab)".
        /// </summary>
        private static IEnumerable<string> SplitMacroString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return new string[0];

            var ret = new List<string>();

            var lex = new MacroReader(str);

            var strb = new StringBuilder();
            while (true)
            {
                char c = lex.NextChar();

                // MacroReader returns '\0' past the end of the text, so a literal NUL character in
                // the text also ends parsing.
                if (c == '\0')
                    break;

                switch (c)
                {
                    // Closing characters outside a group are dropped. Inside a group, the group
                    // readers consume them.
                    case ')':
                    case '}':
                        continue;
                    case '+':
                    case '^':
                    case '%':
                    case '(':
                    case ' ':
                    case '\t':
                    case '{':
                    case '|':
                        string k = strb.ToString();
                        if (k.IndexOfAny(new[] { '+', '^', '%', '|', ' ', '\t' }) < 0)
                        {
                            if (k.Length > 0)
                                ret.Add(CleanMacroKey(k));
                            strb = strb.Remove(0, strb.Length);
                        }

                        // The group is appended after any kept modifiers. The resulting token is
                        // then added and the buffer is cleared.
                        if (c == '(')
                        {
                            ReadSingleParenthesis(lex, strb);

                            if (strb.Length > 0)
                                ret.Add(CleanMacroKey(strb.ToString()));
                            strb = strb.Remove(0, strb.Length);
                        }
                        else if (c == '{')
                        {
                            ReadSingleBrance(lex, strb);
                            if (strb.Length > 0)
                                ret.Add(CleanMacroKey(strb.ToString()));
                            strb = strb.Remove(0, strb.Length);
                        }
                        else if (c == ' ')
                        {
                            // Space and tab become their own table tokens and clear the buffer,
                            // whether or not it was flushed above.
                            ret.Add(StringTable.DecodeString(1181));
                            strb = strb.Remove(0, strb.Length);
                        }
                        else if (c == '\t')
                        {
                            ret.Add(StringTable.DecodeString(941378));
                            strb = strb.Remove(0, strb.Length);
                        }
                        else
                        {
                            strb = strb.Append(c);
                        }

                        break;
                    default:
                        strb = strb.Append(c);
                        break;
                }
            }

            // Any trailing text left in the buffer becomes the final token.
            if (strb.Length > 0)
                ret.Add(CleanMacroKey(strb.ToString()));

            return ret.ToArray();
        }

        /// <summary>
        /// Reads what follows '{' into strb, recursing into nested groups. It stops without error
        /// at the end of the text, or on ')' without appending it. It stops after appending the
        /// first '}'.
        /// </summary>
        private static void ReadSingleBrance(MacroReader lex, StringBuilder strb)
        {
            strb.Append('{');
            char first = lex.NextChar();
            if (first == '\0')
                return;

            char second = lex.NextChar();
            if (second == '\0')
                return;

            // The sequences "{}" and "}}" directly after the opening brace are turned into the
            // table strings 941344 and 941349.
            if (first == '{' && second == '}')
            {
                strb.Append(StringTable.DecodeString(941344));
                return;
            }

            if (first == '}' && second == '}')
            {
                strb.Append(StringTable.DecodeString(941349));
                return;
            }

            // A single character followed by '}' gives a three-character token such as "{a}".
            // CleanMacroKey may reduce such a token to its middle character.
            if (second == '}')
            {
                strb.Append(first);
                strb.Append(second);
                return;
            }

            strb.Append(first);
            strb.Append(second);
            while (true)
            {
                char c = lex.NextChar();
                if (c == '\0' || c == ')')
                    return;

                if (c == '(')
                {
                    ReadSingleParenthesis(lex, strb);
                }
                else if (c == '{')
                {
                    ReadSingleBrance(lex, strb);
                }
                else if (c == '}')
                {
                    strb.Append(c);
                    return;
                }
                else
                {
                    strb.Append(c);
                }
            }
        }

        /// <summary>
        /// Copies everything up to and including the matching ')' into strb, recursing into nested
        /// groups.
        /// </summary>
        private static void ReadSingleParenthesis(MacroReader lex, StringBuilder strb)
        {
            strb.Append('(');
            while (true)
            {
                char c = lex.NextChar();
                // Reaching the end of the text, or a stray '}', before ')' raises a
                // FormatException. This aborts SplitMacroString and therefore TypeText.
                if (c == '\0' || c == '}')
                    throw new FormatException();

                if (c == ')')
                {
                    strb.Append(c);
                    return;
                }

                if (c == '(')
                {
                    ReadSingleParenthesis(lex, strb);
                }
                else if (c == '{')
                {
                    ReadSingleBrance(lex, strb);
                }
                else
                {
                    strb.Append(c);
                }
            }
        }

        /// <summary>
        /// For a three-character string that starts with 941381 and ends with 941384, returns only
        /// the middle character. Every other string is returned unchanged, and an empty string
        /// stays empty.
        /// </summary>
        private static string CleanMacroKey(string s)
        {
            if (String.IsNullOrEmpty(s))
                return string.Empty;

            if (s.Length == 3)
            {
                if (s.StartsWith(StringTable.DecodeString(941381)))
                {
                    if (s.EndsWith(StringTable.DecodeString(941384)))
                    {
                        return s.Substring(1, 1);
                    }
                }
            }

            return s;
        }

        /// <summary>
        /// A forward-only cursor over the text, with no way to step back or peek. The parser
        /// functions share one instance, so whatever a nested reader consumes is gone for its
        /// caller.
        /// </summary>
        private sealed class MacroReader
        {
            private int _position;
            private readonly string _text = string.Empty;

            public MacroReader(string text)
            {
                _text = text;
            }

            /// <summary>
            /// Returns '\0' as the end marker, and the callers rely on it to stop.
            /// </summary>
            public char NextChar()
            {
                if (_position < 0)
                    return '\0';

                if (_position >= _text.Length)
                    return '\0';

                char c = _text[_position];
                _position++;
                return c;
            }
        }
    }
}
