// Stands in for the Itenso.Rtf library's parser (Itenso.Rtf.Parser / Itenso.Rtf.Support), which is not served:
// tokenizes RTF into groups, control words and text, and builds the element tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Itenso.Rtf.Support;

namespace Itenso.Rtf.Support
{
    /// <summary>
    /// The RTF text to parse.
    /// </summary>
    public class RtfSource
    {
        /// <summary>Wraps an RTF string.</summary>
        public RtfSource(string rtf)
        {
            if (rtf == null)
            {
                throw new ArgumentNullException("rtf");
            }
            this.Reader = new StringReader(rtf);
        }

        /// <summary>Reader over the RTF text.</summary>
        public TextReader Reader { get; private set; }
    }
}

namespace Itenso.Rtf.Parser
{
    /// <summary>
    /// Receives the tokens found by <see cref="RtfParser"/>.
    /// </summary>
    public interface IRtfParserListener
    {
        /// <summary>Parsing starts.</summary>
        void ParseBegin();

        /// <summary>A "{" was read.</summary>
        void GroupBegin();

        /// <summary>A control word or symbol was read.</summary>
        void TagFound(IRtfTag tag);

        /// <summary>A run of text was read.</summary>
        void TextFound(IRtfText text);

        /// <summary>A "}" was read.</summary>
        void GroupEnd();

        /// <summary>Parsing ended.</summary>
        void ParseEnd();
    }

    /// <summary>
    /// Reads RTF text and reports its tokens to a listener; throws <see cref="RtfStructureException"/> when the
    /// text has no root group or unbalanced braces.
    /// </summary>
    public class RtfParser
    {
        private readonly IRtfParserListener listener;

        /// <summary>Creates a parser reporting to <paramref name="listener"/>.</summary>
        public RtfParser(IRtfParserListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            this.listener = listener;
        }

        /// <summary>Stop reading once the root group is closed (ignore trailing content).</summary>
        public bool IgnoreContentAfterRootGroup { get; set; }

        /// <summary>Parses the whole source.</summary>
        public void Parse(RtfSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            TextReader reader = source.Reader;
            StringBuilder text = new StringBuilder();
            int depth = 0;
            bool started = false;
            this.listener.ParseBegin();
            while (true)
            {
                int c = reader.Read();
                if (c < 0)
                {
                    break;
                }
                char ch = (char)c;
                if (!started)
                {
                    if (char.IsWhiteSpace(ch) || ch == '\uFEFF')
                    {
                        continue;
                    }
                    if (ch != '{')
                    {
                        throw new RtfStructureException("The RTF text does not start with a group.");
                    }
                    started = true;
                }
                switch (ch)
                {
                    case '{':
                        this.FlushText(text);
                        depth++;
                        this.listener.GroupBegin();
                        break;
                    case '}':
                        this.FlushText(text);
                        if (depth == 0)
                        {
                            throw new RtfStructureException("Unbalanced closing brace.");
                        }
                        depth--;
                        this.listener.GroupEnd();
                        if (depth == 0 && this.IgnoreContentAfterRootGroup)
                        {
                            this.listener.ParseEnd();
                            return;
                        }
                        break;
                    case '\\':
                        this.ReadControl(reader, text);
                        break;
                    case '\r':
                    case '\n':
                        break;
                    default:
                        if (depth == 0)
                        {
                            if (char.IsWhiteSpace(ch) || ch == '\0')
                            {
                                continue;
                            }
                            throw new RtfStructureException("Text outside the root group.");
                        }
                        text.Append(ch);
                        break;
                }
            }
            this.FlushText(text);
            if (!started)
            {
                throw new RtfStructureException("The RTF text is empty.");
            }
            if (depth != 0)
            {
                throw new RtfStructureException("A group is not closed.");
            }
            this.listener.ParseEnd();
        }

        private void FlushText(StringBuilder text)
        {
            if (text.Length > 0)
            {
                this.listener.TextFound(new RtfText(text.ToString()));
                text.Length = 0;
            }
        }

        private void ReadControl(TextReader reader, StringBuilder text)
        {
            int c = reader.Read();
            if (c < 0)
            {
                throw new RtfStructureException("The RTF text ends inside a control word.");
            }
            char ch = (char)c;
            if (ch == '\\' || ch == '{' || ch == '}')
            {
                text.Append(ch);
                return;
            }
            this.FlushText(text);
            if (ch == '\'')
            {
                char[] hex = new char[2];
                if (reader.Read(hex, 0, 2) != 2)
                {
                    throw new RtfStructureException("Incomplete hex escape.");
                }
                int value;
                if (!int.TryParse(new string(hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    throw new RtfStructureException("Invalid hex escape.");
                }
                this.listener.TagFound(new RtfTag("'", true, value));
                return;
            }
            if (ch == '\r' || ch == '\n')
            {
                // "\" followed by a line break is a paragraph mark.
                this.listener.TagFound(new RtfTag("par", false, 0));
                return;
            }
            if (!IsAsciiLetter(ch))
            {
                this.listener.TagFound(new RtfTag(ch.ToString(), false, 0));
                return;
            }
            StringBuilder name = new StringBuilder();
            name.Append(ch);
            while (IsAsciiLetter((char)reader.Peek()) && reader.Peek() >= 0)
            {
                name.Append((char)reader.Read());
            }
            bool hasValue = false;
            int number = 0;
            bool negative = false;
            if (reader.Peek() == '-')
            {
                reader.Read();
                negative = true;
            }
            while (reader.Peek() >= '0' && reader.Peek() <= '9')
            {
                hasValue = true;
                number = unchecked(number * 10 + (reader.Read() - '0'));
            }
            if (negative)
            {
                number = -number;
            }
            if (reader.Peek() == ' ')
            {
                reader.Read();
            }
            string tagName = name.ToString();
            this.listener.TagFound(new RtfTag(tagName, hasValue, number));
            if (tagName == "bin" && hasValue && number > 0)
            {
                // Binary data follows; it carries no text.
                for (int i = 0; i < number && reader.Read() >= 0; i++)
                {
                }
            }
        }

        private static bool IsAsciiLetter(char ch)
        {
            return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
        }
    }

    /// <summary>
    /// Builds the tree of groups, tags and texts from the parser's tokens.
    /// </summary>
    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        private readonly Stack<RtfGroup> openGroups = new Stack<RtfGroup>();

        /// <summary>The root group, once parsed.</summary>
        public IRtfGroup StructureRoot { get; private set; }

        /// <summary>Starts a new tree.</summary>
        public void ParseBegin()
        {
            this.openGroups.Clear();
            this.StructureRoot = null;
        }

        /// <summary>Opens a group.</summary>
        public void GroupBegin()
        {
            RtfGroup group = new RtfGroup();
            if (this.openGroups.Count > 0)
            {
                this.openGroups.Peek().Contents.Add(group);
            }
            else if (this.StructureRoot == null)
            {
                this.StructureRoot = group;
            }
            else
            {
                throw new RtfStructureException("More than one root group.");
            }
            this.openGroups.Push(group);
        }

        /// <summary>Adds a tag to the current group.</summary>
        public void TagFound(IRtfTag tag)
        {
            this.Current().Contents.Add(tag);
        }

        /// <summary>Adds a text to the current group.</summary>
        public void TextFound(IRtfText text)
        {
            this.Current().Contents.Add(text);
        }

        /// <summary>Closes the current group.</summary>
        public void GroupEnd()
        {
            this.Current();
            this.openGroups.Pop();
        }

        /// <summary>Checks every group was closed.</summary>
        public void ParseEnd()
        {
            if (this.openGroups.Count > 0)
            {
                throw new RtfStructureException("A group is not closed.");
            }
            if (this.StructureRoot == null)
            {
                throw new RtfStructureException("The RTF text has no root group.");
            }
        }

        private RtfGroup Current()
        {
            if (this.openGroups.Count == 0)
            {
                throw new RtfStructureException("Content outside a group.");
            }
            return this.openGroups.Peek();
        }
    }
}
