namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// An entry as the online service stores it: its serialized (encrypted) data, meta data and security group.
	/// </summary>
	[Serializable]
	public class RDMOConnectionInfo
	{
		/// <summary>Gets or sets the identifier of the entry.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the entry, serialized and encrypted by the security provider.</summary>
		public string Data { get; set; }

		/// <summary>Gets or sets the meta data of the entry.</summary>
		public ConnectionMetaData MetaData { get; set; }

		/// <summary>Gets or sets the security group of the entry.</summary>
		public Guid SecurityGroup { get; set; }

		/// <summary>
		/// Converts the entry to the form the data sources load.
		/// </summary>
		/// <returns>The entry.</returns>
		public ConnectionInfoEntity ToConnectionInfoEntity()
		{
			return new ConnectionInfoEntity
			{
				ID = this.ID,
				Data = this.Data,
				MetaData = this.MetaData,
				SecurityGroup = this.SecurityGroup
			};
		}
	}
}
