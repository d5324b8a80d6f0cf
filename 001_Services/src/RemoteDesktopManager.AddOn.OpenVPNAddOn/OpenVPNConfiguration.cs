using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
	/// <summary>
	/// Settings of an OpenVPN connection, kept as XML in the entry.
	/// </summary>
	[Serializable]
	public class OpenVPNConfiguration
	{
		/// <summary>
		/// Name of the configuration (its first server).
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Configuration file written for OpenVPN.
		/// </summary>
		public string ConfigFile { get; set; }

		/// <summary>
		/// True when the connection status window is hidden.
		/// </summary>
		public bool HideConnectStatus { get; set; }

		/// <summary>
		/// Remotes (servers).
		/// </summary>
		public List<OpenVPNConnection> HostConfigurations { get; set; } = new List<OpenVPNConnection>();

		/// <summary>
		/// Other lines of the configuration.
		/// </summary>
		public List<string> AdditionalParameters { get; set; } = new List<string>();

		/// <summary>
		/// Protocol (udp, tcp-client...).
		/// </summary>
		public string Protocol { get; set; }

		/// <summary>
		/// Device (tun, tap).
		/// </summary>
		public string Device { get; set; }

		/// <summary>
		/// Device node.
		/// </summary>
		public string DeviceNode { get; set; }

		/// <summary>
		/// Local port.
		/// </summary>
		public int LocalPort { get; set; }

		/// <summary>
		/// True when no local port is bound.
		/// </summary>
		public bool NoBind { get; set; }

		/// <summary>
		/// True when the server may change address.
		/// </summary>
		public bool AllowFloat { get; set; }

		/// <summary>
		/// Seconds between connection attempts.
		/// </summary>
		public int ConnectRetry { get; set; }

		/// <summary>
		/// Connection attempts.
		/// </summary>
		public int ConnectRetryMax { get; set; }

		/// <summary>
		/// True when the remotes are tried in random order.
		/// </summary>
		public bool RemoteRandom { get; set; }

		/// <summary>
		/// Seconds spent resolving the host names.
		/// </summary>
		public string ResolveRetry { get; set; }

		/// <summary>
		/// True when keys are kept across restarts.
		/// </summary>
		public bool PersistKey { get; set; }

		/// <summary>
		/// True when the device is kept across restarts.
		/// </summary>
		public bool PersistTun { get; set; }

		/// <summary>
		/// True when LZO compression is used.
		/// </summary>
		public bool CompLZO { get; set; }

		/// <summary>
		/// Cipher.
		/// </summary>
		public string Cipher { get; set; }

		/// <summary>
		/// Verbosity of the log.
		/// </summary>
		public int Verb { get; set; }

		/// <summary>
		/// Repeated messages kept.
		/// </summary>
		public int Mute { get; set; }

		/// <summary>
		/// True when replay warnings are silenced.
		/// </summary>
		public bool MuteReplayWarnings { get; set; }

		/// <summary>
		/// True when the server is told of the exit.
		/// </summary>
		public bool ExplicitExitNotify { get; set; }

		/// <summary>
		/// True when the server certificate type is checked.
		/// </summary>
		public bool NSCertType { get; set; }

		/// <summary>
		/// Http proxy host.
		/// </summary>
		public string HttpProxy { get; set; }

		/// <summary>
		/// Http proxy port.
		/// </summary>
		public string HttpProxyPort { get; set; }

		/// <summary>
		/// True when the http proxy is retried.
		/// </summary>
		public bool HttpProxyRetry { get; set; }

		/// <summary>
		/// Http proxy timeout (seconds).
		/// </summary>
		public int HttpProxyTimeout { get; set; }

		/// <summary>
		/// Socks proxy host.
		/// </summary>
		public string SocksProxy { get; set; }

		/// <summary>
		/// Socks proxy port.
		/// </summary>
		public string SocksProxyPort { get; set; }

		/// <summary>
		/// True when the socks proxy is retried.
		/// </summary>
		public bool SocksProxyRetry { get; set; }

		/// <summary>
		/// True when a user name and password are sent.
		/// </summary>
		public bool AuthUserPass { get; set; }

		/// <summary>
		/// What to do when the authentication fails.
		/// </summary>
		public string AuthRetry { get; set; }

		/// <summary>
		/// True when the credentials are kept in the configuration.
		/// </summary>
		public bool AuthStoreCredentials { get; set; }

		/// <summary>
		/// User name sent.
		/// </summary>
		public string AuthUserName { get; set; }

		/// <summary>
		/// Password sent, encrypted.
		/// </summary>
		public string AuthPasswordEncrypted { get; set; }

		/// <summary>
		/// Pass phrase of the key, encrypted.
		/// </summary>
		public string KeyPasswordEncrypted { get; set; }

		/// <summary>
		/// Seconds to wait for OpenVPN to ask for the credentials.
		/// </summary>
		public int SendCredentialsTimeout { get; set; } = 30;

		/// <summary>
		/// Name of the certificate authority file.
		/// </summary>
		public string CAFileName { get; set; }

		/// <summary>
		/// Certificate authority file.
		/// </summary>
		public byte[] CAFileData { get; set; }

		/// <summary>
		/// Name of the certificate file.
		/// </summary>
		public string CertFileName { get; set; }

		/// <summary>
		/// Certificate file.
		/// </summary>
		public byte[] CertFileData { get; set; }

		/// <summary>
		/// Name of the key file.
		/// </summary>
		public string KeyFileName { get; set; }

		/// <summary>
		/// Key file.
		/// </summary>
		public byte[] KeyFileData { get; set; }

		/// <summary>
		/// True when a PKCS #12 file holds the certificate and key.
		/// </summary>
		public bool UsePKCS12 { get; set; }

		/// <summary>
		/// Name of the PKCS #12 file.
		/// </summary>
		public string PKCS12FileName { get; set; }

		/// <summary>
		/// PKCS #12 file.
		/// </summary>
		public byte[] PKCS12FileData { get; set; }

		/// <summary>
		/// Name of the TLS key file.
		/// </summary>
		public string TLSKey { get; set; }

		/// <summary>
		/// TLS key file.
		/// </summary>
		public byte[] TLSKeyFile { get; set; }

		/// <summary>
		/// TLS key direction (0, 1; 2: none given).
		/// </summary>
		public int TLSType { get; set; }

		/// <summary>
		/// Reads the settings from their XML (default settings when there is none).
		/// </summary>
		public static OpenVPNConfiguration FromXml(string xml)
		{
			if (string.IsNullOrWhiteSpace(xml))
			{
				return new OpenVPNConfiguration();
			}
			XmlSerializer serializer = new XmlSerializer(typeof(OpenVPNConfiguration));
			using (StringReader reader = new StringReader(xml))
			{
				return (OpenVPNConfiguration)serializer.Deserialize(reader) ?? new OpenVPNConfiguration();
			}
		}

		/// <summary>
		/// The settings as XML.
		/// </summary>
		public string ToXml()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(OpenVPNConfiguration));
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}
	}
}
