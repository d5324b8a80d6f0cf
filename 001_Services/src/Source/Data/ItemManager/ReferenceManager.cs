/*
 * Holds a fixed, ordered set of batch actions that are created once when the class is first used.
 * It runs an action against a connection only after that action's CanRun check passes.
 */
using System.Collections.Generic;

namespace App
{
	public static class BatchActionRegistry
	{
		private static readonly List<BatchActionBase> batchActions;

		static BatchActionRegistry()
		{
			batchActions = new List<BatchActionBase>();
			batchActions.Add(new DetectMacAddressesAction());
			batchActions.Add(new CustomAppleScriptAction());
			batchActions.Add(new AutoDiscoverAutofillAction());
			batchActions.Add(new AutomaticAutofillAction());
			batchActions.Add(new ConvertPuttyRebexToTerminalAction2());
			batchActions.Add(new ConvertTerminalToPuttyRebexAction());
			batchActions.Add(new ConvertPuttyRebexToTerminalAction());
			batchActions.Add(new ConvertSshToITermAction());
		}

		/// <summary>
		/// Each call returns a new array copy, so changes to the returned array leave the registry
		/// unchanged.
		/// </summary>
		public static BatchActionBase[] BatchActions
		{
			get
			{
				return batchActions.ToArray();
			}
		}

		/// <summary>
		/// If CanRun is false, ExecuteAction is not called. A Failed result carrying the
		/// connection's ID is returned instead.
		/// </summary>
		public static BatchActionResult ExecuteBatchAction(BatchActionBase action, Daldevel.RemoteDesktopManager.Business.Connection connection, BatchActionContext context)
		{
			if (action.CanRun(connection, context))
			{
				return action.ExecuteAction(connection, context);
			}
			return new BatchActionResult
			{
				Status = Daldevel.RemoteDesktopManager.BatchActionResultStatus.Failed,
				Message = Messages.BatchActionCouldNotBeExecuted,
				ConnectionId = connection.ID
			};
		}
	}
}
