namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Summary of a user, for lists.
	/// </summary>
	public interface IUserSummary
	{
		/// <summary>Gets the identifier.</summary>
		Guid ID { get; }

		/// <summary>Gets the login name.</summary>
		string Name { get; }

		/// <summary>Gets the full name.</summary>
		string FullName { get; }

		/// <summary>Gets the e-mail.</summary>
		string Email { get; }

		/// <summary>Gets a value indicating whether the user is an administrator.</summary>
		bool IsAdministrator { get; }

		/// <summary>Gets a value indicating whether the user is enabled.</summary>
		bool IsEnabled { get; }
	}
}
