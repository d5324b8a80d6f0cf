namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Product of a subscription.
	/// </summary>
	public enum SubscriptionProductType
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Standard edition.</summary>
		STANDARD = 1,

		/// <summary>Professional edition.</summary>
		PROFESSIONAL = 2,

		/// <summary>Enterprise edition.</summary>
		ENTERPRISE = 3,

		/// <summary>Corporate.</summary>
		Corporate = 4,

		/// <summary>Education university.</summary>
		EducationUniversity = 5,

		/// <summary>Education district.</summary>
		EducationDistrict = 6,

		/// <summary>Education popular.</summary>
		EducationPopular = 7
	}
}
