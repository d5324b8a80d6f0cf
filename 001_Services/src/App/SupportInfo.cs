namespace App
{
	/// <summary>
	/// The details of a message to support.
	/// </summary>
	public sealed class SupportInfo
	{
		/// <summary>Name of the user.</summary>
		public string Name { get; set; }

		/// <summary>E-mail address of the user.</summary>
		public string Email { get; set; }

		/// <summary>Whether the e-mail address can't be changed.</summary>
		public bool LockedEmail { get; set; }

		/// <summary>Company of the user.</summary>
		public string CompanyName { get; set; }

		/// <summary>Subject of the message.</summary>
		public string Subject { get; set; }

		/// <summary>The message.</summary>
		public string Message { get; set; }
	}
}
