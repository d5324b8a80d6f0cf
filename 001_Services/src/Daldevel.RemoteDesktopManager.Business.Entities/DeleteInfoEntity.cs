namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Result of a delete on the server.
	/// </summary>
	[Serializable]
	public class DeleteInfoEntity : BaseResultEntity
	{
	}
}
