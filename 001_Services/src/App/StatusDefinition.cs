using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// A status that can be set on entries.
	/// </summary>
	public sealed class StatusDefinition
	{
		/// <summary>ID of the status.</summary>
		public string ID { get; set; }

		/// <summary>What the status does to the entries.</summary>
		public ConnectionStatusBehavior Behavior { get; set; }
	}
}
