namespace App
{
	/// <summary>
	/// The menu and toolbar item of one of the actions listed last (number 2).
	/// </summary>
	public sealed class TrailingActionItem2 : IActionItem
	{
	}
}
