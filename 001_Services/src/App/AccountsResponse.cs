namespace App
{
	/// <summary>
	/// The Password Manager Pro answer giving the accounts of a resource.
	/// </summary>
	public class AccountsResponse : PMProResponse<AccountsDetails>
	{
	}
}
