/*
 * Decides whether a data source may be connected to, and keeps an in-memory list of connections
 * with cached lookups. ValidateDataSource works through the checks in a fixed order: client access
 * flags, the minimum version, the maximum version, then startup policies, the system message and
 * the registration serial. The two version helpers show a message and may launch an installer when
 * the running version is out of range. ConnectionStore marks itself unsorted on every change,
 * which drops its cached array and group dictionary so they are rebuilt on the next read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;

namespace App
{
	public static partial class ConnectionService2
	{
		/// <summary>
		/// Returns false only when a check refuses the connection, and returns true when no
		/// Settings are loaded. A refusal returns before policies and the serial are applied.
		/// </summary>
		private static bool ValidateDataSource(DataSource2 dataSource)
		{
			if (Settings == null)
			{
				return true;
			}

			if (AppHost.FeatureFlags.IsRdmClient)
			{
				if (!Settings.AllowAccessMacRDM)
				{
					AppHost.Dialogs.ShowMessage(Messages.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheMacRDMClient, false);
					return false;
				}
			}

			if (AppHost.FeatureFlags.IsPvmClient)
			{
				if (!Settings.AllowAccessMacPVM)
				{
					AppHost.Dialogs.ShowMessage(Messages.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheMacPVMClient, false);
					return false;
				}
			}

			// Version limits are skipped entirely under the PowerShell host. Both client flags may
			// be set, and each flag is checked against its own limit and installer path.
			if (Settings.CheckMinimalVersionMac)
			{
				if (!PowerShellHost.IsPowerShell)
				{
					if (AppHost.FeatureFlags.IsRdmClient)
					{
						if (!CheckVersionLimit(Settings.RDMMinimalVersionMac, Settings.RDMInstallerPathMac))
						{
							return false;
						}
					}

					if (AppHost.FeatureFlags.IsPvmClient)
					{
						if (!CheckVersionLimit(Settings.PVMMinimalVersionMac, Settings.PVMInstallerPathMac))
						{
							return false;
						}
					}
				}
			}

			if (Settings.CheckMaximalVersionMac)
			{
				if (!PowerShellHost.IsPowerShell)
				{
					if (AppHost.FeatureFlags.IsRdmClient)
					{
						if (!CheckMaximalVersion(Settings.RDMMaximalVersionMac, Settings.RDMInstallerPathMac))
						{
							return false;
						}
					}

					if (AppHost.FeatureFlags.IsPvmClient)
					{
						if (!CheckMaximalVersion(Settings.PVMMaximalVersionMac, Settings.PVMInstallerPathMac))
						{
							return false;
						}
					}
				}
			}

			DataSourceManager.ApplyStartupPolicies();
			DataSourceManager.ApplySystemMessage(Settings, dataSource);

			// The data source serial is considered only when it is non-empty. In trial mode it is
			// always tried first. Otherwise it replaces the stored serial only when the stored
			// serial yields no expiration, or when it expires before the data source's serial.
			if (!string.IsNullOrEmpty(Settings.Serial))
			{
				DateTime? storedExpiration = LicenseManager.GetSerialExpiration(OptionManager.CurrentOption.RegistrationSerial, true);
				DateTime? dataSourceExpiration = LicenseManager.GetSerialExpiration(Settings.Serial, false);
				if (LicenseManager.IsTrial)
				{
					string previousSerial = OptionManager.CurrentOption.RegistrationSerial;
					OptionManager.CurrentOption.RegistrationSerial = Settings.Serial;
					OptionManager.CurrentOption.RegistrationName = string.Empty;
					// A Valid result keeps the data source serial and an Expired result restores
					// the previous one. Any other result leaves the data source serial in place.
					switch (LicenseManager.ValidateStoredSerial(false))
					{
						case RegistrationError.Valid:
							OptionManager.CurrentOption.RegistrationSerial = Settings.Serial;
							break;
						case RegistrationError.Expired:
							OptionManager.CurrentOption.RegistrationSerial = previousSerial;
							break;
					}
					OptionManager.CurrentOption.RegistrationName = string.Empty;
					// The final validation with true runs against whichever serial remained after
					// the switch.
					RegistrationError validationResult = LicenseManager.ValidateStoredSerial(true);
				}
				else if (dataSourceExpiration.HasValue)
				{
					if (!storedExpiration.HasValue || storedExpiration.Value < dataSourceExpiration.Value)
					{
						OptionManager.CurrentOption.RegistrationSerial = Settings.Serial;
						// The registration name is cleared only when it equals this string table
						// entry. Any other name is kept alongside the new serial.
						if (OptionManager.CurrentOption.RegistrationName == StringTable.DecodeString(880112))
						{
							OptionManager.CurrentOption.RegistrationName = string.Empty;
						}
						RegistrationError validationResult = LicenseManager.ValidateStoredSerial(true);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true when the limit string fails validation or is empty, or when the app is not
		/// above the limit. For example, an app at 5.3.1 against a limit of 5.2 compares minor 3
		/// &gt; 2 and counts as above it.
		/// </summary>
		private static bool CheckMaximalVersion(string version, string installerPath)
		{
			if (!Daldevel.Utils.VersionUtils.IsValid(version))
			{
				return true;
			}

			if (!string.IsNullOrEmpty(version))
			{
				// The Version constructor throws on a malformed app version string, and nothing in
				// this method catches that.
				Version currentVersion = new Version(AppHost.AppInfo.AppVersion);
				Version limitVersion = new Version(version);

				if (currentVersion > limitVersion)
				{
					if (string.IsNullOrEmpty(dataSourceSettings.MaximalMacVersionMessage))
					{
						AppHost.Dialogs.ShowMessage(string.Format(Messages.DataSourceMaximalVersionCheckFailed, version, CurrentDataSource.Name), false);
					}
					else
					{
						AppHost.Dialogs.ShowMessage(dataSourceSettings.MaximalMacVersionMessage, false);
					}

					// Any exception from starting the installer is swallowed, so the refusal still
					// proceeds.
					if (!string.IsNullOrEmpty(installerPath))
					{
						try
						{
							Process installerProcess = Process.Start(installerPath);
						}
						catch { }
					}

					// Administrators see the message but are still allowed to connect.
					if (!CurrentUser2.IsAdministrator)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Mirrors CheckMaximalVersion but refuses versions below the limit. For example, an app at
		/// 5.1 against a limit of 5.2 is refused for non-administrators.
		/// </summary>
		private static bool CheckVersionLimit(string version, string installerPath)
		{
			if (!Daldevel.Utils.VersionUtils.IsValid(version))
			{
				return true;
			}

			if (!string.IsNullOrEmpty(version))
			{
				Version currentVersion = new Version(AppHost.AppInfo.AppVersion);
				Version limitVersion = new Version(version);

				if (currentVersion < limitVersion)
				{
					if (string.IsNullOrEmpty(dataSourceSettings.MaximalMacVersionMessage))
					{
						AppHost.Dialogs.ShowMessage(string.Format(Messages.DataSourceMaximalVersionCheckFailed, version, CurrentDataSource.Name), false);
					}
					else
					{
						AppHost.Dialogs.ShowMessage(dataSourceSettings.MaximalMacVersionMessage, false);
					}

					if (!string.IsNullOrEmpty(installerPath))
					{
						try
						{
							Process installerProcess = Process.Start(installerPath);
						}
						catch { }
					}

					if (!CurrentUser2.IsAdministrator)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Holds connections in a list plus two lazily built caches. Each mutator sets NeedsSorting
		/// to true, which clears both caches.
		/// </summary>
		internal sealed class ConnectionStore
		{
			private readonly List<Daldevel.RemoteDesktopManager.Business.Connection> connections = new List<Daldevel.RemoteDesktopManager.Business.Connection>();
			private Daldevel.RemoteDesktopManager.Business.Connection[] connectionArray = null;
			private Dictionary<string, Daldevel.RemoteDesktopManager.Business.Connection> connectionsByGroup = null;
			private bool sortedFlag = false;

			public int Count
			{
				get
				{
					return connections.Count;
				}
			}

			public Dictionary<string, Daldevel.RemoteDesktopManager.Business.Connection> GroupedConnections
			{
				get
				{
					if (connectionsByGroup == null)
					{
						try
						{
							// Maps each GroupMain to the first group-type connection having it,
							// and a duplicate key keeps the earliest one in list order. The catch
							// retries by copying the list before filtering.
							connectionsByGroup = connections.Where(connection => connection.ConnectionType == ConnectionType.Group).ToList().GroupBy(connection => connection.GroupMain, connection => connection).ToDictionary(group => group.Key, group => group.FirstOrDefault());

						}
						catch
						{
							connectionsByGroup = connections.ToList().Where(connection => connection.ConnectionType == ConnectionType.Group).GroupBy(connection => connection.GroupMain, connection => connection).ToDictionary(group => group.Key, group => group.FirstOrDefault());
						}
					}
					return connectionsByGroup;
				}
			}

			/// <summary>
			/// NeedsSorting is the inverse of IsSorted. Only setting it to true clears the caches.
			/// </summary>
			internal bool NeedsSorting
			{
				get
				{
					return !IsSorted;
				}
				private set
				{
					if (value)
					{
						connectionArray = null;
						connectionsByGroup = null;
					}

					IsSorted = !value;
				}
			}

			/// <summary>
			/// Exposes the live list. Edits made directly through it do not mark the store unsorted
			/// unless MarkUnsorted is called.
			/// </summary>
			protected internal List<Daldevel.RemoteDesktopManager.Business.Connection> Items
			{
				get
				{
					return connections;
				}
			}


			public ConnectionStore()
			{

			}

			public void Add(Daldevel.RemoteDesktopManager.Business.Connection connection)
			{
				if (connection == null)
				{
					return;
				}

				connections.Add(connection);
				NeedsSorting = true;
			}

			public void AddRange(Daldevel.RemoteDesktopManager.Business.Connection[] newConnections)
			{
				if (newConnections == null || newConnections.Length == 0)
				{
					return;
				}

				connections.AddRange(newConnections);
				NeedsSorting = true;
			}

			public void Clear2()
			{
				connections.Clear();
				NeedsSorting = true;
			}

			public void MarkUnsorted()
			{
				NeedsSorting = true;
			}

			public void Remove(Daldevel.RemoteDesktopManager.Business.Connection connection)
			{
				if (connection == null)
				{
					return;
				}

				var removed = connections.Remove(connection);
				NeedsSorting = true;
			}

			public void RemoveWhere(Predicate<Daldevel.RemoteDesktopManager.Business.Connection> match)
			{
				var removedCount = Items.RemoveAll(match);
				NeedsSorting = true;
			}

			public void Sort(bool force = false)
			{
				// An empty store resets the shared connection counters and returns without
				// changing its sorted state.
				if (connections.Count == 0)
				{
					ConnectionService2.ResetConnectionCounters();
					return;
				}

				if (IsSorted && !force)
				{
					return;
				}

				ConnectionService2.SortConnections(connections);
				// Only the array cache is cleared here. The group dictionary survives a forced
				// re-sort of an already sorted store.
				connectionArray = null;
				NeedsSorting = false;
			}

			/// <summary>
			/// Returns the same cached array on each call until the next mutation or sort.
			/// </summary>
			public Daldevel.RemoteDesktopManager.Business.Connection[] ToArray()
			{
				if (connectionArray == null)
				{
					connectionArray = connections.ToArray();
				}

				return connectionArray;
			}

			private bool IsSorted
			{
				get
				{
					return sortedFlag;
				}
				set
				{
					sortedFlag = value;
				}
			}
		}
	}
}
