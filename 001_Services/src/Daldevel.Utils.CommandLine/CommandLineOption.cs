using System;
using System.Collections.Generic;

namespace Daldevel.Utils.CommandLine
{
    /// <summary>
    /// A command line switch (such as "/close") that <see cref="CommandLineManager"/> looks for.
    /// </summary>
    public abstract class CommandLineOption
    {
        private readonly string[] switches;

        /// <summary>
        /// Creates an option answering to one or more switch names (each starting with '/').
        /// </summary>
        protected CommandLineOption(params string[] switches)
        {
            if (switches == null || switches.Length == 0)
            {
                throw new ArgumentException("A command line option needs a switch name.", "switches");
            }
            this.switches = switches;
        }

        /// <summary>
        /// The names this option answers to, such as "/close" and "/c".
        /// </summary>
        public IList<string> Switches
        {
            get { return Array.AsReadOnly(this.switches); }
        }

        /// <summary>
        /// True once the switch was found on the command line.
        /// </summary>
        public bool Found { get; protected set; }

        /// <summary>
        /// True if the option takes a value.
        /// </summary>
        public abstract bool TakesValue { get; }

        /// <summary>
        /// Records one occurrence of the switch with its value (null when none was given).
        /// </summary>
        /// <returns>False when the value is not acceptable.</returns>
        public virtual bool Accept(string value)
        {
            this.Found = true;
            return true;
        }

        /// <summary>
        /// Forgets what a previous parse found.
        /// </summary>
        public virtual void Clear()
        {
            this.Found = false;
        }
    }
}
