namespace App
{
	/// <summary>
	/// The menu and toolbar item of one of the program's core actions (number 2 in the list).
	/// </summary>
	public sealed class CoreActionItem2 : IActionItem
	{
	}
}
