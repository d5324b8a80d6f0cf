namespace App
{
	/// <summary>
	/// How a wait message is shown (the console writes it as it is).
	/// </summary>
	public sealed class WaitProgressOptions
	{
	}
}
