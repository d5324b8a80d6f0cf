using System.Collections.Generic;

namespace Daldevel.Utils.CommandLine
{
    /// <summary>
    /// A switch carrying a value ("/hostname:server1" or "/hostname server1"); it may be given more than once.
    /// </summary>
    public class ValueCommandLineOption : CommandLineOption
    {
        private readonly List<string> values = new List<string>();

        /// <summary>
        /// Creates the option with its name.
        /// </summary>
        public ValueCommandLineOption(string name)
            : base(name)
        {
        }

        /// <summary>
        /// True: the switch takes a value.
        /// </summary>
        public override bool TakesValue
        {
            get { return true; }
        }

        /// <summary>
        /// The values found, in command line order (empty when the switch was not given).
        /// </summary>
        public string[] Values
        {
            get { return this.values.ToArray(); }
        }

        /// <summary>
        /// Records a value; a missing value is refused.
        /// </summary>
        public override bool Accept(string value)
        {
            if (value == null)
            {
                return false;
            }
            this.values.Add(value);
            return base.Accept(value);
        }

        /// <summary>
        /// Forgets the values found.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.values.Clear();
        }
    }
}
