namespace App
{
	/// <summary>
	/// The Password Manager Pro answer giving the resources the token's user can see.
	/// </summary>
	public class ResourcesResponse : PMProResponse<ResourceEntry[]>
	{
	}
}
