namespace App
{
	/// <summary>
	/// Describes the platform the program runs on.
	/// </summary>
	public interface IPlatformInfo
	{
		/// <summary>Gets the name and version of the operating system.</summary>
		string OperatingSystemDescription { get; }
	}
}
