namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;

	/// <summary>
	/// Result of a save on the server.
	/// </summary>
	[Serializable]
	public class SaveInfoEntity : BaseResultEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SaveInfoEntity"/> class.
		/// </summary>
		public SaveInfoEntity()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SaveInfoEntity"/> class with an outcome.
		/// </summary>
		/// <param name="result">The outcome.</param>
		public SaveInfoEntity(SaveResult result)
		{
			this.Result = result;
		}
	}
}
