using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace App
{
	/// <summary>
	/// Data kept beside the options (own file, xml serialization by <see cref="OptionManager"/>): local entry
	/// overrides, ignored messages, opened tree nodes, files to delete and the id of this installation.
	/// Changes made between <see cref="BeginUpdate"/> and <see cref="EndUpdate"/> are saved once, at the end.
	/// </summary>
	[Serializable]
	public class OptionExtension
	{
		private int updateCount;
		private bool saving;
		private List<string> filesToDeleteAtNextStartUp = new List<string>();
		private List<string> ignoredNotificationList = new List<string>();
		private List<IgnoredSystemMessageInfo> ignoredSystemMessageList = new List<IgnoredSystemMessageInfo>();
		private List<string> openedNodeListByDataSource = new List<string>();
		private string uuid;

		/// <summary>
		/// Local overrides of the entries (serialized).
		/// </summary>
		public string ConnectionLocalOverrides { get; set; }

		/// <summary>
		/// The key of the application that opens web links.
		/// </summary>
		public string HttpBrowserLinkerApplicationKey { get; set; }

		/// <summary>
		/// Which value of an entry names its host.
		/// </summary>
		public Daldevel.RemoteDesktopManager.HostValue SelectHostByOptionMac { get; set; }

		/// <summary>
		/// Files to delete at the next start.
		/// </summary>
		[XmlIgnore]
		public List<string> FilesToDeleteAtNextStartUp => filesToDeleteAtNextStartUp;

		/// <summary>
		/// Files to delete at the next start (serialized form).
		/// </summary>
		[XmlArray("FilesToDeleteAtNextStartUp")]
		public string[] FilesToDeleteAtNextStartUpArray
		{
			get { return filesToDeleteAtNextStartUp.ToArray(); }
			set { filesToDeleteAtNextStartUp = value == null ? new List<string>() : new List<string>(value); }
		}

		/// <summary>
		/// Ids of the notifications the user chose to ignore.
		/// </summary>
		public List<string> IgnoredNotificationList
		{
			get { return ignoredNotificationList; }
			set { ignoredNotificationList = value ?? new List<string>(); }
		}

		/// <summary>
		/// System messages of the data sources the user chose to ignore.
		/// </summary>
		public List<IgnoredSystemMessageInfo> IgnoredSystemMessageList
		{
			get { return ignoredSystemMessageList; }
			set { ignoredSystemMessageList = value ?? new List<IgnoredSystemMessageInfo>(); }
		}

		/// <summary>
		/// Tree nodes left opened, per data source.
		/// </summary>
		public List<string> OpenedNodeListByDataSource
		{
			get { return openedNodeListByDataSource; }
			set { openedNodeListByDataSource = value ?? new List<string>(); }
		}

		/// <summary>
		/// Id of this installation, made the first time it is read.
		/// </summary>
		public string UUID
		{
			get
			{
				if (string.IsNullOrEmpty(uuid))
				{
					uuid = Guid.NewGuid().ToString();
				}
				return uuid;
			}
			set { uuid = value; }
		}

		/// <summary>
		/// The installation id was registered with the online service.
		/// </summary>
		public bool UUIDRegistered { get; set; }

		/// <summary>
		/// The device id this installation gives LastPass.
		/// </summary>
		public string MobPortID { get; set; }

		/// <summary>
		/// The GoTo refresh tokens, one "entry id=token" a line.
		/// </summary>
		public List<string> RefreshTokens { get; set; } = new List<string>();

		/// <summary>
		/// Keeps the GoTo refresh token of an entry and saves the data.
		/// </summary>
		public void SaveRefreshToken(Guid connectionId, string refreshToken)
		{
			string prefix = connectionId + "=";
			RefreshTokens.RemoveAll(t => t.StartsWith(prefix, StringComparison.Ordinal));
			if (!string.IsNullOrEmpty(refreshToken))
			{
				RefreshTokens.Add(prefix + refreshToken);
			}
			OptionManager.SaveOptionExtension();
		}

		/// <summary>
		/// Starts a batch of changes: nothing is saved until <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			updateCount++;
		}

		/// <summary>
		/// Ends a batch of changes; the last end saves the data.
		/// </summary>
		public void EndUpdate()
		{
			if (updateCount > 0)
			{
				updateCount--;
			}
			if (updateCount == 0 && !saving)
			{
				saving = true;
				try
				{
					OptionManager.SaveOptionExtension();
				}
				finally
				{
					saving = false;
				}
			}
		}
	}
}
