/*
 * Forwards connection override queries and changes to the static ConnectionOverrideManager. All
 * override state lives in that manager and is shared with any other code that uses it. The names
 * here do not match the manager's names one for one, so check the target of each call before
 * changing it.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class ConnectionOverrideProvider2 : IConnectionOverrideSource, IConnectionType
	{
		public bool IsEnabled
		{
			get
			{
                return ConnectionOverrideManager.OverridesEnabled;
			}
		}

		/// <summary>
		/// Reports the manager's CanUseOverrides flag.
		/// </summary>
		public bool IsDefault
		{
			get
			{
                return ConnectionOverrideManager.CanUseOverrides;
			}
		}

		/// <summary>
		/// Reads and writes the manager's SessionOverrides string, so a change made here is visible
		/// to every other user of the manager.
		/// </summary>
		public string OverrideValue
		{
			get
			{
                return ConnectionOverrideManager.SessionOverrides;
			}

			set
			{
                ConnectionOverrideManager.SessionOverrides = value;
			}
		}

		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(951188);
			}
		}

		/// <summary>
		/// Calls the manager's SetOverride; the manager's own ApplyOverride is what SetOverrideMode
		/// calls.
		/// </summary>
		public void ApplyOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode mode)
		{
            ConnectionOverrideManager.SetOverride(connection, connectionOverride, mode);
		}

		/// <summary>
		/// The update flag defaults to true and is passed unchanged to the manager's ApplyOverride.
		/// </summary>
		public void SetOverrideMode(Connection connection, OverrideMode mode, bool update = true)
		{
            ConnectionOverrideManager.ApplyOverride(connection, mode, update);
		}

		/// <summary>
		/// Allows every connection and mode without consulting the manager.
		/// </summary>
		public bool IsOverrideAllowed(Connection connection, OverrideMode mode)
		{
            return true;
		}

		/// <summary>
		/// Calls the manager's UpdateOverride.
		/// </summary>
		public void ResetOverride(Connection connection, OverrideMode mode)
		{
            ConnectionOverrideManager.UpdateOverride(connection, mode);
		}

		public BaseConnectionOverride GetOverride(Connection connection, OverrideMode mode)
		{
			return ConnectionOverrideManager.FindOverride(connection, mode);
		}

		public ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
		{
            return ConnectionOverrideManager.GetOverrideMode(connection);
		}

		/// <summary>
		/// Answers from the manager's UsesCredentialOverride; IsOverridden below is the member that
		/// calls the manager's HasOverride.
		/// </summary>
		public bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.All)
		{
			return ConnectionOverrideManager.UsesCredentialOverride(connection, mode);
		}

		public bool IsOverridden(Connection connection, OverrideMode mode = OverrideMode.All)
		{
			return ConnectionOverrideManager.HasOverride(connection, mode);
		}
	}
}
