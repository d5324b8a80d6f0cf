namespace App
{
	/// <summary>
	/// The menu and toolbar item of one of the actions listed last (number 1).
	/// </summary>
	public sealed class TrailingActionItem1 : IActionItem
	{
	}
}
