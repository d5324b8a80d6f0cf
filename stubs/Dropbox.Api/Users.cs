// Stands in for the Dropbox.Api SDK's account routes (Dropbox.Api.Users, not served): users/get_current_account.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Dropbox.Api.Users
{
    /// <summary>
    /// The account calls of <see cref="DropboxClient"/>.
    /// </summary>
    public class UsersUserRoutes
    {
        private readonly DropboxClient client;

        internal UsersUserRoutes(DropboxClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The account the token belongs to.
        /// </summary>
        public async Task<FullAccount> GetCurrentAccountAsync()
        {
            JToken json = await this.client.RpcAsync<object>("users/get_current_account", null, j => j).ConfigureAwait(false);
            return new FullAccount
            {
                AccountId = (string)json["account_id"],
                Email = (string)json["email"],
                DisplayName = json["name"] == null ? null : (string)json["name"]["display_name"]
            };
        }
    }

    /// <summary>
    /// A Dropbox account.
    /// </summary>
    public class FullAccount
    {
        /// <summary>Account identifier.</summary>
        public string AccountId { get; internal set; }

        /// <summary>E-mail address.</summary>
        public string Email { get; internal set; }

        /// <summary>Name shown.</summary>
        public string DisplayName { get; internal set; }
    }
}
