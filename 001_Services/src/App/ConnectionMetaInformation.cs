using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The information part of an entry: inventory of the machine, custom fields, keywords, expiration,
	/// contact source type and the history of the entry's passwords.
	/// </summary>
	[Serializable]
	public class ConnectionMetaInformation
	{
		/// <summary>
		/// Initializes empty information.
		/// </summary>
		public ConnectionMetaInformation()
		{
			AllowMultipleConnections = DefaultBoolean.Default;
			PasswordHistory = new PasswordHistoryItem[0];
		}

		#region Properties

		/// <summary>Gets or sets whether several sessions of the entry may be opened at once.</summary>
		public DefaultBoolean AllowMultipleConnections { get; set; }

		/// <summary>Gets or sets whether the jump host always opens a new session.</summary>
		public bool JumpForceNewSession { get; set; }

		/// <summary>Gets or sets the contact source type of a contact entry.</summary>
		public ContactConnectionType ContactType { get; set; }

		/// <summary>Gets or sets the sub type of the contact source.</summary>
		public string ConnectionSubType { get; set; }

		/// <summary>Gets or sets the domain the machine belongs to.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets the machine's MAC address (for Wake-on-LAN).</summary>
		public string MAC { get; set; }

		/// <summary>Gets or sets the entry's keywords (tags are written :tag:).</summary>
		public string Keywords { get; set; } = string.Empty;

		/// <summary>Gets or sets the URL of the machine's remote management page.</summary>
		public string ServerRemoteManagementUrl { get; set; }

		/// <summary>Gets or sets when the entry expires (null for never).</summary>
		public DateTime? Expiration { get; set; }

		/// <summary>Gets or sets the title of custom field 1.</summary>
		public string CustomField1Title { get; set; }

		/// <summary>Gets or sets the value of custom field 1.</summary>
		public string CustomField1Value { get; set; }

		/// <summary>Gets or sets whether custom field 1 is hidden like a password.</summary>
		public bool CustomField1Hidden { get; set; }

		/// <summary>Gets or sets the title of custom field 2.</summary>
		public string CustomField2Title { get; set; }

		/// <summary>Gets or sets the value of custom field 2.</summary>
		public string CustomField2Value { get; set; }

		/// <summary>Gets or sets whether custom field 2 is hidden like a password.</summary>
		public bool CustomField2Hidden { get; set; }

		/// <summary>Gets or sets the title of custom field 3.</summary>
		public string CustomField3Title { get; set; }

		/// <summary>Gets or sets the value of custom field 3.</summary>
		public string CustomField3Value { get; set; }

		/// <summary>Gets or sets whether custom field 3 is hidden like a password.</summary>
		public bool CustomField3Hidden { get; set; }

		/// <summary>Gets or sets the title of custom field 4.</summary>
		public string CustomField4Title { get; set; }

		/// <summary>Gets or sets the value of custom field 4.</summary>
		public string CustomField4Value { get; set; }

		/// <summary>Gets or sets whether custom field 4 is hidden like a password.</summary>
		public bool CustomField4Hidden { get; set; }

		/// <summary>Gets or sets the title of custom field 5.</summary>
		public string CustomField5Title { get; set; }

		/// <summary>Gets or sets the value of custom field 5.</summary>
		public string CustomField5Value { get; set; }

		/// <summary>Gets or sets whether custom field 5 is hidden like a password.</summary>
		public bool CustomField5Hidden { get; set; }

		/// <summary>Gets or sets the machine's serial number.</summary>
		public string SerialNumber { get; set; }

		/// <summary>Gets or sets the machine's service tag.</summary>
		public string ServiceTag { get; set; }

		/// <summary>Gets or sets the machine's site.</summary>
		public string Site { get; set; }

		/// <summary>Gets or sets the machine's support service level.</summary>
		public string SupportServiceLevel { get; set; }

		/// <summary>Gets or sets the machine's processor architecture.</summary>
		public string Architecture { get; set; }

		/// <summary>Gets or sets the machine's processor.</summary>
		public string Cpu { get; set; }

		/// <summary>Gets or sets the machine's memory.</summary>
		public string Memory { get; set; }

		/// <summary>Gets or sets the machine's monitors.</summary>
		public string Monitors { get; set; }

		/// <summary>Gets or sets the machine's asset tag.</summary>
		public string AssetTag { get; set; }

		/// <summary>Gets or sets the machine's virtual machine name.</summary>
		public string VirtualMachineName { get; set; }

		/// <summary>Gets or sets whether the machine is a Hyper-V server.</summary>
		public bool IsHyperVServer { get; set; }

		/// <summary>Gets or sets whether the machine is a jump host.</summary>
		public bool IsJumpHost { get; set; }

		/// <summary>Gets or sets whether the machine is a terminal server.</summary>
		public bool IsTerminalServer { get; set; }

		/// <summary>Gets or sets whether the machine is a VMware server.</summary>
		public bool IsVMwareServer { get; set; }

		/// <summary>Gets or sets whether the machine is a XenServer.</summary>
		public bool IsXenServer { get; set; }

		/// <summary>Gets or sets whether the machine is a virtual machine.</summary>
		public bool IsVirtualMachine { get; set; }

		/// <summary>Gets whether the entry has expired.</summary>
		[XmlIgnore]
		public bool IsExpired
		{
			get { return Expiration.HasValue && Expiration.Value.ToUniversalTime() <= DateTime.UtcNow; }
		}

		/// <summary>Gets or sets the former passwords of the entry, the newest first.</summary>
		public PasswordHistoryItem[] PasswordHistory { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Adds a former password to the history, unless it equals the newest one.
		/// </summary>
		/// <param name="password">The former password.</param>
		/// <param name="isInitial">Whether it is the entry's first password.</param>
		/// <param name="modifiedBy">Who changed it.</param>
		/// <param name="comment">Why it was changed.</param>
		public void AddPasswordHistory(string password, bool isInitial, string modifiedBy, string comment)
		{
			List<PasswordHistoryItem> items = new List<PasswordHistoryItem>(PasswordHistory ?? new PasswordHistoryItem[0]);
			if (items.Count > 0 && items[0].Password == password)
			{
				return;
			}
			items.Insert(0, new PasswordHistoryItem
			{
				Password = password,
				IsInitial = isInitial,
				ModifiedBy = modifiedBy,
				Comment = comment,
				ModifiedDateTime = DateTime.UtcNow
			});
			PasswordHistory = items.ToArray();
		}

		/// <summary>Returns the filled inventory and custom fields, one per line.</summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (System.Reflection.PropertyInfo property in GetType().GetProperties())
			{
				if (property.PropertyType != typeof(string) || property.GetIndexParameters().Length > 0)
				{
					continue;
				}
				string value = (string)property.GetValue(this, null);
				if (!string.IsNullOrEmpty(value))
				{
					builder.Append(property.Name).Append(": ").AppendLine(value);
				}
			}
			return builder.ToString();
		}

		#endregion

		/// <summary>
		/// One former password of an entry.
		/// </summary>
		[Serializable]
		public class PasswordHistoryItem
		{
			/// <summary>Gets or sets the password.</summary>
			public string Password { get; set; }

			/// <summary>Gets or sets whether it was the entry's first password.</summary>
			public bool IsInitial { get; set; }

			/// <summary>Gets or sets who changed it.</summary>
			public string ModifiedBy { get; set; }

			/// <summary>Gets or sets why it was changed.</summary>
			public string Comment { get; set; }

			/// <summary>Gets or sets when it was changed (UTC).</summary>
			public DateTime ModifiedDateTime { get; set; }
		}
	}
}
