/*
 * Builds the list of action items once, in registration order. Two feature items are placed
 * between the core and trailing items only when the feature flag is on.
 */
using System.Collections.Generic;

namespace App
{
	public static class ActionRegistry
	{
		private static readonly List<IActionItem> actions;

		static ActionRegistry()
		{
			actions = new List<IActionItem>();
			RegisterActions();
		}

		/// <summary>
		/// Returns a new array copy on each call.
		/// </summary>
		public static IActionItem[] Actions
		{
			get
			{
				return actions.ToArray();
			}
		}

		/// <summary>
		/// The flag is read only once, during static construction, so later changes to it leave the
		/// list as it is.
		/// </summary>
		private static void RegisterActions()
		{
			actions.Add(new CoreActionItem1());
			actions.Add(new CoreActionItem2());
			actions.Add(new CoreActionItem3());
			actions.Add(new CoreActionItem4());
			actions.Add(new CoreActionItem5());
			actions.Add(new CoreActionItem6());
			if (AppHost.FeatureFlags.ExtraActionsEnabled)
			{
				actions.Add(new FeatureActionItem1());
				actions.Add(new FeatureActionItem2());
			}
			actions.Add(new TrailingActionItem1());
			actions.Add(new TrailingActionItem2());
		}
	}
}
