using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The TLS Certificate session tool.
	/// </summary>
	public sealed class TlsCertificateToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public TlsCertificateToolHandler()
			: base(SessionToolConnectionType.Macro, "OpenSslCertificate", "TLS Certificate")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("openssl", c => "s_client -connect " + c.Host + ":" + (c.HostPort > 0 ? c.HostPort : 443) + " -showcerts");
		}
	}
}
