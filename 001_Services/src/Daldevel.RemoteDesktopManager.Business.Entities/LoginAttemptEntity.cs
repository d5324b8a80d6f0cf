namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// An attempt to log on the server.
	/// </summary>
	[Serializable]
	public class LoginAttemptEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the user name given.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string IPAddress { get; set; }

		/// <summary>Gets or sets whether it succeeded.</summary>
		public bool Succeeded { get; set; }

		/// <summary>Gets or sets the reason of a failure.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets when it happened.</summary>
		public DateTime AttemptDate { get; set; }
	}
}
