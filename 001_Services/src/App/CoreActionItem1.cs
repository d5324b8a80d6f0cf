namespace App
{
	/// <summary>
	/// The menu and toolbar item of one of the program's core actions (number 1 in the list).
	/// </summary>
	public sealed class CoreActionItem1 : IActionItem
	{
	}
}
