namespace App
{
	/// <summary>
	/// The menu and toolbar item of one of the program's core actions (number 6 in the list).
	/// </summary>
	public sealed class CoreActionItem6 : IActionItem
	{
	}
}
