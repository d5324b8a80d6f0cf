using System;

namespace App
{
	/// <summary>
	/// Provides data for the <see cref="ConnectionTypeBootstrap.ConnectionTypeChanged">ConnectionTypeChanged</see> event.
	/// </summary>
	public sealed class ConnectionTypeEventArgs : EventArgs
	{
		private readonly IConnectionType connectionType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionTypeEventArgs"/> class
		/// with the specified connection type.
		/// </summary>
		/// <param name="connectionType">The connection type.</param>
		public ConnectionTypeEventArgs(IConnectionType connectionType)
		{
			// The value is stored as given; null is not rejected, so handlers may receive a null
			// ConnectionType.
			this.connectionType = connectionType;
		}

		/// <summary>
		/// Gets the connection type.
		/// </summary>
		public IConnectionType ConnectionType
		{
			get { return connectionType; }
		}
	}
}
