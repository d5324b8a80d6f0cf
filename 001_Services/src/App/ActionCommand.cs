using System;

namespace App
{
	/// <summary>
	/// A piece of work an action hands to the main thread.
	/// </summary>
	public class ActionCommand
	{
		/// <summary>
		/// Makes a command running <paramref name="execute"/>.
		/// </summary>
		public ActionCommand(string name, Action execute)
		{
			this.Name = name;
			this.ExecuteHandler = execute;
		}

		/// <summary>
		/// Name of the command (for the log).
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The work to run.
		/// </summary>
		public Action ExecuteHandler { get; private set; }

		/// <summary>
		/// Runs the work.
		/// </summary>
		public void Execute()
		{
			if (this.ExecuteHandler != null)
			{
				this.ExecuteHandler();
			}
		}
	}
}
