/*
 * Stores and reads passwords in the keychain through SecKeyChain, keyed by a string. Lookups try a
 * generic-password item whose label equals the key, then an internet-password item with the key as
 * server, the app's bundle identifier and an empty account. SavePassword first deletes such an
 * internet-password item, then updates the generic item if found or adds it otherwise. Listing
 * goes through KeychainHelper and reads only each item's service attribute.
 */
using System;
using System.Collections.Generic;
using Security;
using Foundation;
using Daldevel.NativeHelper;

namespace App
{
    internal static class KeychainStore
    {
        /// <summary>
        /// Key read from each attribute dictionary as the entry's name; svce is the keychain
        /// service attribute key.
        /// </summary>
        private static readonly NSString PasswordAttributeName = new NSString("svce");

        /// <summary>
        /// Deletes the first match found, generic before internet-password; the status is not
        /// checked, so a missing key or failed removal is silent.
        /// </summary>
        public static void RemovePassword(string key)
        {
            SecRecord query;
            SecRecord previousRecord = FindPreviousRecord(key, out query);

            if (previousRecord != null)
            {
                SecStatusCode statusCode = SecKeyChain.Remove(previousRecord);
            }
        }

        /// <summary>
        /// Get keychain accounts attributes.
        /// </summary>
        public static CredentialEntry[] GetAllPasswordEntries()
        {
            // A null array yields an empty result, and items without a string under the service
            // key are skipped.
            NSArray allAlertsAttributes = KeychainHelper.AllPasswordsAttributes;
            List<KeychainEntry> items = new List<KeychainEntry>();

            if (allAlertsAttributes != null)
            {
                foreach (NSDictionary alert in NSArray.ArrayFromHandle<NSDictionary>(allAlertsAttributes.Handle))
                {
                    NSString name = alert.ValueForKey(PasswordAttributeName) as NSString;
                    if (name != null)
                    {
                        items.Add(new KeychainEntry { Name = name.ToString() });
                    }
                }
            }
            // Sorted by culture-sensitive String.Compare on Name; the KeychainEntry array is
            // returned as CredentialEntry[] through array covariance.
            items.Sort((s1, s2) => String.Compare(s1.Name, s2.Name));

            return items.ToArray();
        }

        public static bool TryGetPassword(string key, out string userName, out string password)
        {
            SecRecord searchRecord;
            SecRecord record = FindPreviousRecord(key, out searchRecord);

            // Not found gives false with both outputs empty; found gives true even when password
            // ends up null because the item has no data or UTF-8 conversion throws.
            if (record == null)
            {
                userName = string.Empty;
                password = string.Empty;
                return false;
            }

            userName = record.Account;

            if (record.ValueData != null)
            {
                try
                {
                    password = NSString.FromData(record.ValueData, NSStringEncoding.UTF8).ToString();
                }
                catch (Exception ex)
                {
                    password = null;
                    Diagnostics2.DebugLogger.Log(ex);
                }
            }
            else
            {
                password = null;
            }

            return true;
        }

        /// <summary>
        /// Delegates to KeychainHelper.ContainsPassword, not to the two-step lookup TryGetPassword
        /// uses.
        /// </summary>
        public static bool HasPassword(string key)
        {
            return KeychainHelper.ContainsPassword(key);
        }

        public static bool SavePassword(string key, string username, string password, string comment)
        {
            // Clears any internet-password item for this key before writing; the removal status is
            // ignored.
            SecRecord internetSearchRecord = InternetPasswordWithIdentity(key);
            SecRecord internetRecord = FindPreviousRecord(internetSearchRecord);

            if (internetRecord != null)
            {
                SecStatusCode removeStatusCode = SecKeyChain.Remove(internetRecord);
            }

            SecRecord genericSearchRecord = GenericItemWithIdentity(key);
            SecRecord record = FindPreviousRecord(genericSearchRecord);

            // New items get the key as both Label and Service, which the generic lookup and
            // GetAllPasswordEntries read; a null username is stored as an empty account.
            if (record == null)
            {
                record = new SecRecord(SecKind.GenericPassword)
                {
                    ApplicationLabel = AppEnvironment.AppInfo.BundleIdentifier,
                    Label = key,
                    Service = key,
                    Account = username ?? string.Empty,
                    Comment = comment,
                    ValueData = NSData.FromString (password)
                };

                SecStatusCode statusCode = SecKeyChain.Add(record);

                return statusCode == SecStatusCode.Success;
            }

            // Updating changes only password data and account, matched by the label-only query;
            // Comment, Label and Service keep their stored values. True only on
            // SecStatusCode.Success.
            record.ValueData = NSData.FromString (password);
            record.Account = username ?? string.Empty;
            SecStatusCode statusCode2 = SecKeyChain.Update(genericSearchRecord, record);
            return statusCode2 == SecStatusCode.Success;
        }

        #region Private

        /// <summary>
        /// Any status other than Success, including item-not-found, is reported as null.
        /// </summary>
        private static SecRecord FindPreviousRecord(SecRecord record)
        {
            SecStatusCode result;
            SecRecord record2 = SecKeyChain.QueryAsRecord(record, out result);

            if (result == SecStatusCode.Success)
            {
                return record2;
            }
            return null;
        }

        /// <summary>
        /// searchRecord ends up holding the query that matched, or the internet-password query when
        /// neither matched.
        /// </summary>
        private static SecRecord FindPreviousRecord(string key, out SecRecord searchRecord)
        {
            searchRecord = GenericItemWithIdentity(key);
            SecRecord record = FindPreviousRecord(searchRecord);
            if (record != null)
            {
                return record;
            }

            searchRecord = InternetPasswordWithIdentity(key);
            return FindPreviousRecord(searchRecord);
        }

        /// <summary>
        /// Matches on Label alone, so a generic item with that label is found whatever its service,
        /// account or application label.
        /// </summary>
        private static SecRecord GenericItemWithIdentity(string key)
        {
            return new SecRecord(SecKind.GenericPassword)
            {
                Label = key,
            };
        }

        /// <summary>
        /// All three attributes must match, so items with another bundle identifier or a non-empty
        /// account are not found.
        /// </summary>
        private static SecRecord InternetPasswordWithIdentity(string key)
        {
            return new SecRecord(SecKind.InternetPassword)
            {
                ApplicationLabel = AppEnvironment.AppInfo.BundleIdentifier,
                Server = key,
                Account = string.Empty
            };
        }

        /// <summary>
        /// Concrete entry carrying the name; callers receive it only as CredentialEntry.
        /// </summary>
        private sealed class KeychainEntry : CredentialEntry
        {
            public KeychainEntry()
            {
            }

            public string Name { get; set; }
        }

        #endregion
    }
}
