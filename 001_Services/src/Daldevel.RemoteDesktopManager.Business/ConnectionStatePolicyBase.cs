using System;
using App;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Store of the states of the entries of a data source (who has a session opened, since when).
	/// The defaults keep no state.
	/// </summary>
	public abstract class ConnectionStatePolicyBase
	{
		/// <summary>
		/// Data source the store belongs to.
		/// </summary>
		public DataSourceBase Parent { get; set; }

		/// <summary>
		/// Whether the states can be read and written now: the store belongs to a data source that is online
		/// and, for the current data source, whose settings allow entry states.
		/// </summary>
		public virtual bool Enable
		{
			get
			{
				if (!LoggingEnabled)
				{
					return false;
				}
				if (Parent != DataSourceManager.CurrentDataSource)
				{
					return true;
				}
				var settings = DataSourceManager.CurrentSettings;
				return settings == null || settings.AllowConnectionStates;
			}
		}

		/// <summary>
		/// Whether the store may reach its data source: it has one and it is not offline.
		/// </summary>
		protected bool LoggingEnabled
		{
			get { return Parent != null && !Parent.IsOffline; }
		}

		/// <summary>Whether the store is kept with a portable data source.</summary>
		public virtual bool IsPortable => false;
		/// <summary>Whether the store is local to this computer.</summary>
		public virtual bool IsLocal => false;
		/// <summary>Whether sessions can be marked as closed.</summary>
		public virtual bool SupportsMarkAsClosed => false;
		/// <summary>Whether the user may read the handbooks.</summary>
		public virtual bool CanReadHandbook => false;
		/// <summary>Whether the user may edit the handbooks.</summary>
		public virtual bool CanEditHandbook => false;

		/// <summary>States of the entries.</summary>
		public virtual ConnectionStateInformation[] GetConnectionStates()
		{
			return new ConnectionStateInformation[0];
		}

		/// <summary>States of the entries.</summary>
		public virtual ConnectionStateInformation[] GetConnectionStateList()
		{
			return GetConnectionStates();
		}

		/// <summary>Detail of a state.</summary>
		public virtual ConnectionStateInformationDetail GetConnectionState(string id, bool includeClosed)
		{
			return null;
		}

		/// <summary>Detail of a state.</summary>
		public virtual ConnectionStateInformationDetail GetConnectionStateDetail(string id, bool includeClosed)
		{
			return GetConnectionState(id, includeClosed);
		}

		/// <summary>Detail of a state.</summary>
		public virtual ConnectionStateInformationDetail GetConnectionStateDetailById(string id)
		{
			return GetConnectionStateDetail(id, false);
		}

		/// <summary>Detail of the state of an entry, null when it has none or the store is not enabled.</summary>
		public ConnectionStateInformationDetail GetStateDetail(string id, bool includeClosed)
		{
			if (!Enable)
			{
				return null;
			}
			return GetConnectionStateDetail(id, includeClosed);
		}

		/// <summary>Detail of the check-out of an entry, null when the entry is not checked out.</summary>
		public ConnectionStateInformationDetail GetCurrentCheckOut(string id, bool includeClosed)
		{
			var detail = GetStateDetail(id, includeClosed);
			return detail != null && detail.State == ConnectionStateType.CheckOut ? detail : null;
		}

		/// <summary>Detail of a concurrent session.</summary>
		public virtual ConnectionStateInformationDetail GetConcurrentConnectionState(string sessionId)
		{
			return GetConnectionStateDetailById(sessionId);
		}

		/// <summary>Records a state of an entry.</summary>
		public virtual bool AddConnectionState(Connection connection, string state, DateTime? expirationDate)
		{
			return false;
		}

		/// <summary>Records that a user opened an entry.</summary>
		public virtual bool SetConnectionStateAt(Connection connection, string userName, DateTime? creationDate)
		{
			return AddConnectionState(connection, userName, creationDate);
		}

		/// <summary>Whether a state may be changed.</summary>
		public virtual bool CanSetConnectionState(Guid connectionStateId)
		{
			return false;
		}

		/// <summary>Removes a state.</summary>
		public virtual bool ClearConnectionState(Guid connectionStateId)
		{
			return false;
		}

		/// <summary>Closes a session state.</summary>
		public virtual bool CloseConnectionState(Guid sessionId)
		{
			return ClearConnectionState(sessionId);
		}

		/// <summary>Resets a session state.</summary>
		public virtual bool ResetConnectionState(Guid sessionId)
		{
			return ClearConnectionState(sessionId);
		}

		/// <summary>Marks a session as connected.</summary>
		public virtual bool SetConnectionStateConnected(Guid sessionId)
		{
			return false;
		}

		/// <summary>Marks a session as disconnected.</summary>
		public virtual bool SetConnectionStateDisconnected(Guid sessionId)
		{
			return false;
		}

		/// <summary>Marks the session of an entry as closed.</summary>
		public virtual bool MarkConnectionClosed(Connection connection)
		{
			return false;
		}

		/// <summary>Marks a session as closed.</summary>
		public virtual bool MarkConnectionClosedById(Guid connectionStateId)
		{
			return ClearConnectionState(connectionStateId);
		}

		/// <summary>Marks a running session as closed.</summary>
		public virtual bool MarkRunningAsClosed(Guid connectionStateId)
		{
			return MarkConnectionClosedById(connectionStateId);
		}

		/// <summary>Records the last use of an entry.</summary>
		public virtual bool UpdateConnectionLastUseDate(Connection connection)
		{
			return false;
		}
	}
}
