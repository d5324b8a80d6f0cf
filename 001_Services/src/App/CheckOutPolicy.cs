namespace App
{
	using System;
	using System.Linq;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// Check-out of entries: an entry checked out by a user can't be opened by the others until it is checked in.
	/// The states come from the state store of the current data source.
	/// </summary>
	public static class CheckOutPolicy
	{
		/// <summary>
		/// The states read last.
		/// </summary>
		private static ConnectionStateInformation[] items;

		/// <summary>
		/// Gets the states read last (null until read).
		/// </summary>
		public static ConnectionStateInformation[] Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Reads the states again from the current data source.
		/// </summary>
		public static void RefreshStates()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || dataSource.State == null || !dataSource.State.Enable)
			{
				items = null;
				return;
			}

			items = dataSource.State.GetConnectionStateList();
		}

		/// <summary>
		/// Tells whether check-out is used for an entry.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when it is.</returns>
		public static bool IsCheckOutEnabled(Connection connection)
		{
			return connection != null && connection.Security != null && connection.Security.CheckOutMode != CheckOutMode.Default;
		}

		/// <summary>
		/// Tells whether an entry must be checked out to be opened.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when it must.</returns>
		public static bool IsCheckOutRequired(Connection connection)
		{
			return IsCheckOutEnabled(connection);
		}

		/// <summary>
		/// Tells whether an entry can be opened without a check-out made beforehand: entries without check-out, and
		/// entries checked out automatically when they are opened.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when it can.</returns>
		public static bool CanOpenWithoutCheckOut(Connection connection)
		{
			return !IsCheckOutEnabled(connection) || connection.Security.CheckOutMode == CheckOutMode.AUTO;
		}

		/// <summary>
		/// Tells whether entries can be checked out or in now: not while offline, and only with a state store.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when they can.</returns>
		public static bool CanCheckInOut(Connection connection)
		{
			if (connection == null || ConnectionEventLog.IsRestricted)
			{
				return false;
			}

			var dataSource = ConnectionService2.CurrentDataSource;
			return dataSource != null && dataSource.State != null && dataSource.State.Enable;
		}

		/// <summary>
		/// Tells whether a state is a check-out made by another user.
		/// </summary>
		/// <param name="detail">The state of an entry.</param>
		/// <returns><c>true</c> when another user checked the entry out.</returns>
		public static bool IsCheckedOut(ConnectionStateInformationDetail detail)
		{
			if (detail == null || detail.State != ConnectionStateType.CheckOut)
			{
				return false;
			}

			if (detail.ExpirationDate.HasValue && detail.ExpirationDate.Value < DateTime.Now)
			{
				return false;
			}

			var me = CurrentUser2.UserInfoID;
			return !me.HasValue || detail.UserID != me.Value;
		}

		/// <summary>
		/// Tells whether the current user has an entry checked out.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when the user has.</returns>
		public static bool IsCheckedOut(Connection connection)
		{
			return connection != null && FindOwnCheckOuts().Any(state => state.ConnectionID == connection.ID);
		}

		/// <summary>
		/// Checks in every entry the current user has checked out.
		/// </summary>
		public static void CheckIn()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null || dataSource.State == null || !CanCheckInOutNow())
			{
				return;
			}

			foreach (var state in FindOwnCheckOuts())
			{
				dataSource.State.ResetConnectionState(state.ConnectionID);
			}

			RefreshStates();
		}

		/// <summary>
		/// Tells whether the state store can be written now.
		/// </summary>
		private static bool CanCheckInOutNow()
		{
			var dataSource = ConnectionService2.CurrentDataSource;
			return !ConnectionEventLog.IsRestricted && dataSource != null && dataSource.State != null && dataSource.State.Enable;
		}

		/// <summary>
		/// Gets the check-outs of the current user.
		/// </summary>
		private static ConnectionStateInformation[] FindOwnCheckOuts()
		{
			var me = CurrentUser2.UserInfoID;
			if (!me.HasValue)
			{
				return new ConnectionStateInformation[0];
			}

			if (items == null)
			{
				RefreshStates();
			}

			return (items ?? new ConnectionStateInformation[0])
				.Where(state => state != null && state.State == ConnectionStateType.CheckOut && state.UserID == me.Value)
				.ToArray();
		}
	}
}
