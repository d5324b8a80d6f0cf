using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// An opened session: its identifier, the entry it shows, when it opened and, when it runs in an
	/// external program, that program's process.
	/// </summary>
	public class OpenResult
	{
		private readonly DateTime openedAt = DateTime.Now;

		/// <summary>
		/// Initializes an opened session without an entry.
		/// </summary>
		public OpenResult()
			: this(null)
		{
		}

		/// <summary>
		/// Initializes the opened session of an entry.
		/// </summary>
		public OpenResult(Connection connection)
		{
			ID = Guid.NewGuid();
			Connection = connection;
			TerminateConnectionWhenProcessTerminate = true;
			DataSourceID = connection == null ? Guid.Empty : connection.DataSourceID;
		}

		/// <summary>Gets the identifier of the opened session (the connection log's result id).</summary>
		public Guid ID { get; private set; }

		/// <summary>Gets the entry the session shows.</summary>
		public Connection Connection { get; private set; }

		/// <summary>Gets the type of the entry.</summary>
		public ConnectionType ConnectionType
		{
			get { return Connection == null ? default(ConnectionType) : Connection.ConnectionType; }
		}

		/// <summary>Gets the sub type of the entry.</summary>
		public string ConnectionSubType
		{
			get { return Connection == null ? string.Empty : Connection.ConnectionSubType; }
		}

		/// <summary>Gets the data source the entry was opened from.</summary>
		public Guid DataSourceID { get; private set; }

		/// <summary>Gets or sets the process of the external program, when there is one.</summary>
		public Process Process { get; protected set; }

		/// <summary>Gets or sets whether the session ends when its process ends.</summary>
		public bool TerminateConnectionWhenProcessTerminate { get; set; }

		/// <summary>Gets whether the session is recorded.</summary>
		public virtual bool HasSessionRecording
		{
			get { return false; }
		}

		/// <summary>Gets the seconds the session has been (or was) open.</summary>
		public int ActiveTime
		{
			get
			{
				DateTime end = DateTime.Now;
				if (Process != null)
				{
					try
					{
						if (Process.HasExited)
						{
							end = Process.ExitTime;
						}
					}
					catch (InvalidOperationException)
					{
					}
				}
				return (int)Math.Max(0, (end - openedAt).TotalSeconds);
			}
		}

		/// <summary>Gets whether the session has ended (its program has exited).</summary>
		public virtual bool IsClosed
		{
			get
			{
				if (Process == null)
				{
					return false;
				}
				try
				{
					Process.Refresh();
					return Process.HasExited;
				}
				catch (InvalidOperationException)
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Brings the session forward. An external program is brought forward by the desktop itself; this
		/// refreshes the process state so a closed program is noticed.
		/// </summary>
		public virtual void Activate()
		{
			if (Process == null)
			{
				return;
			}
			try
			{
				Process.Refresh();
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// Closes the session: ends its client program (asking it to close its window first).
		/// </summary>
		public virtual void Close()
		{
			if (Process == null)
			{
				return;
			}
			try
			{
				Process.Refresh();
				if (Process.HasExited)
				{
					return;
				}
				if (!Process.CloseMainWindow() || !Process.WaitForExit(5000))
				{
					Process.Kill();
				}
			}
			catch (InvalidOperationException)
			{
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				Logger.Log("Unable to close the session's program: " + ex.Message);
			}
		}

		/// <summary>Brings the session's window forward.</summary>
		public void SetForegroundWindow()
		{
			Activate();
		}
	}
}
