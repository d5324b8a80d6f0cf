using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using App;
using Newtonsoft.Json.Linq;

namespace Daldevel.PasswordBoxManagement
{
	/// <summary>
	/// A PasswordBox vault: logs a member on to the PasswordBox service and holds the items (assets) of the
	/// member. The service's address is fixed; the program's proxy option applies.
	/// </summary>
	public class Vault
	{
		/// <summary>The address of the PasswordBox service's API.</summary>
		public const string ServiceUrl = "http://api0.passwordbox.com/api/0/";

		private const string SessionCookie = "_pwdbox_session";

		private Vault(Session session, Account[] accounts)
		{
			Session = session;
			Accounts = accounts;
		}

		/// <summary>Gets the session the vault was opened with.</summary>
		public Session Session { get; private set; }

		/// <summary>Gets the items of the vault.</summary>
		public IEnumerable<Account> Accounts { get; private set; }

		/// <summary>
		/// Logs a member on and reads the member's items.
		/// </summary>
		/// <exception cref="LoginException">The service refused the e-mail and password, or could not be reached.</exception>
		public static Vault Create(string email, string password)
		{
			string form = "member[email]=" + Uri.EscapeDataString(email ?? string.Empty) + "&member[password]=" + Uri.EscapeDataString(password ?? string.Empty);
			HttpWebResponse response = Send("api_login.json", "POST", form, null);
			string sessionId;
			using (response)
			{
				if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
				{
					throw new LoginException(LoginException.FailureReason.InvalidCredentials, Read(response));
				}
				if (response.StatusCode != HttpStatusCode.OK)
				{
					throw new LoginException(LoginException.FailureReason.Failed, response.StatusDescription);
				}
				Cookie cookie = response.Cookies[SessionCookie];
				sessionId = cookie == null ? null : cookie.Value;
				if (string.IsNullOrEmpty(sessionId))
				{
					throw new LoginException(LoginException.FailureReason.InvalidResponse, Read(response));
				}
			}

			var session = new Session { Email = email, Id = sessionId };
			using (response = Send("assets", "GET", null, session))
			{
				if (response.StatusCode != HttpStatusCode.OK)
				{
					throw new LoginException(LoginException.FailureReason.Failed, response.StatusDescription);
				}
				try
				{
					Account[] accounts = JArray.Parse(Read(response)).Select(a => new Account
					{
						Id = (string)a["id"],
						Name = (string)a["name"],
						Url = (string)a["url"],
						Login = (string)a["login"],
						Password = (string)a["password"]
					}).ToArray();
					return new Vault(session, accounts);
				}
				catch (Newtonsoft.Json.JsonException ex)
				{
					throw new LoginException(LoginException.FailureReason.InvalidResponse, ex.Message, ex);
				}
			}
		}

		/// <summary>
		/// Gets the item of an id.
		/// </summary>
		/// <exception cref="InvalidOperationException">The vault holds no item of that id.</exception>
		public Account GetAccount(string id)
		{
			return Accounts.Single(a => string.Equals(a.Id, id, StringComparison.OrdinalIgnoreCase));
		}

		private static HttpWebResponse Send(string path, string method, string form, Session session)
		{
			var request = (HttpWebRequest)WebRequest.Create(ServiceUrl + path);
			request.Method = method;
			request.CookieContainer = new CookieContainer();
			ProxyHelper.ApplyProxySettings(request);
			if (session != null)
			{
				request.CookieContainer.Add(new Cookie(SessionCookie, session.Id, "/", request.RequestUri.Host));
			}
			try
			{
				if (form != null)
				{
					byte[] body = Encoding.UTF8.GetBytes(form);
					request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(body, 0, body.Length);
					}
				}
				return (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex)
			{
				if (ex.Response is HttpWebResponse)
				{
					return (HttpWebResponse)ex.Response;
				}
				throw new LoginException(LoginException.FailureReason.Failed, ex.Message, ex);
			}
		}

		private static string Read(HttpWebResponse response)
		{
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
