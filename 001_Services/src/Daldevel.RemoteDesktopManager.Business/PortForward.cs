using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// An SSH port forward.
	/// </summary>
	[Serializable]
	public class PortForward
	{
		/// <summary>
		/// Direction of the forward.
		/// </summary>
		public PortForwardMode Mode { get; set; }

		/// <summary>
		/// Source host.
		/// </summary>
		public string Source { get; set; }

		/// <summary>
		/// Source port.
		/// </summary>
		public int SourcePort { get; set; }

		/// <summary>
		/// Destination host.
		/// </summary>
		public string Destination { get; set; }

		/// <summary>
		/// Destination port.
		/// </summary>
		public int DestinationPort { get; set; }

		/// <summary>
		/// The forward as PuTTY lists it: "[source:]port:destination:port", or "[source:]port" for a dynamic one.
		/// </summary>
		public override string ToString()
		{
			string source = string.IsNullOrEmpty(this.Source) ? this.SourcePort.ToString() : string.Concat(this.Source, ":", this.SourcePort.ToString());
			if (this.Mode == PortForwardMode.Dynamic)
			{
				return source;
			}
			return string.Concat(source, ":", this.Destination, ":", this.DestinationPort.ToString());
		}
	}
}
