/// <summary>
/// Security services, as offered to the add-ons (validation e-mails, two-factor requests) and by a server that
/// overrides the security of a data source (its users, roles and rights).
/// </summary>
public interface ISecurityFacade
{
}
