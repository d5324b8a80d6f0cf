namespace App
{
	/// <summary>
	/// The menu and toolbar item of an extra action, listed when <see cref="AppHost.FeatureFlags.ExtraActionsEnabled"/> is set (number 1).
	/// </summary>
	public sealed class FeatureActionItem1 : IActionItem
	{
	}
}
