namespace App
{
	/// <summary>
	/// The answer to the support e-mail prompt.
	/// </summary>
	public sealed class SupportEmailDialogResult
	{
		/// <summary>Whether the user cancelled.</summary>
		public bool Canceled { get; set; }

		/// <summary>The details of the message.</summary>
		public SupportInfo EmailInfo { get; set; }

		/// <summary>Whether to send the diagnostic report.</summary>
		public bool SendDiagnostic { get; set; }

		/// <summary>Whether to send the data source information.</summary>
		public bool SendDataSourceInfo { get; set; }
	}
}
