using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A session opened in an external client program, followed through that program's process.
	/// </summary>
	public class ProcessBackedConnection : OpenResult
	{
		/// <summary>
		/// Initializes a session for an entry and the process that shows it.
		/// </summary>
		public ProcessBackedConnection(Connection connection, Process process)
			: base(connection)
		{
			Process = process;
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
