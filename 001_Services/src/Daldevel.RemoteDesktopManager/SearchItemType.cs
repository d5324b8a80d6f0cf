namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The entry field a criterion of a saved search looks at.
	/// </summary>
	public enum SearchItemType
	{
		Name = 0,
		Group = 1,
		Host = 2,
		Description = 3,
		UserName = 4,
		Domain = 5,
		Url = 6,
		ConnectionType = 7,
		ConnectionSubType = 8,
		Status = 9,
		StatusMessage = 10,
		CreatedBy = 11,
		UpdatedBy = 12,
		ID = 13,
		TemplateName = 14,
		SecurityGroup = 15,
		ImageName = 16,
		Keywords = 17
	}
}
