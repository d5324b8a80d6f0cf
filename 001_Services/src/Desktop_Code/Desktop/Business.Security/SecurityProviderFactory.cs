/*
 * Keeps an ordered list of security providers registered once at type initialization and picks the
 * active one from the current data source's settings. The chosen name is cached on first read of
 * CurrentSecurityProvider, so ResetCachedProviderName must be called before the next read can pick
 * up a changed setting.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    internal static class SecurityProviderRegistry
    {
        /// <summary>
        /// Registration order matters. Index 0, the local provider added first, is the fallback
        /// when no provider name is configured.
        /// </summary>
        private static readonly List<ConnectionIdResolver> FactoryList;
        /// <summary>
        /// Tri-state cache. Null means the name has not been read yet, empty means no name is
        /// configured, and anything else is the configured provider name.
        /// </summary>
        private static string GlobalSecurityName = null;

        static SecurityProviderRegistry()
        {
            FactoryList = new List<ConnectionIdResolver>();
            RegisterProvider(new LocalSecurityProvider());
            RegisterProvider(new DomainSecurityProvider());
            RegisterProvider(new DatabaseSecurityProvider());
            RegisterProvider(new SharedPasswordSecurityProvider2());
            RegisterProvider(new SharedPasswordSecurityProvider());
            RegisterProvider(new CertificateSecurityProvider());
        }

        public static ConnectionIdResolver CurrentSecurityProvider
        {
            get
            {
                if (GlobalSecurityName == null)
                {
                    DataSourceSettings datasource = ApplicationHost.CurrentDataSource?.Settings;
                    if (datasource == null || string.IsNullOrEmpty(datasource.SecurityProviderName))
                    {
                        GlobalSecurityName = string.Empty;
                    }
                    else
                    {
                        GlobalSecurityName = datasource.SecurityProviderName;
                    }
                }

                if (string.IsNullOrEmpty(GlobalSecurityName))
                {
                    return FactoryList[0];
                }

                // If a configured name matches no registered provider, this throws on every read,
                // because the cache keeps the bad name until it is reset.
                return GetProviderByName(GlobalSecurityName);
            }
        }

        public static ConnectionIdResolver[] SecurityProviders
        {
            get
            {
                return FactoryList.ToArray();
            }
        }

        public static void ResetCachedProviderName()
        {
            GlobalSecurityName = null;
        }

        /// <summary>
        /// Unlike GetProviderByName, this returns the result of CreateInstance on the matched
        /// provider, not the registered object itself.
        /// </summary>
        public static ConnectionIdResolver CreateProvider(string name)
        {
            foreach (var factory in FactoryList)
            {
                if (factory.Name == name)
                {
                    return factory.CreateInstance();
                }
            }

            throw new Exception("Security provider not found : " + name);
        }

        public static ConnectionIdResolver GetProviderByName(string name)
        {
            foreach (var factory in FactoryList)
            {
                if (factory.Name == name)
                {
                    return factory;
                }
            }

            throw new Exception("Security provider not found : " + name);
        }

        /// <summary>
        /// Appends without checking for a duplicate name. Lookups stop at the first exact,
        /// case-sensitive match, so a later provider with an existing name is never returned.
        /// </summary>
        public static void RegisterProvider(SecurityProviderBase factory)
        {
            FactoryList.Add(factory);
        }
    }
}
