using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// Base of the built-in session add-ons that open their entries in an external program: the parameters
	/// are <see cref="AddOnParameters"/>, and the program is started through the program's launcher.
	/// </summary>
	public abstract class ProgramSessionAddOn : BaseSessionAddOn4
	{
		private readonly Guid addOnId;
		private readonly string name;
		private readonly string description;

		/// <summary>
		/// Initializes an add-on.
		/// </summary>
		/// <param name="addOnId">The unique identifier of the add-on.</param>
		/// <param name="name">The display name of the add-on.</param>
		/// <param name="description">The description of the add-on.</param>
		protected ProgramSessionAddOn(string addOnId, string name, string description)
		{
			this.addOnId = new Guid(addOnId);
			this.name = name;
			this.description = description;
		}

		/// <summary>Gets the unique identifier of the add-on.</summary>
		public override Guid AddOnID
		{
			get { return addOnId; }
		}

		/// <summary>Gets the display name of the add-on.</summary>
		public override string Name
		{
			get { return name; }
		}

		/// <summary>Gets the description of the add-on.</summary>
		public override string AddOnDescription
		{
			get { return description; }
		}

		/// <summary>Gets whether the session uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return true; }
		}

		/// <summary>Gets whether the session can take its credentials from a credential entry.</summary>
		public override bool SupportCredentialRepository
		{
			get { return true; }
		}

		/// <summary>
		/// Builds the command line that opens the session (null when the parameters lack what it needs). Only
		/// called for parameters that name a host.
		/// </summary>
		protected abstract ProcessStartInfo CreateStartInfo(AddOnParameters parameters);

		/// <summary>Opens the session in its program; nothing opens when the parameters name no host.</summary>
		public override Process ConnectExternal(string parameters)
		{
			AddOnParameters values = AddOnParameters.FromXml(parameters);
			ProcessStartInfo startInfo = string.IsNullOrEmpty(values.Host) ? null : CreateStartInfo(values);
			if (startInfo == null)
			{
				return null;
			}
			return ClientLauncher.Launch(startInfo);
		}

		/// <summary>Builds a command line whose arguments are quoted as needed; empty arguments are left out.</summary>
		protected static ProcessStartInfo Command(string program, params string[] arguments)
		{
			System.Collections.Generic.List<string> quoted = new System.Collections.Generic.List<string>();
			foreach (string argument in arguments)
			{
				if (!string.IsNullOrEmpty(argument))
				{
					quoted.Add(ClientLauncher.QuoteArgument(argument));
				}
			}
			return new ProcessStartInfo(program, string.Join(" ", quoted)) { UseShellExecute = false };
		}

		/// <summary>Builds the command that opens a file or URL with the desktop's default program.</summary>
		protected static ProcessStartInfo OpenWithDesktop(string target)
		{
			if (string.IsNullOrEmpty(target))
			{
				return null;
			}
			string opener = ClientLauncher.DesktopOpener;
			return Command(opener, target);
		}

		/// <summary>Reads the host from the parameters.</summary>
		public override string GetHost(string parameters)
		{
			return AddOnParameters.FromXml(parameters).Host;
		}

		/// <summary>Reads the user name from the parameters.</summary>
		public override string GetUserName(string parameters)
		{
			return AddOnParameters.FromXml(parameters).UserName;
		}

		/// <summary>Reads the domain from the parameters.</summary>
		public override string GetDomain(string parameters)
		{
			return AddOnParameters.FromXml(parameters).Domain;
		}

		/// <summary>Reads the password from the parameters.</summary>
		public override string GetPassword(string parameters)
		{
			return AddOnParameters.FromXml(parameters).Password;
		}

		/// <summary>Writes the host into the parameters.</summary>
		public override string SetHost(string parameters, string host)
		{
			return AddOnParameters.Change(parameters, values => values.Host = host);
		}

		/// <summary>Writes the user name into the parameters.</summary>
		public override string SetUserName(string parameters, string userName)
		{
			return AddOnParameters.Change(parameters, values => values.UserName = userName);
		}

		/// <summary>Writes the domain into the parameters.</summary>
		public override string SetDomain(string parameters, string domain)
		{
			return AddOnParameters.Change(parameters, values => values.Domain = domain);
		}

		/// <summary>Writes the password into the parameters.</summary>
		public override string SetPassword(string parameters, string password)
		{
			return AddOnParameters.Change(parameters, values => values.Password = password);
		}
	}
}
