/*
 * Loads a data source by running it through a fixed chain of checks: cache usability, security
 * settings, two-factor, trial licence, subscription, database connection, upgrade, credentials,
 * post-authentication, user access and repository access. Each check either returns early or
 * throws at the first failure, and only when all pass does the code set IsReady and raise the
 * loaded notification. The static Settings field carries the settings that
 * InitializeSecurityProvider and AssignSecurityProvider produce into Load and the logging helpers.
 * TryLoadOffline fills the connection cache from the cached connection file rather than from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
namespace App
{
	public static partial class ConnectionService2
	{
		/// <summary>
		/// When p_verifyIfTheEntityCanBeChanged is true, Settings is rebuilt from the data source,
		/// the restricted runtime and ValidateDataSource are checked, and connections are loaded at
		/// the end. When it is false, any existing Settings is reused and the method only marks the
		/// service ready.
		/// </summary>
		private static void Load(DataSource2 v_dataSource, bool p_verifyIfTheEntityCanBeChanged)
		{
			using (Profiler.Begin("ConnectionToDataSource.SetCurrentDataSource", true, ProfilerLevel.Normal))
			{
				// Cleared first so that any return or exception further down leaves the service
				// not ready.
				IsReady = false;

				if (!CanUseCache())
				{
					return;
				}

				UserHasAccessMode v_mode;

				if (p_verifyIfTheEntityCanBeChanged)
				{
					using (Profiler.Begin("ConnectionToDataSource.datasource.GetDBManagerWithDSCredential", true, ProfilerLevel.Normal))
					{
						InitializeSecurityProvider(v_dataSource);
					}

					if (AppRuntime.IsRestricted)
					{
						return;
					}

					if (!ValidateDataSource(v_dataSource))
					{
						return;
					}
				}
				else
				{
					using (Profiler.Begin("ConnectionToDataSource.datasource.dsManager_local", true, ProfilerLevel.Normal))
					{
						// Settings is fetched only when absent, so a value left by an earlier load
						// or by AssignSecurityProvider is applied unchanged.
						if (Settings == null)
						{
							Settings = v_dataSource.GetDBManagerWithDSCredential();
						}
					}
					// A settings object rejected by the manager aborts the load with an exception
					// rather than a silent return.
					if (!DataSourceManager.ApplySettings(Settings))
					{
						throw new DataSourceException();
					}

				}

				if (v_dataSource.IsTwoFactorRequired)
				{
					if (!LockManager.IsTwoFactorAvailable())
					{
						return;
					}
				}

				if (v_dataSource.IsAdvancedDataSource)
				{
					if (LicenseManager.IsTrialExpired)
					{
						Diagnostics2.Dialogs.ShowMessage(String.Format(Messages.TheDataSourceXCantBeLoadedWithAnExpiredTrial, v_dataSource.Name));
						return;
					}
				}

				if (v_dataSource.DataSourceType == DataSourceType.JetBrains)
				{
					if (!ValidateSubscription(v_dataSource))
					{
						return;
					}
				}

				if (!v_dataSource.OpenDBConnection())
				{
					return;
				}

				if (!DataSourceManager.EnsureUpgraded())
				{
					return;
				}

				// Unlike most earlier checks, a credential failure throws, and the message names
				// the current user id.
				if (!CurrentUser2.CheckCredentials(v_dataSource))
				{
					throw new InvalidCredentialsException(String.Format(Messages.InvalidUserNameOrPasswordPleaseVerifyYourCredentials + StringTable.DecodeString(879251), LabelSource.lblUserName + StringTable.DecodeString(879266) + CurrentUser2.Session.CurrentUserInfoId));
				}

				// Post-authentication runs only when settings exist; on failure the provider's
				// last error is appended to the logged message.
				if (Settings != null)
				{
					if (!SecurityProviderRegistry.CurrentSecurityProvider.DoPostAuthenticationProcedure(v_dataSource, Settings.SecurityProviderSettings))
					{
						Logger.HandleError(Messages.UnableToInitializeTheSecurityProvider + " " + SecurityProviderRegistry.CurrentSecurityProvider.LastErrorMessage, DebugLevel.Error, false);
						return;
					}
				}

				LogOfflineState();

				UserEntity v_currentUserEntity = CurrentUser2.GetUserEntity();

				// A read-only user scope asks for ReadOnly access, otherwise Normal.
				v_mode = Diagnostics2.CurrentUserScope.IsReadOnly ? UserHasAccessMode.ReadOnly : UserHasAccessMode.Normal;

				if (!CurrentUser2.UserHasAccess(v_currentUserEntity, v_mode))
				{
					Diagnostics2.Dialogs.ShowError(Messages.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
					return;
				}

				// When the selected repository is not accessible, the load always ends with an
				// exception. If the user has no repositories, an error is logged first. Otherwise
				// the first repository by name is dispatched as the data source's new value; for
				// example, with repositories "B" and "A", "A" is chosen.
				if (!ConnectionIdentity.IsRepositoryAccessible(CurrentDataSource.RepositoryNameSelected))
				{
					ItemUpdater updater = new ItemUpdater();
					RepositoryEntity[] repositories = ConnectionIdentity.Repositories;
					if (ArrayUtils.IsNullOrEmpty(repositories))
					{
						RepositoryEntity defaultRepository = CurrentDataSource.Security.GetDefaultRepository(CurrentDataSource.RepositoryNameSelected);
						// Uses the default repository's name, or lblDefault when no repository
						// name is selected, or "NA" when a name is selected but no default was
						// found.
						string defaultRepositoryName = defaultRepository != null ? defaultRepository.Name : string.IsNullOrEmpty(CurrentDataSource.RepositoryNameSelected) ? LabelSource.lblDefault : "NA";
						string mess = string.Format(Messages.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, CurrentUser2.CurrentUserInfoId, defaultRepositoryName);
						bool openWithOffline = Diagnostics2.Dialogs.LogError(mess, false);
						throw new DataSourceException();
					}

					RepositoryEntity selRe = repositories.OrderBy(c => c.Name).First();
					updater.NewValue = selRe.ID;
					updater.TargetId = v_dataSource.ID;
					Dispatcher.Invoke(new Action(updater.Apply), 100);
					throw new DataSourceException();
				}

				if (p_verifyIfTheEntityCanBeChanged)
				{
					Connection[] v_alwaysGrantedConnections;
					using (Profiler.Begin("ConnectionToDataSource.AlwaysGrantedConnections Add", true, ProfilerLevel.Normal))
					{
						v_alwaysGrantedConnections = v_dataSource.GetAlwaysGrantedConnections();

						// The first always-granted connection matching the predicate becomes the
						// selected connection; if none matches, the current selection is kept.
						Connection v_selectedConnection = v_alwaysGrantedConnections.FirstOrDefault(PredicateCache.Instance.IsOfflineTypeNinetyTwo);
						if (v_selectedConnection != null)
						{
							ConnectionService.SelectedConnection = v_selectedConnection;
						}
					}

					// Set before LoadConnections runs, so IsReady is already true while
					// connections load.
					IsReady = true;

					// The caching flag only decides whether true is passed as the third argument
					// to LoadConnections.
					if (v_dataSource.CachingEnabled)
					{
						using (Profiler.Begin(StringTable.DecodeString(879300), true, ProfilerLevel.Normal))
						{
							LoadConnections(v_dataSource, v_alwaysGrantedConnections, true);
						}
					}
					else
					{
						using (Profiler.Begin(StringTable.DecodeString(879337), true, ProfilerLevel.Normal))
						{
							LoadConnections(v_dataSource, v_alwaysGrantedConnections);
						}
					}
				}
				else
				{
					IsReady = true;
				}

				AppRuntime.OnDataSourceLoaded(v_dataSource);
			}
		}

		private static void LogOfflineState()
		{
			// Logs nothing unless offline mode is supported; a null Settings is logged as an empty
			// string.
			if (CurrentDataSource.SupportOfflineMode)
			{
				Logger.HandleError(Profiler.Format("dsManager.IsOfflineMode: {0}", AppRuntime.IsOfflineMode), DebugLevel.Notice, false);
				Logger.HandleError(Profiler.Format("forceOfflineMode: {0}", CurrentDataSource.OfflineMode), DebugLevel.Notice, false);
				Logger.HandleError(Profiler.Format("dsManager_local: {0}", Settings == null ? string.Empty : Settings.OfflineMode.ToString()), DebugLevel.Notice, false);
				Logger.HandleError(Profiler.Format("ModifiedOffline: {0}", CurrentUser2.CustomSecurity?.OfflineMode), DebugLevel.Notice, false);
			}
		}

		/// <summary>
		/// Returns true without loading when an unforced reload matches the cached data source,
		/// when there is no cache file and no offline support, or when cache offline mode is
		/// unavailable. It returns false only when the cache was read but no entry matched
		/// IsTypeNinetyTwo.
		/// </summary>
		private static bool TryLoadOffline(DataSource2 v_dataSource, bool p_forceReload = false)
		{
			AssignSecurityProvider(v_dataSource);

			if (!p_forceReload)
			{
				if (MatchesCachedDataSource(v_dataSource))
				{
					return true;
				}
			}

			// A missing cache file ends the method only for data sources without offline support;
			// those with support go on to the availability check.
			if (!File.Exists(AppRuntime.GetCacheFilePath(v_dataSource)))
			{
				if (!v_dataSource.SupportOfflineMode)
				{
					return true;
				}
			}

			if (!AppRuntime.IsOfflineModeAvailable(OfflineMode.Cache))
			{
				return true;
			}

			using (Profiler.Begin(StringTable.DecodeString(879758), true, ProfilerLevel.Normal))
			{
				Diagnostics2.Current2.HandleError(StringTable.DecodeString(879819) + OptionManager.CurrentOption.OfflineEngineType, ProfilerLevel.Normal);

				List<Connection> v_cachedConnections = AppRuntime.LoadCachedConnections(v_dataSource).ToList();
				// Entries excluded by the predicate are dropped, and the rest are resolved through
				// GetResolvedEntry before processing.
				Connection[] v_entries = v_cachedConnections.Where(PredicateCache.Instance.IsNotSharedNotNinetyTwo).Select(PredicateCache.Instance.GetResolvedEntry).ToArray();

				// Only a forced reload clears the cache; otherwise AddRange appends to what is
				// already there. Entries and templates are added before the selected-connection
				// check, so a false return still leaves them loaded.
				if (p_forceReload)
				{
					connectionCache2.Clear2();
				}

				connectionCache2.AddRange(ProcessConnections(v_entries, true));
				TemplateManager.LocalConnections.AddRange(v_cachedConnections.Where(PredicateCache.Instance.IsSharedTemplate));

				Connection v_selectedConnection = v_cachedConnections.FirstOrDefault(PredicateCache.Instance.IsTypeNinetyTwo);
				if (v_selectedConnection == null)
				{
					return false;
				}

				ConnectionService.SelectedConnection = v_selectedConnection;

				Logger.HandleError(Profiler.Format(StringTable.DecodeString(879852), connectionCache2.Count), DebugLevel.Info, false);
				if (v_dataSource.CachingEnabled)
				{
					Logger.HandleError(Profiler.Format(StringTable.DecodeString(879881), StringUtils.ByteArrayToHexString(v_dataSource.CacheHash)), DebugLevel.Info, false);
				}
			}

			return true;
		}

		/// <summary>
		/// Logs the offline flag and cache state, and adds the cache hash as hex only when caching
		/// is enabled.
		/// </summary>
		private static void LogCacheDetails(DataSource2 v_dataSource)
		{
			Logger.HandleError(Profiler.Format(StringTable.DecodeString(879938), AppRuntime.IsOfflineMode), DebugLevel.Info, false);
			Logger.HandleError(Profiler.Format(StringTable.DecodeString(879975), v_dataSource.CacheState), DebugLevel.Info, false);
			if (v_dataSource.CachingEnabled)
			{
				Logger.HandleError(Profiler.Format(StringTable.DecodeString(880012), StringUtils.ByteArrayToHexString(v_dataSource.CacheHash)), DebugLevel.Info, false);
			}
		}

		/// <summary>
		/// A null data source clears Settings and returns without applying anything. Otherwise
		/// Settings is always replaced, and a rejected apply throws.
		/// </summary>
		private static void InitializeSecurityProvider(DataSource2 v_dataSource)
		{
			if (v_dataSource == null)
			{
				Settings = null;
				return;
			}

			using (Profiler.Begin(StringTable.DecodeString(880069), true, ProfilerLevel.Normal))
			{
				Settings = v_dataSource.GetDBManagerWithDSCredential();
			}

			if (!DataSourceManager.ApplySettings(Settings))
			{
				throw new DataSourceException();
			}
		}

		/// <summary>
		/// Uses the same null handling as InitializeSecurityProvider, but fetches through
		/// AppRuntime and does not apply the settings, leaving that to Load.
		/// </summary>
		private static void AssignSecurityProvider(DataSource2 v_dataSource)
		{
			if (v_dataSource == null)
			{
				Settings = null;
				return;
			}

			Settings = AppRuntime.GetDBManagerWithDSCredential(v_dataSource);
		}
	}
}
