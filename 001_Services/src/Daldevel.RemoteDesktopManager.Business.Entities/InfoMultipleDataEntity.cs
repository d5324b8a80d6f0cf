using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Result of a server call returning several values.
	/// </summary>
	[Serializable]
	public class InfoMultipleDataEntity<T> : BaseResultEntity
	{
		/// <summary>
		/// Values returned.
		/// </summary>
		public T[] Data { get; set; }
	}
}
