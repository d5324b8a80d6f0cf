namespace Daldevel.Utils.CommandLine
{
    /// <summary>
    /// A switch without a value ("/close"): it is found or not.
    /// </summary>
    public class BoolCommandLineOption : CommandLineOption
    {
        /// <summary>
        /// Creates the option with its name.
        /// </summary>
        public BoolCommandLineOption(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Creates the option with its name and a short alias ("/close", "/c").
        /// </summary>
        public BoolCommandLineOption(string name, string alias)
            : base(name, alias)
        {
        }

        /// <summary>
        /// False: the switch takes no value.
        /// </summary>
        public override bool TakesValue
        {
            get { return false; }
        }

        /// <summary>
        /// Records the switch; a value is refused.
        /// </summary>
        public override bool Accept(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return false;
            }
            return base.Accept(value);
        }
    }
}
