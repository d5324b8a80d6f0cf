namespace App
{
	/// <summary>
	/// The terminal of an opened session, which takes typed commands.
	/// </summary>
	public interface IDaldevelTerminal
	{
		/// <summary>Sends a command line to the terminal.</summary>
		void Send(string text);
	}
}
