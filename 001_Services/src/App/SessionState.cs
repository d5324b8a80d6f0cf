namespace App
{
	/// <summary>
	/// Whether an entry may be opened, as decided by the session manager.
	/// </summary>
	public sealed class SessionState
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SessionState"/> class.
		/// </summary>
		/// <param name="isResolved">Whether the session manager decided.</param>
		/// <param name="isAllowed">Whether the entry may be opened.</param>
		public SessionState(bool isResolved, bool isAllowed)
		{
			this.IsResolved = isResolved;
			this.IsAllowed = isAllowed;
		}

		/// <summary>Gets a value indicating whether the session manager decided.</summary>
		public bool IsResolved { get; private set; }

		/// <summary>Gets a value indicating whether the entry may be opened.</summary>
		public bool IsAllowed { get; private set; }
	}
}
