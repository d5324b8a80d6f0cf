namespace App
{
	/// <summary>
	/// Extra information for one opening of an entry: the working folder its client program runs in.
	/// </summary>
	public class ConnectionOpenContext
	{
		/// <summary>Gets or sets the working folder of the client program (null for the default).</summary>
		public string WorkingDirectory { get; set; }
	}
}
