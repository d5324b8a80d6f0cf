// Stands in for the Itenso.Rtf library (Itenso.Rtf.Parser / Interpreter / Converter.Text), which is not served:
// the RTF structure model (groups, tags, texts) and the structure exception.
using System;
using System.Collections.Generic;

namespace Itenso.Rtf
{
    /// <summary>
    /// An element of an RTF document: a group, a control word or a text run.
    /// </summary>
    public interface IRtfElement
    {
    }

    /// <summary>
    /// A "{...}" group of RTF elements.
    /// </summary>
    public interface IRtfGroup : IRtfElement
    {
        /// <summary>The elements of the group, in order.</summary>
        IList<IRtfElement> Contents { get; }

        /// <summary>Name of the first control word of the group ("fonttbl", "*"...), or null.</summary>
        string Destination { get; }
    }

    /// <summary>
    /// A control word ("\par", "\u8364", "\'e9") or control symbol ("\*", "\~").
    /// </summary>
    public interface IRtfTag : IRtfElement
    {
        /// <summary>Name without the backslash ("par", "u", "'" for a hex escape).</summary>
        string Name { get; }

        /// <summary>True if the tag carries a numeric parameter.</summary>
        bool HasValue { get; }

        /// <summary>The numeric parameter (the byte value for a hex escape).</summary>
        int ValueAsNumber { get; }
    }

    /// <summary>
    /// A run of plain text.
    /// </summary>
    public interface IRtfText : IRtfElement
    {
        /// <summary>The characters.</summary>
        string Text { get; }
    }

    /// <summary>
    /// Thrown when an RTF text is not well formed (no root group, unbalanced braces).
    /// </summary>
    [Serializable]
    public class RtfStructureException : Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public RtfStructureException(string message)
            : base(message)
        {
        }
    }

    internal sealed class RtfGroup : IRtfGroup
    {
        private readonly List<IRtfElement> contents = new List<IRtfElement>();

        public IList<IRtfElement> Contents
        {
            get { return this.contents; }
        }

        public string Destination
        {
            get
            {
                if (this.contents.Count == 0)
                {
                    return null;
                }
                IRtfTag first = this.contents[0] as IRtfTag;
                if (first == null)
                {
                    return null;
                }
                if (first.Name == "*" && this.contents.Count > 1 && this.contents[1] is IRtfTag)
                {
                    return "*";
                }
                return first.Name;
            }
        }
    }

    internal sealed class RtfTag : IRtfTag
    {
        public RtfTag(string name, bool hasValue, int value)
        {
            this.Name = name;
            this.HasValue = hasValue;
            this.ValueAsNumber = value;
        }

        public string Name { get; private set; }

        public bool HasValue { get; private set; }

        public int ValueAsNumber { get; private set; }

        public override string ToString()
        {
            return "\\" + this.Name + (this.HasValue ? this.ValueAsNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
        }
    }

    internal sealed class RtfText : IRtfText
    {
        public RtfText(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
