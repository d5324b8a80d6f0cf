namespace App
{
	/// <summary>
	/// An action the program offers in its menus and toolbars; <see cref="ActionRegistry"/> lists them.
	/// </summary>
	public interface IActionItem
	{
	}
}
