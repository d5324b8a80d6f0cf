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
		/// The forward as written on an ssh command line ("L 8080:host:80").
		/// </summary>
		public override string ToString()
		{
			string mode = this.Mode == PortForwardMode.Remote ? "R" : this.Mode == PortForwardMode.Dynamic ? "D" : "L";
			string source = string.IsNullOrEmpty(this.Source) ? this.SourcePort.ToString() : string.Concat(this.Source, ":", this.SourcePort.ToString());
			if (this.Mode == PortForwardMode.Dynamic)
			{
				return string.Concat(mode, " ", source);
			}
			return string.Concat(mode, " ", source, ":", this.Destination, ":", this.DestinationPort.ToString());
		}
	}
}
