using System;
using System.Windows.Forms;

namespace App
{
	/// <summary>
	/// Asks the user whether to trust a server certificate that couldn't be verified.
	/// </summary>
	public class CertificateTrustPanel
	{
		private static readonly CertificateTrustPanel shared = new CertificateTrustPanel();

		/// <summary>
		/// The panel shared by the application.
		/// </summary>
		public static CertificateTrustPanel SharedCertificateTrustPanel
		{
			get { return shared; }
		}

		/// <summary>
		/// Text of the answer that refuses the certificate.
		/// </summary>
		public string AlternateButtonTitle { get; set; }

		/// <summary>
		/// Asks the question; 1 when the user trusts the certificate, 0 otherwise.
		/// </summary>
		/// <param name="trust">Handle of the trust object holding the certificate.</param>
		/// <param name="message">Question shown to the user.</param>
		public int RunModal(IntPtr trust, string message)
		{
			string refuse = string.IsNullOrEmpty(this.AlternateButtonTitle) ? LabelSource.butCancel : this.AlternateButtonTitle;
			return Diagnostics2.Dialogs.AskQuestion(message, LabelSource.butContinue, refuse) == DialogResult.OK ? 1 : 0;
		}
	}
}
