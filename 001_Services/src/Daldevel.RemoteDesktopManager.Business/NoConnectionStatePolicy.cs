namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// State store of a data source that keeps no entry states: states are never enabled.
	/// </summary>
	public sealed class NoConnectionStatePolicy : ConnectionStatePolicyBase
	{
		/// <summary>
		/// A data source without a state store never tracks states.
		/// </summary>
		public override bool Enable
		{
			get { return false; }
		}
	}
}
