using System;

namespace App
{
	/// <summary>
	/// A session and the VPN opened for it, as tracked until they close.
	/// </summary>
	public class ConnectionCloseArgs
	{
		/// <summary>
		/// Tracks a session and its VPN from now on.
		/// </summary>
		public ConnectionCloseArgs(OpenResult connectionResult, OpenResult2 vpnResult)
		{
			this.ConnectionResult = connectionResult;
			this.VpnResult = vpnResult;
			this.StartDate = DateTime.Now;
		}

		/// <summary>
		/// Opened session.
		/// </summary>
		public OpenResult ConnectionResult { get; private set; }

		/// <summary>
		/// VPN opened for the session.
		/// </summary>
		public OpenResult2 VpnResult { get; private set; }

		/// <summary>
		/// When the session was opened.
		/// </summary>
		public DateTime StartDate { get; private set; }
	}
}
