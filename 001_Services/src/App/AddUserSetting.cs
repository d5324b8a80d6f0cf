namespace App
{
	/// <summary>
	/// SQL that adds a roaming setting of the current user.
	/// </summary>
	public static class AddUserSetting
	{
		/// <summary>
		/// The statement. Parameters: pPropertyName, pSectionName, pUserInfoId, pContextId, pSecurity, pUserSettingType.
		/// </summary>
		public const string Query = "INSERT INTO UserSetting (UserInfoID, ContextID, SectionName, PropertyName, SecurityLevel, UserSettingType) VALUES (@pUserInfoId, @pContextId, @pSectionName, @pPropertyName, @pSecurity, @pUserSettingType)";
	}
}
