namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Answer of the online service to a login.
	/// </summary>
	public enum RDMOLoginResult
	{
		/// <summary>Success.</summary>
		Success = 0,

		/// <summary>Ok (the same answer as <see cref="Success"/>).</summary>
		Ok = Success,

		/// <summary>Logged on, the subscription is in its grace period (the same answer as <see cref="Expired"/>).</summary>
		InGracePeriod = Expired,

		/// <summary>Login error.</summary>
		LoginError = 3,

		/// <summary>Invalid information.</summary>
		InvalidInformation = 4,

		/// <summary>User not found.</summary>
		UserNotFound = 5,

		/// <summary>Not found.</summary>
		NotFound = 6,

		/// <summary>Incorrect url.</summary>
		IncorrectUrl = 7,

		/// <summary>No instance.</summary>
		NoInstance = 8,

		/// <summary>Forbidden.</summary>
		Forbidden = 9,

		/// <summary>Locked out.</summary>
		LockedOut = 10,

		/// <summary>User is locked.</summary>
		UserIsLocked = 11,

		/// <summary>User is blocked.</summary>
		UserIsBlocked = 12,

		/// <summary>Disabled user.</summary>
		DisabledUser = 13,

		/// <summary>Not active user.</summary>
		NotActiveUser = 14,

		/// <summary>Not approved.</summary>
		NotApproved = 15,

		/// <summary>User is not approved.</summary>
		UserIsNotApproved = 16,

		/// <summary>Data source disabled.</summary>
		DataSourceDisabled = 17,

		/// <summary>Expired.</summary>
		Expired = 18,

		/// <summary>Subscription expired.</summary>
		SubscriptionExpired = 19,

		/// <summary>Subscription not found.</summary>
		SubscriptionNotFound = 20,

		/// <summary>Invalid subscription.</summary>
		InvalidSubscription = 21,

		/// <summary>Max license users exceeded.</summary>
		MaxLicenseUsersExceeded = 22,

		/// <summary>Rdm online license invalid.</summary>
		RdmOnlineLicenseInvalid = 23,

		/// <summary>Logged on, the subscription is expired and in its grace period.</summary>
		SuccessInGracePeriod = Expired,

		/// <summary>The data source is disabled.</summary>
		ConnectionFailed = DataSourceDisabled,

		/// <summary>Too many users for the subscription.</summary>
		TooManyUsers = MaxLicenseUsersExceeded,

		/// <summary>The user is inactive.</summary>
		UserIsInactive = DisabledUser,

		/// <summary>The user is not approved.</summary>
		UserNotApproved = NotApproved,

		/// <summary>The data source is deleted.</summary>
		DeletedDataSource = SubscriptionNotFound
	}
}
