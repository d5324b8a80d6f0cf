namespace App
{
	/// <summary>
	/// Base of the facades that expose the program's options to add-ons and the host.
	/// </summary>
	public abstract class BaseOptions
	{
	}
}
