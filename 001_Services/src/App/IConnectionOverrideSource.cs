using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The user and machine overrides of entries.
	/// </summary>
	public interface IConnectionOverrideSource
	{
		/// <summary>Gets whether overrides are enabled.</summary>
		bool IsEnabled { get; }

		/// <summary>Gets whether overrides can be used.</summary>
		bool IsDefault { get; }

		/// <summary>Gets or sets the session overrides.</summary>
		string OverrideValue { get; set; }

		/// <summary>Sets an override of an entry.</summary>
		void ApplyOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode mode);

		/// <summary>Applies the overrides of a mode to an entry.</summary>
		void SetOverrideMode(Connection connection, OverrideMode mode, bool update = true);

		/// <summary>Gets whether an override of a mode is allowed.</summary>
		bool IsOverrideAllowed(Connection connection, OverrideMode mode);

		/// <summary>Updates the override of a mode of an entry.</summary>
		void ResetOverride(Connection connection, OverrideMode mode);

		/// <summary>Finds the override of a mode of an entry.</summary>
		BaseConnectionOverride GetOverride(Connection connection, OverrideMode mode);

		/// <summary>Gets which overrides an entry has.</summary>
		ConnectionSettingOverrideMode GetOverrideMode(Connection connection);

		/// <summary>Gets whether an entry uses a credential override.</summary>
		bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.All);

		/// <summary>Gets whether an entry has an override.</summary>
		bool IsOverridden(Connection connection, OverrideMode mode = OverrideMode.All);
	}
}
