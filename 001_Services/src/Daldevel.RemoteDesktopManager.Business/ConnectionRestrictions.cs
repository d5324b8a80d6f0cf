using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// What the status of an entry allows: the built-in statuses (disabled, expired, locked, warning,
	/// information, deleted) are kept by name in <see cref="Connection.Status"/>; other values are custom statuses.
	/// </summary>
	public static class ConnectionRestrictions
	{
		/// <summary>Status of an entry that can't be opened.</summary>
		public const string Disabled = "Disabled";

		/// <summary>Status of an entry past its expiration date.</summary>
		public const string Expired = "Expired";

		/// <summary>Status of an entry locked by a user.</summary>
		public const string Locked = "Locked";

		/// <summary>Status of an entry opened only after a warning.</summary>
		public const string Warning = "Warning";

		/// <summary>Status of an entry whose message is shown before it opens.</summary>
		public const string Information = "Information";

		/// <summary>Status of an entry marked as deleted.</summary>
		public const string Deleted = "Deleted";

		/// <summary>
		/// True when the entry can't be opened.
		/// </summary>
		public static bool IsDisabled(Connection connection)
		{
			return Is(connection, Disabled) || Is(connection, Deleted);
		}

		/// <summary>
		/// True when the entry is marked as expired.
		/// </summary>
		public static bool IsExpired(Connection connection)
		{
			return Is(connection, Expired) || connection != null && IsSameStatus(connection.Status, global::App.StringTable.DecodeString(877973));
		}

		/// <summary>
		/// True when the entry is locked.
		/// </summary>
		public static bool IsLocked(Connection connection)
		{
			return Is(connection, Locked);
		}

		/// <summary>
		/// True when the entry is locked for the given user: locked by another user, and the user isn't an administrator.
		/// </summary>
		public static bool IsLocked(Connection connection, string userId, bool isAdministrator)
		{
			if (!IsLocked(connection) || isAdministrator)
			{
				return false;
			}
			return string.IsNullOrEmpty(connection.StatusLockedBy) || !string.Equals(connection.StatusLockedBy, userId, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True when the entry opens only after a warning.
		/// </summary>
		public static bool IsWarning(Connection connection)
		{
			return Is(connection, Warning);
		}

		/// <summary>
		/// True when the message of the entry is shown before it opens.
		/// </summary>
		public static bool IsInformational(Connection connection)
		{
			return Is(connection, Information);
		}

		/// <summary>
		/// True when an entry found expired is to be marked as deleted: it has no status of its own.
		/// </summary>
		public static bool ShouldMarkDeleted(Connection connection)
		{
			return connection != null && !connection.IsTemplate && string.IsNullOrEmpty(connection.Status);
		}

		/// <summary>
		/// True when an entry found expired is to be marked as expired: it has no status of its own.
		/// </summary>
		public static bool ShouldMarkExpired(Connection connection)
		{
			return connection != null && string.IsNullOrEmpty(connection.Status);
		}

		/// <summary>
		/// Text of a status, as shown to the user.
		/// </summary>
		public static string GetStatusAsString(string status)
		{
			return string.IsNullOrEmpty(status) ? string.Empty : status;
		}

		/// <summary>
		/// Name of a status, as shown to the user.
		/// </summary>
		public static string GetStatusDisplayName(string statusId)
		{
			return GetStatusAsString(statusId);
		}

		/// <summary>
		/// Name of a custom status, as shown to the user.
		/// </summary>
		public static string GetStatusDisplayName(Guid statusId)
		{
			return statusId.ToString();
		}

		/// <summary>
		/// How a status change acts on the entry: a locked entry is read-only and keeps its locker.
		/// </summary>
		public static ConnectionStatusBehavior GetStatusBehavior(Connection connection)
		{
			return IsLocked(connection) ? ConnectionStatusBehavior.ReadOnlyWithLocker : ConnectionStatusBehavior.Default;
		}

		/// <summary>
		/// A name or status text without surrounding blanks (empty for none).
		/// </summary>
		public static string NormalizeText(string text)
		{
			return text == null ? string.Empty : text.Trim();
		}

		/// <summary>
		/// True when the text can name an entry: not empty and without control characters.
		/// </summary>
		public static bool IsValidName(string text)
		{
			string name = NormalizeText(text);
			if (name.Length == 0)
			{
				return false;
			}

			foreach (char c in name)
			{
				if (char.IsControl(c))
				{
					return false;
				}
			}

			return true;
		}

		private static bool Is(Connection connection, string status)
		{
			return connection != null && IsSameStatus(connection.Status, status);
		}

		private static bool IsSameStatus(string value, string status)
		{
			return !string.IsNullOrEmpty(value) && string.Equals(value, status, StringComparison.OrdinalIgnoreCase);
		}
	}
}
