using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App
{
	/// <summary>
	/// Runs remote commands through a server: the value is sent as JSON and the result read back.
	/// </summary>
	public static class RemoteCommandHelper
	{
		/// <summary>
		/// Runs a command on a machine; throws when the server reports a failure.
		/// </summary>
		public static TResult RunRemoteCommand<TResult, TValue>(string subVerb, ConnectionContext connection, TValue value, Func<string, RemoteCommandInput, RemoteCommandResult> execute)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			RemoteCommandInput input = new RemoteCommandInput { SubVerb = subVerb, Value = JsonConvert.SerializeObject(value) };
			RemoteCommandResult result = execute(connection.MachineName, input);
			if (result == null)
			{
				throw new InvalidOperationException(string.Format("The server did not answer the command {0} on {1}.", subVerb, connection.MachineName));
			}
			if (!result.Success)
			{
				throw new InvalidOperationException(string.Format("The command {0} failed on {1}: {2}", subVerb, connection.MachineName, result.ErrorMessage));
			}
			return string.IsNullOrEmpty(result.Data) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(result.Data);
		}

		/// <summary>
		/// Runs the commands of a batch in one call; each item receives its result.
		/// </summary>
		public static void RunRemoteCommandBatch(RemoteCommandBatch batch, Func<RemoteCommandBatchInput, RemoteCommandBatchResult> execute)
		{
			if (batch == null || batch.Items.Count == 0)
			{
				return;
			}
			List<string> machines = new List<string>();
			List<RemoteCommandInput> inputs = new List<RemoteCommandInput>();
			foreach (RemoteCommandBatch.Item item in batch.Items)
			{
				machines.Add(item.Target == null ? string.Empty : item.Target.MachineName);
				inputs.Add(new RemoteCommandInput { SubVerb = item.SubVerb, Value = JsonConvert.SerializeObject(item.Value) });
			}
			RemoteCommandBatchResult result = execute(new RemoteCommandBatchInput { MachineNames = machines.ToArray(), Inputs = inputs.ToArray() });
			RemoteCommandResult[] results = result == null || result.Results == null ? new RemoteCommandResult[0] : result.Results;
			for (int i = 0; i < batch.Items.Count; i++)
			{
				batch.Items[i].Result = i < results.Length ? results[i] : new RemoteCommandResult { MachineName = machines[i], Success = false, ErrorMessage = "The server gave no result." };
			}
		}
	}
}
