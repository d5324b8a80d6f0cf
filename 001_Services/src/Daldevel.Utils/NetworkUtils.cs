using System;
using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// Network helpers.
    /// </summary>
    public static class NetworkUtils
    {
        /// <summary>
        /// Address of the service that answers with the caller's public IP address as plain text.
        /// </summary>
        public static string PublicIPAddressServiceUrl { get; set; } = "https://api.ipify.org";

        /// <summary>
        /// The public IP address of this machine as seen by <see cref="PublicIPAddressServiceUrl"/>; empty when it cannot be found.
        /// </summary>
        public static string GetPublicIPAddress()
        {
            if (string.IsNullOrEmpty(PublicIPAddressServiceUrl))
            {
                return string.Empty;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(PublicIPAddressServiceUrl);
                request.Timeout = 5000;
                using (WebResponse response = request.GetResponse())
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    string text = reader.ReadToEnd().Trim();
                    IPAddress address;
                    return IPAddress.TryParse(text, out address) ? address.ToString() : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
