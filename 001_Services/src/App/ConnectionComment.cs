namespace App
{
	/// <summary>
	/// The comment a user gives when a protected value of an entry is used, written to the connection log.
	/// </summary>
	public class ConnectionComment
	{
		/// <summary>Gets or sets the comment.</summary>
		public string Comment { get; set; }
	}
}
