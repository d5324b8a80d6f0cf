using System.Diagnostics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A session opened in an external client program, followed through that program's process.
	/// </summary>
	public class ProcessBackedConnection : OpenResult
	{
		private bool endLogged;

		/// <summary>
		/// Initializes a session for an entry and the process that shows it.
		/// </summary>
		public ProcessBackedConnection(Connection connection, Process process)
			: base(connection)
		{
			Process = process;
		}

		/// <summary>
		/// Gets whether the session has ended; a Remote Desktop client that ended on an error has its connect
		/// error written to the log.
		/// </summary>
		public override bool IsClosed
		{
			get
			{
				bool closed = base.IsClosed;
				if (closed && !endLogged && (ConnectionType == ConnectionType.RdpConnection || ConnectionType == ConnectionType.RemoteDesktop))
				{
					endLogged = true;
					try
					{
						if (Process.ExitCode != 0)
						{
							Logger.HandleError(Connection.Name + ": " + ConnectErrors.GetErrorMessage(Process.ExitCode), DebugLevel.Warning, false);
						}
					}
					catch (System.InvalidOperationException)
					{
					}
				}
				return closed;
			}
		}

		/// <summary>Gets whether the client program has ended.</summary>
		internal bool HasExited
		{
			get
			{
				if (Process == null)
				{
					return true;
				}
				try
				{
					return Process.HasExited;
				}
				catch (System.InvalidOperationException)
				{
					return true;
				}
			}
		}
	}
}
