namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// Who logs on: the platform, the device id and name, and whether the device is trusted.
	/// </summary>
	public sealed class ClientInfo
	{
		/// <summary>Initializes a new instance of the <see cref="ClientInfo"/> class.</summary>
		public ClientInfo(Platform platform, string id, string description, bool trustThisDevice)
		{
			this.Platform = platform;
			this.Id = id;
			this.Description = description;
			this.TrustThisDevice = trustThisDevice;
		}

		/// <summary>Gets the platform.</summary>
		public Platform Platform { get; private set; }

		/// <summary>Gets the device id.</summary>
		public string Id { get; private set; }

		/// <summary>Gets the device name.</summary>
		public string Description { get; private set; }

		/// <summary>Gets a value indicating whether the device is trusted (no second factor next time).</summary>
		public bool TrustThisDevice { get; private set; }
	}
}
