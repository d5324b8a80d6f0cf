// Stands in for the Itenso.Rtf library's plain text converter (Itenso.Rtf.Converter.Text), which is not served.
using System.Text;

namespace Itenso.Rtf.Converter.Text
{
    /// <summary>
    /// Options of <see cref="RtfTextConverter"/>.
    /// </summary>
    public class RtfTextConvertSettings
    {
        /// <summary>Keep the text formatted as hidden (\v).</summary>
        public bool IsShowHiddenText { get; set; }
    }

    /// <summary>
    /// Collects the plain text of an interpreted RTF document.
    /// </summary>
    public class RtfTextConverter : IRtfInterpreterListener
    {
        private readonly RtfTextConvertSettings settings;
        private readonly StringBuilder text = new StringBuilder();

        /// <summary>Creates a converter with its options.</summary>
        public RtfTextConverter(RtfTextConvertSettings settings)
        {
            this.settings = settings ?? new RtfTextConvertSettings();
        }

        /// <summary>The text collected so far.</summary>
        public string PlainText
        {
            get { return this.text.ToString(); }
        }

        /// <summary>Starts a new text.</summary>
        public void BeginDocument()
        {
            this.text.Length = 0;
        }

        /// <summary>Adds text (hidden text only when the settings say so).</summary>
        public void InsertText(string value, bool isHidden)
        {
            if (isHidden && !this.settings.IsShowHiddenText)
            {
                return;
            }
            this.text.Append(value);
        }

        /// <summary>Nothing left to do.</summary>
        public void EndDocument()
        {
        }
    }
}
