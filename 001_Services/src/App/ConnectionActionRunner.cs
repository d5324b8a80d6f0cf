using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Runs an action on the machine of an entry, logging it.
	/// </summary>
	public static class ConnectionActionRunner
	{
		/// <summary>
		/// Runs an action with its parameters; returns its result, or <paramref name="defaultResult"/> when it
		/// gives none. Errors go to the caller.
		/// </summary>
		public static TResult Execute<TResult, TParameters>(Connection connection, Func<Connection, TParameters, TResult> action, TResult defaultResult, TParameters parameters)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			Logger.Log(string.Format("Running {0} for {1}.", action.Method.Name, connection == null ? string.Empty : connection.Name));
			TResult result = action(connection, parameters);
			return result == null ? defaultResult : result;
		}
	}
}
