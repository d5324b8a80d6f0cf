using System.Text;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Builds the argument string of a process started by an add-on.
    /// </summary>
    public class ProcessArgumentBuilder
    {
        private readonly StringBuilder arguments;

        /// <summary>
        /// Starts from <paramref name="initialArguments"/> (may be empty).
        /// </summary>
        public ProcessArgumentBuilder(string initialArguments)
        {
            this.arguments = new StringBuilder(initialArguments ?? string.Empty);
        }

        /// <summary>
        /// Appends a value, separated from the previous one by a space.
        /// </summary>
        public void AddValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            if (this.arguments.Length > 0)
            {
                this.arguments.Append(' ');
            }
            this.arguments.Append(value);
        }

        /// <summary>
        /// Puts a value between double quotes for a command line, escaping inner quotes and the backslashes before them.
        /// </summary>
        public static string QuoteString(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }
            StringBuilder sb = new StringBuilder(value.Length + 2);
            sb.Append('"');
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// The argument string.
        /// </summary>
        public override string ToString()
        {
            return this.arguments.ToString();
        }
    }
}
