/*
 * Configures outgoing HTTP clients (a WebRequest, a WebClient or a SOAP HttpWebClientProtocol)
 * from the proxy options held in OptionManager.CurrentOption.DefaultProxy. Each ApplyProxySettings
 * overload reads the configured proxy type and assigns either the system proxy or a manually built
 * WebProxy. Both of these get credentials from one shared helper that uses the configured account
 * when one is set and the process's default network credentials otherwise. Errors raised while
 * reading options or building the proxy are logged and swallowed, so the client keeps whatever
 * settings it already had.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using Daldevel.RemoteDesktopManager;
using WinUtils = Daldevel.Utils.WinUtils;
using Daldevel.Utils;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using System.Security;
using System.Security.Cryptography;
using System.Linq;
using Daldevel.Apps.UI.BusinessObject;
using System.Data.SQLite;

#pragma warning disable 0169

namespace App
{
    public static class ProxyHelper
    {
        public static void ApplyProxySettings(WebRequest request)
        {
            if (request == null)
            {
                return;
            }
            try
            {
                var settings = OptionManager.CurrentOption.DefaultProxy;
                switch (settings.ProxySettingType)
                {
                    case ProxySettingType.UserDefined:
                        // The UserDefined type is served by the system proxy, with the configured
                        // or default credentials attached to it.
                        request.Proxy = ProxyHelper.GetSystemProxy();
                        request.UseDefaultCredentials = true;
                        break;
                    // NoProxy leaves the request's Proxy property as it is and only switches on
                    // default credentials for the request itself.
                    case ProxySettingType.NoProxy:
                        request.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.SpecificProxy:
                        request.Proxy = CreateManualProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including one thrown by CreateManualProxy or GetSystemProxy,
                // ends in the log and not with the caller.
                Logger.HandleError(ex);
            }
        }

        public static void ApplyProxySettings(WebClient webClient)
        {
            if (webClient == null)
            {
                return;
            }

            try
            {
                var settings = OptionManager.CurrentOption.DefaultProxy;

                switch (settings.ProxySettingType)
                {
                    case ProxySettingType.UserDefined:
                        webClient.Proxy = ProxyHelper.GetSystemProxy();
                        webClient.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.NoProxy:
                        webClient.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.SpecificProxy:
                        webClient.Proxy = CreateManualProxy();
                        break;
                }

            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }

        public static void ApplyProxySettings(HttpWebClientProtocol webClient)
        {
            if (webClient == null)
            {
                return;
            }

            try
            {

                var settings = OptionManager.CurrentOption.DefaultProxy;


                // This overload has no NoProxy case and never sets UseDefaultCredentials, so for
                // NoProxy and any other type the client is left untouched.
                switch (settings.ProxySettingType)
                {
                    case ProxySettingType.UserDefined:
                        webClient.Proxy = ProxyHelper.GetSystemProxy();
                        break;
                    case ProxySettingType.SpecificProxy:
                        webClient.Proxy = CreateManualProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }


        }

        public static IWebProxy CreateManualProxy()
        {
            var settings = OptionManager.CurrentOption.DefaultProxy;
            // Address and port come from the options as they stand; no check is made here that
            // either one is present.
            var address = PathJoiner.Join(settings.Address, settings.Port);
            IWebProxy proxy;

            if (!string.IsNullOrEmpty(settings.BypassList))
            {
                // Bypass entries are one per line, and StringSplitOptions.None keeps blank lines
                // as empty entries; WebProxy treats each entry as a regular expression.
                var bypass = settings.BypassList.Split(new[] { System.Environment.NewLine }, StringSplitOptions.None);
                proxy = new WebProxy(address, settings.BypassOnLocal, bypass);
            }
            else
            {
                proxy = new WebProxy(address, settings.BypassOnLocal);
            }

            proxy.Credentials = GetGlobalSpecificProxyCredential();

            return proxy;
        }

        public static IWebProxy GetSystemProxy()
        {
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = GetGlobalSpecificProxyCredential();
            return proxy;
        }

        /// <summary>
        /// Returns a new credential from the stored domain, user name and password when a specific
        /// credential is configured, and the process's default network credentials otherwise.
        /// </summary>
        private static NetworkCredential GetGlobalSpecificProxyCredential()
        {
            var settings = OptionManager.CurrentOption.DefaultProxy;

            if (settings.UseSpecificCredential)
            {
                var creds = new NetworkCredential();
                creds.Domain = settings.Domain;
                creds.UserName = settings.UserName;
                creds.Password = settings.Password;
                return creds;
            }

            return CredentialCache.DefaultNetworkCredentials;
        }
    }
}
