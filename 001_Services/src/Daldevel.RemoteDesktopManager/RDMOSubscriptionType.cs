namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Subscription of an online (RDMO) account.
	/// </summary>
	public enum RDMOSubscriptionType
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Unlicensed.</summary>
		Unlicensed = 1,

		/// <summary>Pro.</summary>
		Pro = 2,

		/// <summary>Premium.</summary>
		Premium = 3,

		/// <summary>Enterprise.</summary>
		Enterprise = 4,

		/// <summary>Corporate.</summary>
		Corporate = 5,

		/// <summary>Education university.</summary>
		EducationUniversity = 6,

		/// <summary>Education district.</summary>
		EducationDistrict = 7,

		/// <summary>Education popular.</summary>
		EducationPopular = 8
	}
}
