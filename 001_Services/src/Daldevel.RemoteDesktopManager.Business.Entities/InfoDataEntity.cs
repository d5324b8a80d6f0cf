using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Result of a server call returning one value.
	/// </summary>
	[Serializable]
	public class InfoDataEntity<T> : BaseResultEntity
	{
		/// <summary>
		/// Value returned.
		/// </summary>
		public T Data { get; set; }
	}
}
