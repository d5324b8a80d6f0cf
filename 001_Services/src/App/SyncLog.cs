using System;
using System.Text;

namespace App
{
	/// <summary>
	/// Log of the changes a synchronization job applied.
	/// </summary>
	public class SyncLog
	{
		private readonly StringBuilder builder = new StringBuilder();

		/// <summary>
		/// Adds a line to the log.
		/// </summary>
		public void Append(string message)
		{
			lock (builder)
			{
				builder.AppendLine(string.Format("{0:u} {1}", DateTime.Now, message));
			}
		}

		/// <summary>
		/// Text of the log.
		/// </summary>
		public string LogExecution
		{
			get
			{
				lock (builder)
				{
					return builder.ToString();
				}
			}
		}
	}
}
