/*
 * Keeps one process-wide LastPass vault session for credential connections. Login runs OpenVault,
 * which checks the account name and calls OpenVaultWithPrompt; that method either prompts for a
 * password or uses the stored one, then opens the vault through OpenOrGetCachedVault or directly
 * through Vault.Open. The active vault lives in the static currentVault, which every member
 * shares, and IsLoggedIn only tests it; opened vaults are also kept per user name in vaultCache.
 * ResolveAccount logs in on demand, lets the user pick an entry and looks it up by id. Login and
 * fetch failures become dialogs and a null vault rather than exceptions.
 */
namespace App {
	public static class LastPassSession {
		/// <summary>
		/// Set lazily by GetDeviceId, either from the saved MobPortID option or from freshly
		/// generated text, and then reused for the life of the process.
		/// </summary>
		private static string deviceId;
		private static Daldevel.LastPassManagement.Vault currentVault;
		/// <summary>
		/// Keyed by user name with the default Dictionary comparer, so lookups are case-sensitive;
		/// only CacheVault writes to it and nothing removes entries.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, Daldevel.LastPassManagement.Vault> vaultCache = new System.Collections.Generic.Dictionary<string, Daldevel.LastPassManagement.Vault>();
		
		public static bool IsLoggedIn { get { return currentVault != null; } }
		
		public static System.Collections.Generic.IEnumerable<Daldevel.LastPassManagement.Account> GetAccounts() {
			// Returns null rather than an empty sequence when there is no vault, and
			// ResolveAccount treats that null as a failed login.
			if (currentVault == null) return null;
			return currentVault.Accounts;
		}
		
		public static void CacheVault(string userName, Daldevel.LastPassManagement.Vault vault) {
			// An existing key is overwritten even when vault is null, whereas a new key is only
			// added for a non-null vault; a null userName makes the Dictionary throw
			// ArgumentNullException.
			if (vaultCache.ContainsKey(userName)) {
				Log(StringTable.DecodeString(926678), StringTable.DecodeString(926709));
				vaultCache[userName] = vault;
				return;
			}
			if (vault != null) {
				Log(StringTable.DecodeString(926678), StringTable.DecodeString(926790));
				vaultCache.Add(userName, vault);
			}
		}
		
		public static string GetDeviceId(bool persist = false) {
			// The saved option only seeds deviceId while the in-memory value is still empty, so a
			// value already generated in this process wins.
			if (!string.IsNullOrEmpty(OptionManager.CurrentOptionExtension.MobPortID)) {
				if (string.IsNullOrEmpty(deviceId)) deviceId = OptionManager.CurrentOptionExtension.MobPortID;
			}
			if (string.IsNullOrEmpty(deviceId)) {
				// Two GUIDs are joined, lower-cased and cut to 45 characters; Substring throws
				// ArgumentOutOfRangeException if the two formatted GUIDs together are shorter than
				// 45 characters.
				System.Guid i = System.Guid.NewGuid();
				string io = i.ToString(StringTable.DecodeString(926865));
				i = System.Guid.NewGuid();
				deviceId = (io + i.ToString(StringTable.DecodeString(926865))).ToLowerInvariant().Substring(0, 45);
			}
			// Persisting saves the id in the option extension so later runs reuse it; every call
			// in this class that opens a vault passes true.
			if (persist) {
				OptionManager.CurrentOptionExtension.MobPortID = deviceId;
				OptionManager.SaveOptionExtension();
			}
			return deviceId;
		}
		
		public static Daldevel.LastPassManagement.Vault GetCachedVault(string userName) {
			// The cache is ignored until currentVault is set, so the first login always opens a
			// fresh vault even if an entry for that user exists.
			if (!IsLoggedIn) return null;
			if (vaultCache.ContainsKey(userName)) {
				Log(StringTable.DecodeString(926868), StringTable.DecodeString(926899));
				return vaultCache[userName];
			}
			return null;
		}
		
		public static bool IsVaultCached(string userName) {
			if (!IsLoggedIn) return false;
			return vaultCache.ContainsKey(userName);
		}
		
		public static void Login(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection,
		                         Daldevel.RemoteDesktopManager.CredentialResolveMode mode = Daldevel.RemoteDesktopManager.CredentialResolveMode.Always) {
			Log(StringTable.DecodeString(926986), StringTable.DecodeString(926995));
			// currentVault takes whatever OpenVault returns, so a failed or cancelled login leaves
			// the session logged out even if a vault was open before.
			currentVault = OpenVault(connection, mode);
			Log(StringTable.DecodeString(926986), StringTable.DecodeString(927006));
		}
		
		public static Daldevel.LastPassManagement.Account ResolveAccount(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection) {
			Log(StringTable.DecodeString(927015), StringTable.DecodeString(926995));
			// Login uses its default Always mode here, so a password prompt may be shown.
			if (!IsLoggedIn) {
				Login(connection);
			}
			if (GetAccounts() == null) {
				LogError(StringTable.DecodeString(927054));
				return null;
			}
			
			
			// The dialog returns the chosen entry's UuId, which is then matched against Account.Id
			// in the current vault.
			var input = Diagnostics2.Dialogs.SelectLastPassEntry(connection);
			if (input.Canceled) {
				Log(StringTable.DecodeString(927015), StringTable.DecodeString(927115));
				return null;
			}
			
			Daldevel.LastPassManagement.Account ret;
			if (TryFindAccount(input.UuId, out ret)) {
				Log(StringTable.DecodeString(927015), StringTable.DecodeString(927323));
				return ret;
			}
			// Reached when the picked id is no longer in the vault, for example if the entry was
			// deleted after the list was shown.
			LogError(StringTable.DecodeString(927224) + connection.LastPassName);
			Diagnostics2.Dialogs.ShowError(Messages.UnableToLoadLastPassEntryHasItBeenDeleted);
			return null;
		}
		
		public static bool TryFindAccount(string accountId, out Daldevel.LastPassManagement.Account account) {
			var filter = new AccountIdFilter();
			filter.accountId = accountId;
			// EnsureLoggedIn runs outside the try block, so its InvalidOperationException reaches
			// the caller instead of producing false.
			EnsureLoggedIn();
			account = null;
			try {
				// FirstOrDefault returns the first account whose Id equals accountId by ordinal
				// string comparison, so with duplicate ids the earliest entry wins.
				var found = System.Linq.Enumerable.FirstOrDefault<Daldevel.LastPassManagement.Account>(currentVault.Accounts, filter.MatchesAccountId);
				if (found != null) {
					account = found;
					return true;
				}
			}
			catch (System.InvalidOperationException) {
				return false;
			}
			return false;
		}
		
		private static void EnsureLoggedIn() {
			if (IsLoggedIn) return;
			throw new System.InvalidOperationException(StringTable.DecodeString(927346));
		}
		
		private static string GetClientName() {
			return AppEnvironment.InstanceName;
		}
		
		/// <summary>
		/// Turns each known login failure reason into a localized message; any reason without a
		/// case falls back to its enum name.
		/// </summary>
		private static string GetFailureMessage(Daldevel.LastPassManagement.LoginException.FailureReason reason) {
			switch (reason) {
				case Daldevel.LastPassManagement.LoginException.FailureReason.InvalidUsernameOrPassword:
					return Messages.LastPassExceptionMessage_InvalidUserName;
				case Daldevel.LastPassManagement.LoginException.FailureReason.IncorrectPassword:
					return Messages.LastPassExceptionMessage_InvalidPasword;
				case Daldevel.LastPassManagement.LoginException.FailureReason.InvalidGoogleAuthenticatorCode:
					return Messages.LastPassExceptionMessage_InvalidGoogleAuthenticatorCode;
				case Daldevel.LastPassManagement.LoginException.FailureReason.IncorrectYubikeyPassword:
					return Messages.LastPassExceptionMessage_InvalidYubikeyCode;
				case Daldevel.LastPassManagement.LoginException.FailureReason.BlockedPendingOutOfbandApproval:
					return Messages.LastPassExceptionMessage_OutOfBandAuthenticationRequired;
				case Daldevel.LastPassManagement.LoginException.FailureReason.OutOfBandApprovalFailed:
					return Messages.LastPassExceptionMessage_OutOfBandAuthenticationFailed;
				case Daldevel.LastPassManagement.LoginException.FailureReason.OtherError:
					return Messages.LastPassExceptionMessage_OtherError;
				case Daldevel.LastPassManagement.LoginException.FailureReason.UnknownError:
					return Messages.LastPassExceptionMessage_UnknownError;
				case Daldevel.LastPassManagement.LoginException.FailureReason.UnsupportedFeature:
					return Messages.LastPassExceptionMessage_UnsupportedFeature;
				case Daldevel.LastPassManagement.LoginException.FailureReason.UnknownResponseSchema:
					return Messages.LastPassExceptionMessage_UnknownResponseSchema;
				case Daldevel.LastPassManagement.LoginException.FailureReason.InvalidResponse:
					return Messages.LastPassExceptionMessage_InvalidResponse;
				case Daldevel.LastPassManagement.LoginException.FailureReason.WebException:
					return Messages.LastPassExceptionMessage_WebException;
			}
			return reason.ToString();
		}
		
		private static Daldevel.LastPassManagement.Vault OpenVault(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection,
		                                                              Daldevel.RemoteDesktopManager.CredentialResolveMode mode = Daldevel.RemoteDesktopManager.CredentialResolveMode.Always) {
			Log(StringTable.DecodeString(927413), StringTable.DecodeString(926995));
			// Runs before the empty-name check, so the lengths are logged even when the method
			// then returns null.
			LogCredentialLengths(connection.LastPassAccountName, connection.LastPassPassword);
			
			// With no account name there is nothing to log in with, so no prompt is shown and the
			// session ends up logged out.
			if (string.IsNullOrEmpty(connection.LastPassAccountName)) {
				Log(StringTable.DecodeString(927413), StringTable.DecodeString(927430));
				return null;
			}
			
			try {
				return OpenVaultWithPrompt(connection, mode);
			}
			
			catch (Daldevel.LastPassManagement.FetchException e) {
				LogError(e);
				if (e.InnerException != null) {
					var ex = e.InnerException as System.Net.WebException;
					if (ex != null)
						LogError(ex);
				}
				var result = Diagnostics2.Dialogs.LogError(Messages.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, true);
				return null;
			}
			
			catch (Daldevel.LastPassManagement.LoginException e) {
				LogError(e);
				LogError(e.Reason.ToString());
				var message = GetFailureMessage(e.Reason);
				var result = Diagnostics2.Dialogs.LogError(message, true);
				return null;
			}
			
			catch (DataSourceException) {
				return null;
			}
			
			catch (System.Exception e) {
				LogError(e);
				if (e.InnerException != null) {
					var ex = e.InnerException;
					if (ex != null)
						LogError(ex);
				}
				var result = Diagnostics2.Dialogs.LogError(Messages.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, true);
				return null;
			}
		}
		
		private static Daldevel.LastPassManagement.Vault OpenOrGetCachedVault(string userName,
			                                                                     string password,
		                                                                         bool desktopMode,
		                                                                         bool trustDevice) {
			Log(StringTable.DecodeString(927499), string.Empty);
			// Because GetCachedVault needs an active session, this cache check only hits once
			// currentVault is already set.
			var vault = GetCachedVault(userName);
			if (vault != null) return vault;
			vault = Daldevel.LastPassManagement.Vault.Open(userName, 
			                                                  password, 
			                                                  new Daldevel.LastPassManagement.ClientInfo(desktopMode ? Daldevel.LastPassManagement.Platform.Desktop : Daldevel.LastPassManagement.Platform.Mobile, GetDeviceId(true), GetClientName(), trustDevice),
			                                                  new LastPassUiHandler()
			                                                 );
			// Only a successful open is cached, under the same user name used for the lookup
			// above.
			if (vault != null) CacheVault(userName, vault);
			return vault;
		}
		
		/// <summary>
		/// Logs only the lengths, never the values: each length replaces the four characters at
		/// index 9 of a random GUID in D format, which is the second group, for example
		/// "aaaaaaaa-bbbb-..." loses "bbbb". String.Replace changes every occurrence of that
		/// four-character text in the token.
		/// </summary>
		private static void LogCredentialLengths(string userName, string password) {
			string user = userName ?? string.Empty;
			string pass = password ?? string.Empty;
			var guid = System.Guid.NewGuid();
			var userToken = guid.ToString("D");
			string userSegment = userToken.Substring(9, 4);
			int userLength = user.Length;
			string userLengthText = userLength.ToString(StringTable.DecodeString(926221));
			string userMarker = userToken.Replace(userSegment, userLengthText);
			guid = System.Guid.NewGuid();
			string passToken = guid.ToString("D");
			string passSegment = passToken.Substring(9, 4);
			int passLength = pass.Length;
			string passLengthText = passLength.ToString(StringTable.DecodeString(926221));
			string passMarker = passToken.Replace(passSegment, passLengthText);
			Log(StringTable.DecodeString(927584), userMarker + StringTable.DecodeString(28243) + passMarker);
		}
		
		private static void Log(string source, string message) {
			// Every message goes to Logger.HandleError at Debug level with a fixed prefix and the
			// source name.
			Logger.HandleError(string.Format(StringTable.DecodeString(927599), StringTable.DecodeString(927620), source, message), Daldevel.RemoteDesktopManager.DebugLevel.Debug, false);
		}
		
		private static void LogError(string message) {
			Log(StringTable.DecodeString(927653), message);
			// Besides the debug log entry, the message is passed to Logger.IsRetryable.
			Logger.IsRetryable(message);
		}
		
		private static void LogError(System.Exception exception) {
			Log(StringTable.DecodeString(927653), exception.Message);
			Logger.IsRetryable(exception);
		}
		
		private static Daldevel.LastPassManagement.Vault OpenVaultWithPrompt(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection,
		                                                                        Daldevel.RemoteDesktopManager.CredentialResolveMode mode = Daldevel.RemoteDesktopManager.CredentialResolveMode.Always) {
			Log(StringTable.DecodeString(927684), StringTable.DecodeString(926995));
			// Prompting is needed when the connection always asks for the password or has no
			// stored password.
			if (connection.LastPassAlwaysPromptForPassword || string.IsNullOrEmpty(connection.LastPassPassword)) {
				Log(StringTable.DecodeString(927684), StringTable.DecodeString(927699));
				// Any mode other than Always may not show UI, so the method returns null and
				// leaves currentVault unchanged.
				if (mode != Daldevel.RemoteDesktopManager.CredentialResolveMode.Always) {
					return null;
				}
				if (!connection.LastPassForceResetPasswordOnAlwaysAsk) {
					// Unless a reset is forced, a cached vault is reused without a prompt, though
					// IsVaultCached is false while logged out.
					if (IsVaultCached(connection.LastPassAccountName)) {
						currentVault = GetCachedVault(connection.LastPassAccountName);
						return currentVault;
					}
				}
				Log(StringTable.DecodeString(927684), StringTable.DecodeString(927699));
				
				var input = Diagnostics2.Dialogs.PromptForPassword(connection.LastPassAccountName);
				if (input.Canceled) {
					Log(StringTable.DecodeString(927684), StringTable.DecodeString(927782));
					return null;
				}
				Log(StringTable.DecodeString(927684), StringTable.DecodeString(927871));
				try {
					// The forced-reset path skips the cache entirely: it does not read it or store
					// the new vault, and it does not keep the typed password on the connection.
					if (connection.LastPassForceResetPasswordOnAlwaysAsk) {
						Log(StringTable.DecodeString(927684), StringTable.DecodeString(927948));
						currentVault = Daldevel.LastPassManagement.Vault.Open(
						                                                         connection.LastPassAccountName,
						                                                         input.Passphrase,
						                                                         new Daldevel.LastPassManagement.ClientInfo(OptionManager.CurrentOption.LastPassIsDesktopMode ? Daldevel.LastPassManagement.Platform.Desktop : Daldevel.LastPassManagement.Platform.Mobile, GetDeviceId(true), GetClientName(), connection.LastPassTrustThisDevice),
						                                                         new LastPassUiHandler()
						                                                        );
						return currentVault;
					}
					// Storing the typed password on the connection means a later call takes the
					// stored-password branch unless LastPassAlwaysPromptForPassword is set.
					connection.LastPassPassword = input.Passphrase;
					currentVault = OpenOrGetCachedVault(connection.LastPassAccountName, input.Passphrase,
					                                    OptionManager.CurrentOption.LastPassIsDesktopMode,
					                                    connection.LastPassTrustThisDevice);
					return currentVault;
				}
				catch (Daldevel.LastPassManagement.LoginException e) {
					LogError(e);
					LogError(e.Reason.ToString());
					var message = GetFailureMessage(e.Reason);
					var result = Diagnostics2.Dialogs.LogError(message, false);
					return null;
				}
			}
			Log(StringTable.DecodeString(927684), StringTable.DecodeString(928023));
			// Stored-password path: it uses the cache when possible and otherwise opens and caches
			// a new vault.
			currentVault = OpenOrGetCachedVault(connection.LastPassAccountName, connection.LastPassPassword, OptionManager.CurrentOption.LastPassIsDesktopMode, connection.LastPassTrustThisDevice);
			return currentVault;
		}
		
		public enum LastPassStatus {
			Running,
			NotInstalled,
			NotRunning,
			UserAbort,
			WrongVersion
		}
		
		/// <summary>
		/// Vault.Open calls back into this handler for two-factor steps; on a refusal or cancel it
		/// throws DataSourceException, which OpenVault turns into a null vault.
		/// </summary>
		private sealed class LastPassUiHandler : Daldevel.LastPassManagement.Ui {
			public LastPassUiHandler() {
			}
			
			public override void AskToApproveOutOfBand(OutOfBandMethod method) {
				string text = string.Empty;
				// An out-of-band method without a case leaves text empty, and the confirmation
				// dialog is still shown.
				switch(method) {
					case OutOfBandMethod.LastPassAuthenticator:
						text = ApplicationLabels.LastPassTwoFactorAuthenticationType_LastPassAuthenticator;
						break;
					case OutOfBandMethod.Toopher:
						text = ApplicationLabels.LastPassTwoFactorAuthenticationType_Toopher;
						break;
					case OutOfBandMethod.Duo:
						text = ApplicationLabels.LastPassTwoFactorAuthenticationType_Duo;
						break;
				}
				Log(StringTable.DecodeString(971889), StringTable.DecodeString(971932) + text);
				var input = Diagnostics2.Dialogs.ConfirmOutOfBandApproval(text);
				if (!input) {
					Log(StringTable.DecodeString(971889), StringTable.DecodeString(971993));
					throw new DataSourceException();
				}
			}
			
			public override string ProvideSecondFactorPassword(SecondFactorMethod method) {
				Log(StringTable.DecodeString(972096), StringTable.DecodeString(971932) + method.ToString(StringTable.DecodeString(972151)));
				var input = Diagnostics2.Dialogs.PromptForSecondFactor(method);
				if (input.Canceled) { Log(StringTable.DecodeString(972096), StringTable.DecodeString(972154)); throw new DataSourceException(); }
				// The key the user entered is returned to the library as the second-factor
				// password.
				return input.Key;
			}
		}
		
		/// <summary>
		/// Carries the target id into an instance method so it can be passed to FirstOrDefault as
		/// the match predicate.
		/// </summary>
		private sealed class AccountIdFilter {
			public string accountId;
			
			public AccountIdFilter() {
			}
			
			internal bool MatchesAccountId(Daldevel.LastPassManagement.Account account) {
				return account.Id == accountId;
			}
		}
	}
}
