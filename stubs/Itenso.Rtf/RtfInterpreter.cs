// Stands in for the Itenso.Rtf library's interpreter (Itenso.Rtf.Interpreter / Itenso.Rtf.Support), which is not
// served: walks the element tree, skips the non-text destinations and hands the visible text to listeners.
using System;
using System.Collections.Generic;
using System.Text;

namespace Itenso.Rtf
{
    /// <summary>
    /// Receives the content of an interpreted RTF document.
    /// </summary>
    public interface IRtfInterpreterListener
    {
        /// <summary>The document starts.</summary>
        void BeginDocument();

        /// <summary>Text of the document (paragraph and line breaks come as "\r\n", tabs as "\t").</summary>
        /// <param name="text">The characters.</param>
        /// <param name="isHidden">True for text formatted as hidden (\v).</param>
        void InsertText(string text, bool isHidden);

        /// <summary>The document ended.</summary>
        void EndDocument();
    }
}

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// Interprets an RTF structure for listeners.
    /// </summary>
    public static class RtfInterpreterTool
    {
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string>(StringComparer.Ordinal)
        {
            "*", "fonttbl", "colortbl", "stylesheet", "info", "pict", "object", "objdata", "header", "headerl", "headerr",
            "headerf", "footer", "footerl", "footerr", "footerf", "listtable", "listoverridetable", "rsidtbl", "generator",
            "xmlnstbl", "themedata", "colorschememapping", "latentstyles", "datastore", "fldinst", "filetbl", "revtbl",
            "pgdsctbl", "mmathPr", "footnote", "annotation", "atnid", "atnauthor", "bkmkstart", "bkmkend", "template",
            "operator", "author", "title", "subject", "keywords", "comment", "doccomm", "nonshppict", "sp", "sn", "sv"
        };

        /// <summary>
        /// Interprets the document for each listener (null listeners are ignored).
        /// </summary>
        public static void Interpret(IRtfGroup rtfDocument, params IRtfInterpreterListener[] listeners)
        {
            if (rtfDocument == null)
            {
                throw new ArgumentNullException("rtfDocument");
            }
            List<IRtfInterpreterListener> targets = new List<IRtfInterpreterListener>();
            if (listeners != null)
            {
                foreach (IRtfInterpreterListener listener in listeners)
                {
                    if (listener != null)
                    {
                        targets.Add(listener);
                    }
                }
            }
            Interpreter interpreter = new Interpreter(targets);
            foreach (IRtfInterpreterListener listener in targets)
            {
                listener.BeginDocument();
            }
            interpreter.Run(rtfDocument);
            foreach (IRtfInterpreterListener listener in targets)
            {
                listener.EndDocument();
            }
        }

        private sealed class State
        {
            public bool Hidden;
            public int UnicodeSkip = 1;

            public State Copy()
            {
                return new State { Hidden = this.Hidden, UnicodeSkip = this.UnicodeSkip };
            }
        }

        private sealed class Interpreter
        {
            private readonly List<IRtfInterpreterListener> listeners;
            private readonly StringBuilder pending = new StringBuilder();
            private readonly List<byte> pendingBytes = new List<byte>();
            private bool pendingHidden;
            private Encoding encoding = GetEncoding(1252);
            private int skipCount;

            public Interpreter(List<IRtfInterpreterListener> listeners)
            {
                this.listeners = listeners;
            }

            public void Run(IRtfGroup root)
            {
                this.Visit(root, new State());
                this.Flush();
            }

            private static Encoding GetEncoding(int codePage)
            {
                try
                {
                    return Encoding.GetEncoding(codePage);
                }
                catch (Exception)
                {
                    return Encoding.GetEncoding(28591);
                }
            }

            private void Visit(IRtfGroup group, State inherited)
            {
                string destination = group.Destination;
                if (destination != null && SkippedDestinations.Contains(destination))
                {
                    return;
                }
                State state = inherited.Copy();
                foreach (IRtfElement element in group.Contents)
                {
                    IRtfGroup child = element as IRtfGroup;
                    if (child != null)
                    {
                        this.skipCount = 0;
                        this.Visit(child, state);
                        continue;
                    }
                    IRtfText text = element as IRtfText;
                    if (text != null)
                    {
                        this.AddText(text.Text, state);
                        continue;
                    }
                    this.Apply((IRtfTag)element, state);
                }
            }

            private void AddText(string text, State state)
            {
                int start = 0;
                while (this.skipCount > 0 && start < text.Length)
                {
                    this.skipCount--;
                    start++;
                }
                if (start < text.Length)
                {
                    this.Append(text.Substring(start), state.Hidden);
                }
            }

            private void Apply(IRtfTag tag, State state)
            {
                if (tag.Name == "'")
                {
                    if (this.skipCount > 0)
                    {
                        this.skipCount--;
                        return;
                    }
                    this.AppendByte((byte)tag.ValueAsNumber, state.Hidden);
                    return;
                }
                this.skipCount = 0;
                switch (tag.Name)
                {
                    case "ansicpg":
                        if (tag.HasValue)
                        {
                            this.FlushBytes();
                            this.encoding = GetEncoding(tag.ValueAsNumber);
                        }
                        break;
                    case "u":
                        if (tag.HasValue)
                        {
                            int code = tag.ValueAsNumber < 0 ? tag.ValueAsNumber + 65536 : tag.ValueAsNumber;
                            this.Append(((char)code).ToString(), state.Hidden);
                            this.skipCount = state.UnicodeSkip;
                        }
                        break;
                    case "uc":
                        state.UnicodeSkip = tag.HasValue ? Math.Max(0, tag.ValueAsNumber) : 1;
                        break;
                    case "v":
                        state.Hidden = !tag.HasValue || tag.ValueAsNumber != 0;
                        break;
                    case "plain":
                        state.Hidden = false;
                        break;
                    case "par":
                    case "line":
                    case "sect":
                    case "page":
                    case "row":
                        this.Append(Environment.NewLine, state.Hidden);
                        break;
                    case "tab":
                    case "cell":
                        this.Append("\t", state.Hidden);
                        break;
                    case "emdash": this.Append("\u2014", state.Hidden); break;
                    case "endash": this.Append("\u2013", state.Hidden); break;
                    case "emspace": this.Append("\u2003", state.Hidden); break;
                    case "enspace": this.Append("\u2002", state.Hidden); break;
                    case "qmspace": this.Append("\u2005", state.Hidden); break;
                    case "bullet": this.Append("\u2022", state.Hidden); break;
                    case "lquote": this.Append("\u2018", state.Hidden); break;
                    case "rquote": this.Append("\u2019", state.Hidden); break;
                    case "ldblquote": this.Append("\u201C", state.Hidden); break;
                    case "rdblquote": this.Append("\u201D", state.Hidden); break;
                    case "~": this.Append("\u00A0", state.Hidden); break;
                    case "_": this.Append("\u2011", state.Hidden); break;
                }
            }

            private void AppendByte(byte value, bool hidden)
            {
                if (this.pendingBytes.Count > 0 && hidden != this.pendingHidden)
                {
                    this.Flush();
                }
                if (this.pending.Length > 0 && this.pendingBytes.Count == 0 && hidden != this.pendingHidden)
                {
                    this.Flush();
                }
                this.pendingHidden = hidden;
                this.pendingBytes.Add(value);
            }

            private void FlushBytes()
            {
                if (this.pendingBytes.Count > 0)
                {
                    this.pending.Append(this.encoding.GetString(this.pendingBytes.ToArray()));
                    this.pendingBytes.Clear();
                }
            }

            private void Append(string text, bool hidden)
            {
                this.FlushBytes();
                if (this.pending.Length > 0 && hidden != this.pendingHidden)
                {
                    this.Flush();
                }
                this.pendingHidden = hidden;
                this.pending.Append(text);
            }

            private void Flush()
            {
                this.FlushBytes();
                if (this.pending.Length == 0)
                {
                    return;
                }
                string text = this.pending.ToString();
                this.pending.Length = 0;
                foreach (IRtfInterpreterListener listener in this.listeners)
                {
                    listener.InsertText(text, this.pendingHidden);
                }
            }
        }
    }
}
