/*
 * Adapts three static helpers to instance interfaces: string handling through StringHelper,
 * LastPass account access through LastPassSession, and connection action checks through
 * ConnectionActionRules. Every member passes its arguments unchanged to the matching static call
 * and returns that result. These classes keep no fields, so any shared state, such as the LastPass
 * login session, lives in the static helpers. All three classes also implement IConnectionType and
 * give a constant DisplayName.
 */
using Daldevel.LastPassManagement;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// No checks are added here, so results on null or empty input are whatever StringHelper
    /// returns.
    /// </summary>
    public sealed class CredentialProvider2 : ICredentialProvider2, IConnectionType
    {
        public string DisplayName => "E24B50F6-CC5C-47A0-8AE6-95698C9FC139";

        public bool IsValid(string value)
        {
            return StringHelper.IsValid(value);
        }

        public string BuildKey(string text, string separator)
        {
            return StringHelper.BuildKey(text, separator);
        }

        public string Normalize(string text)
        {
            return StringHelper.Normalize(text);
        }

        public string Join(string separator, string value)
        {
            return StringHelper.Join(separator, value);
        }

        public bool TrySplit(string text, out string first, out string second)
        {
            return StringHelper.TrySplit(text, out first, out second);
        }

        public string Sanitize(string text)
        {
            return StringHelper.Sanitize(text);
        }
    }

    public sealed class LastPassAccountProvider : ILastPassProvider, IConnectionType
    {
        /// <summary>
        /// Read on every access, so it follows the current LastPass login state rather than a value
        /// captured once.
        /// </summary>
        public bool IsEnabled => LastPassSession.IsLoggedIn;

        public string DisplayName => "75AA3E96-1DA0-4F1B-83D9-A03A09868729";

        public IEnumerable<Account> GetAccounts()
        {
            return LastPassSession.GetAccounts();
        }

        /// <summary>
        /// Calls LastPassSession.Login in Dynamic mode rather than a lookup, and returns nothing to
        /// the caller.
        /// </summary>
        public void ResolveCredentials(CredentialsConnection connection)
        {
            LastPassSession.Login(connection, CredentialResolveMode.Dynamic);
        }

        public Account FindAccount(CredentialsConnection connection)
        {
            return LastPassSession.ResolveAccount(connection);
        }

        public bool TryGetAccount(string accountId, out Account account)
        {
            return LastPassSession.TryFindAccount(accountId, out account);
        }
    }

    /// <summary>
    /// Has no access modifier, so unlike the other two classes it is internal rather than public.
    /// </summary>
    sealed class ConnectionValidator : IConnectionValidator, IConnectionType
    {
        public string DisplayName => "67BA4FC5-C22E-4E16-8F92-C2E0E524709D";

        public bool IsAllowed(ApplicationGroup group)
        {
            return ConnectionActionRules.CanAdd(group);
        }

        public bool IsSupported(string feature)
        {
            return ConnectionActionRules.IsFeatureEnabled(feature);
        }

        /// <summary>
        /// Unlike IsAllowed, which asks CanAdd, this asks CanAddOrEdit.
        /// </summary>
        public bool IsPermitted(ApplicationGroup group)
        {
            return ConnectionActionRules.CanAddOrEdit(group);
        }
    }
}
