using System;
using System.Collections.Generic;

namespace Daldevel.Utils.CommandLine
{
    /// <summary>
    /// Parses command line switches: "/name" for a <see cref="BoolCommandLineOption"/>, "/name:value",
    /// "/name=value" or "/name value" for a <see cref="ValueCommandLineOption"/>. Switch names ignore case.
    /// </summary>
    public class CommandLineManager
    {
        private readonly Dictionary<string, CommandLineOption> options = new Dictionary<string, CommandLineOption>(StringComparer.OrdinalIgnoreCase);
        private readonly List<CommandLineOption> registered = new List<CommandLineOption>();

        /// <summary>
        /// Help text written to the console when the command line is wrong or help is asked for ("/?", "/help").
        /// </summary>
        public string DefaultMessage { get; set; }

        /// <summary>
        /// Adds an option; an option registered earlier under the same switch name is replaced.
        /// </summary>
        public void RegisterCommandLineSwitch(CommandLineOption option)
        {
            if (option == null)
            {
                throw new ArgumentNullException("option");
            }
            foreach (string name in option.Switches)
            {
                CommandLineOption previous;
                if (this.options.TryGetValue(name, out previous))
                {
                    this.registered.Remove(previous);
                }
                this.options[name] = option;
            }
            this.registered.Add(option);
        }

        /// <summary>
        /// The option registered under a switch name (with its leading '/'), or null.
        /// </summary>
        public CommandLineOption GetCommandLineOptionBySwitch(string name)
        {
            CommandLineOption option;
            if (string.IsNullOrEmpty(name) || !this.options.TryGetValue(name, out option))
            {
                return null;
            }
            return option;
        }

        /// <summary>
        /// Removes every registered option and the help text.
        /// </summary>
        public void Reset()
        {
            this.options.Clear();
            this.registered.Clear();
            this.DefaultMessage = null;
        }

        /// <summary>
        /// Parses the arguments into the registered options (what a previous parse found is forgotten first).
        /// </summary>
        /// <returns>True when every argument was understood; otherwise (unknown switch, missing or unexpected
        /// value, request for help) the help text is written to the console and false is returned.</returns>
        public bool Process(string[] args)
        {
            foreach (CommandLineOption option in this.registered)
            {
                option.Clear();
            }
            if (args == null)
            {
                return true;
            }
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (string.IsNullOrEmpty(arg))
                {
                    continue;
                }
                if (arg == "/?" || string.Equals(arg, "/help", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, "-h", StringComparison.Ordinal) || string.Equals(arg, "--help", StringComparison.OrdinalIgnoreCase))
                {
                    this.ShowHelp(null);
                    return false;
                }
                if (arg[0] != '/')
                {
                    this.ShowHelp(string.Format("Unexpected argument: {0}", arg));
                    return false;
                }
                string name = arg;
                string value = null;
                int separator = arg.IndexOfAny(new[] { ':', '=' }, 1);
                if (separator > 0)
                {
                    name = arg.Substring(0, separator);
                    value = arg.Substring(separator + 1);
                }
                CommandLineOption option = this.GetCommandLineOptionBySwitch(name);
                if (option == null)
                {
                    this.ShowHelp(string.Format("Unknown switch: {0}", name));
                    return false;
                }
                if (option.TakesValue && value == null && i + 1 < args.Length && !string.IsNullOrEmpty(args[i + 1]) && args[i + 1][0] != '/')
                {
                    value = args[++i];
                }
                if (!option.Accept(value))
                {
                    this.ShowHelp(option.TakesValue
                        ? string.Format("The switch {0} needs a value.", name)
                        : string.Format("The switch {0} takes no value.", name));
                    return false;
                }
            }
            return true;
        }

        private void ShowHelp(string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Console.WriteLine(error);
            }
            if (!string.IsNullOrEmpty(this.DefaultMessage))
            {
                Console.WriteLine(this.DefaultMessage);
            }
        }
    }
}
