/*
 * Loads a read-only list of connections as JSON from the URL in FileName and deserializes it into
 * Connection objects. Password is excluded from XML and encrypts or decrypts on each access, so
 * only SafePassword holds stored credentials. LoadConnections passes FileName, UserName, Password
 * and Domain to LoadJsonFromWebRequest, which makes one HTTP request and turns any failure into a
 * logged DataSourceException. This source refuses new connections and reports none as pending.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using App;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class WebConnectionDataSource : DataSourceBase
    {
        public WebConnectionDataSource()
        {
        }

        public override DataSourceCategory DataSourceCategory { get { return DataSourceCategory.Other; } }
        public override DataSourceCategoryDetail DataSourceCategoryDetail { get { return DataSourceCategoryDetail.Undefined; } }
        public override DataSourceType DataSourceType { get { return DataSourceType.WebConnection; } }
        public override DataSourceUsage DataSourceUsage { get { return DataSourceUsage.Production; } }
        public string Domain { get; set; }
        public string FileName { get; set; }
        public override bool IsReadOnly { get { return true; } }
        public override bool IsUpgradeRequired { get { return false; } }

        [XmlIgnore]
        public string Password
        {
            get
            {
                // A null or empty SafePassword returns string.Empty without calling StringCipher,
                // so cleared credentials never go through decryption.
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }
                return StringCipher.DecryptString(SafePassword, GetDPAPIEntropy());
            }
            set
            {
                // Empty input is stored as string.Empty rather than as ciphertext, which keeps the
                // getter's empty check valid.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = StringCipher.EncryptString(value, GetDPAPIEntropy());
                }
            }
        }

        /// <summary>
        /// Holds the StringCipher output and is the only password value that gets serialized.
        /// </summary>
        public string SafePassword { get; set; }
        public override string TypeName { get { return "Request Url"; } }
        public string UserName { get; set; }

        public override void CopyTo(DataSourceBase cp)
        {
            base.CopyTo(cp);
            var webConnectionCp = cp as WebConnectionDataSource;

            // A target of another type keeps just the fields copied by base.CopyTo.
            if (webConnectionCp == null)
            {
                return;
            }
          
            webConnectionCp.FileName = this.FileName;
            webConnectionCp.UserName = this.UserName;
            // Going through the Password property decrypts this instance's value and re-encrypts
            // it into the copy's SafePassword with the same entropy.
            webConnectionCp.Password = this.Password;
            webConnectionCp.Domain = this.Domain;
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            // Setting an empty Password also sets SafePassword to string.Empty.
            this.Password = string.Empty;
            this.UserName = string.Empty;
        }

        public override bool IsConnectionAllowed(Connection c)
        {
            return false;
        }

        public override Connection[] LoadConnections()
        {
            var json = LoadJsonFromWebRequest(FileName, UserName, Password, Domain);
            // A null or empty response body yields null, not an empty array.
            if (string.IsNullOrEmpty(json)) {
                return null;
            }
            return (Connection[])ObjectSerializer.Deserialize(json, typeof(Connection[]), false, null);
        }

        public override string GetLocation()
        {
            return FileName;
        }

        public override bool? IsConnectionPending(Connection c)
        {
            return false;
        }

        private static string GetDPAPIEntropy()
        {
            // Encryption and decryption both use this fixed entropy, so changing it leaves
            // existing SafePassword values unreadable through Password.
            return "azer^at$#473473275737";
        }

        private static string LoadJsonFromWebRequest(string url, string username, string password, string domain)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));

                // Credentials are attached only when both username and password are non-empty. For
                // example, user "a" with an empty password sends an anonymous request, and a
                // domain is added only when present.
                if (!string.IsNullOrEmpty(username))
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (string.IsNullOrEmpty(domain))
                        {
                            request.Credentials = new NetworkCredential(username, password);
                        }
                        else
                        {
                            request.Credentials = new NetworkCredential(username, password, domain);
                        }
                    }
                }

                // With KeepAlive off, the connection closes after this single response.
                request.KeepAlive = false;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream resStream = response.GetResponseStream())
                    {
                        if (resStream != null)
                        {
                            using (StreamReader sr = new StreamReader(resStream))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }

                // Reached only when GetResponseStream returned null.
                return null;
            }
            catch (Exception e)
            {
                var bHandled = Logger.IsRetryable(e);
                // The message is logged with the connection-failure prefix, and then a
                // DataSourceException is thrown that carries only e.Message.
                var diag = Diagnostics2.Dialogs.LogError(Messages.UnableToConnectToTheDatabaseCrLfCrLf + e.Message, false);
                throw new DataSourceException(e.Message);
            }
        }

        /// <summary>
        /// Always reports version 0; assignments are ignored and the property is left out of XML.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion { get { return 0; } set { } }


        /// <summary>
        /// All three image properties reuse the file-connection images.
        /// </summary>
        public override ImageResource DashboardImageLarge
        {
            get
            {
                return DataSourceImages.FileConnection;
            }
        }

        public override ImageResource ImageLarge
        {
            get
            {
                return DataSourceImages.FileConnectionLarge;
            }
        }

        public override ImageResource ImageSmall
        {
            get
            {
                return DataSourceImages.FileConnectionSmall;
            }
        }
    }
}
