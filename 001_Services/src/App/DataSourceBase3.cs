using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace App
{
	/// <summary>
	/// Base of the data sources keeping all their entries in one document (local file, FTP, cloud drives):
	/// serialization of the entry list, master key, batch mode.
	/// </summary>
	public abstract class DataSourceBase3 : DataSourceBase
	{
		private List<Connection> _batchConnections;
		private int _batchCount;
		private bool _refreshCancelled;

		#region Properties

		/// <summary>
		/// Key the document is encrypted with; empty when not encrypted.
		/// </summary>
		[XmlIgnore]
		public SecureString MasterKey { get; set; }

		/// <summary>
		/// Key typed by the user to unlock the document.
		/// </summary>
		[XmlIgnore]
		public SecureString UnlockString { get; set; }

		/// <summary>
		/// Asks the master key at the next opening.
		/// </summary>
		public bool PromptForMasterKeyPassword { get; set; }

		/// <summary>
		/// How the data source behaves when it can't reach its storage (its offline mode).
		/// </summary>
		[XmlIgnore]
		public OfflineMode ConnectionMode
		{
			get { return OfflineMode; }
			set { OfflineMode = value; }
		}

		/// <summary>
		/// Compresses the document.
		/// </summary>
		public bool CompressContent { get; set; }

		/// <summary>
		/// The entries were loaded.
		/// </summary>
		[XmlIgnore]
		public bool Loaded { get; protected set; }

		/// <summary>
		/// Key of the storage the entries were last read from (a file path, or the cache key of an offline cache).
		/// </summary>
		[XmlIgnore]
		public string FilePath { get; set; }

		/// <summary>
		/// When true, writing the entries is skipped (reported as done).
		/// </summary>
		[XmlIgnore]
		public bool IsSavingDisabled { get; set; }

		/// <summary>
		/// Changes are kept in memory until <see cref="EndBatch"/>.
		/// </summary>
		[XmlIgnore]
		public bool IsBatchingMode => _batchCount > 0;

		/// <summary>
		/// Same as <see cref="IsBatchingMode"/>.
		/// </summary>
		[XmlIgnore]
		public bool InBatchMode => IsBatchingMode;

		/// <summary>
		/// Same as <see cref="IsBatchingMode"/>.
		/// </summary>
		[XmlIgnore]
		public bool IsBatching => IsBatchingMode;

		/// <summary>
		/// Entries kept during a batch.
		/// </summary>
		[XmlIgnore]
		protected List<Connection> BatchConnections => _batchConnections ?? (_batchConnections = new List<Connection>());

		/// <summary>
		/// The last refresh was cancelled.
		/// </summary>
		[XmlIgnore]
		protected bool RefreshCancelled => _refreshCancelled;

		/// <summary>
		/// The document holds every entry: no intelligent cache sends only the changed entries.
		/// </summary>
		[XmlIgnore]
		public override bool CachingEnabled => false;

		/// <summary>
		/// The document can be encrypted with a master key.
		/// </summary>
		[XmlIgnore]
		public virtual bool SupportMasterKey => false;

		/// <summary>
		/// The data source has its own offline handling.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsCustomOffline => false;

		/// <summary>
		/// Its own offline handling is available.
		/// </summary>
		[XmlIgnore]
		public virtual bool IsCustomOfflineModeAvailable => false;

		#endregion

		#region Document

		/// <summary>
		/// Connects to the storage of the document.
		/// </summary>
		public virtual bool Connect()
		{
			return true;
		}

		/// <summary>
		/// Logs on: connects to the storage of the document.
		/// </summary>
		public override void Login()
		{
			IsLogged = Connect();
		}

		/// <summary>
		/// Gives a new definition its default values.
		/// </summary>
		public virtual void SetDefaults()
		{
			InitializeDefaults();
		}

		/// <summary>
		/// Gives the document its default file name.
		/// </summary>
		public virtual void SetDefaultFileName()
		{
		}

		/// <summary>
		/// Creates an empty document. True when created.
		/// </summary>
		public virtual bool InitializeNewFile()
		{
			Loaded = true;
			return SaveConnections(new Connection[0]) != false;
		}

		/// <summary>
		/// Imports an existing document. True when imported.
		/// </summary>
		public virtual bool ImportFile()
		{
			return false;
		}

		/// <summary>
		/// Path of the document.
		/// </summary>
		public virtual string GetSourcePath()
		{
			return GetLocation();
		}

		/// <summary>
		/// Connection string of the storage.
		/// </summary>
		public virtual string GetConnectionString()
		{
			return GetSourcePath();
		}

		/// <summary>
		/// Settings of the data source.
		/// </summary>
		public virtual DataSourceSettings GetSettings()
		{
			return GetDataSourceSettings();
		}

		/// <summary>
		/// Resets the runtime state of the data source.
		/// </summary>
		public virtual void ResetState()
		{
			Loaded = false;
			_batchConnections = null;
			_batchCount = 0;
			_refreshCancelled = false;
		}

		/// <summary>
		/// Asks the master key and unlocks the document. True when unlocked.
		/// </summary>
		public virtual bool PromptUnlock()
		{
			return !StringUtils.IsNullOrEmpty(UnlockString) || !StringUtils.IsNullOrEmpty(MasterKey);
		}

		#endregion

		#region Entries

		/// <summary>
		/// Enumerates the entries.
		/// </summary>
		public virtual IEnumerable<Connection> EnumerateConnections()
		{
			return GetConnections() ?? new Connection[0];
		}

		/// <summary>
		/// Whether the document holds an entry with the id of <paramref name="connection"/>.
		/// </summary>
		public virtual bool ContainsConnection(Connection connection)
		{
			return connection != null && EnumerateConnections().Any(c => c != null && c.ID == connection.ID);
		}

		/// <summary>
		/// Adds one entry; null when nothing was done.
		/// </summary>
		public virtual bool? AddConnection(Connection connection)
		{
			return SaveConnection(connection);
		}

		/// <summary>
		/// Saves one entry, trying again once on failure.
		/// </summary>
		public virtual bool? SaveConnectionWithRetry(Connection connection)
		{
			var result = SaveConnection(connection);
			if (result == false)
			{
				result = SaveConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Saves the document with one entry changed.
		/// </summary>
		public virtual bool? SaveConnections(Connection connection)
		{
			return SaveConnection(connection);
		}

		/// <summary>
		/// Saves the entries of the document.
		/// </summary>
		public new virtual bool? SaveConnections(Connection[] connections)
		{
			return SaveEachConnection(connections);
		}

		/// <summary>
		/// Removes one entry from the document.
		/// </summary>
		public virtual bool RemoveConnection(Connection connection)
		{
			return DeleteConnection(connection);
		}

		/// <summary>
		/// Removes one entry and saves the document.
		/// </summary>
		public virtual bool RemoveConnectionAndSave(Connection connection)
		{
			return RemoveConnection(connection);
		}

		#endregion

		#region Batch

		/// <summary>
		/// Starts keeping the changes in memory (batches nest: the outermost one loads the entries).
		/// </summary>
		public void BeginBatch()
		{
			if (_batchCount == 0)
			{
				LoadBatchConnections();
			}
			else
			{
				_batchCount++;
			}
		}

		/// <summary>
		/// Starts a batch: loads the entries kept during it.
		/// </summary>
		public virtual void LoadBatchConnections()
		{
			_batchConnections = new List<Connection>(GetConnections() ?? new Connection[0]);
			if (_batchCount == 0)
			{
				_batchCount = 1;
			}
		}

		/// <summary>
		/// Reads the entries of the batch again from the storage.
		/// </summary>
		public virtual void RefreshBatchConnections()
		{
			if (_batchConnections != null)
			{
				LoadBatchConnections();
			}
		}

		/// <summary>
		/// Ends a batch; the outermost one leaves batch mode and writes the entries kept (the data sources
		/// keeping their own list write it once <see cref="IsBatchingMode"/> is off).
		/// </summary>
		public virtual void FlushBatch()
		{
			if (_batchCount > 0 && --_batchCount == 0 && _batchConnections != null)
			{
				var connections = _batchConnections.ToArray();
				_batchConnections = null;
				SaveConnections(connections);
			}
		}

		/// <summary>
		/// Writes the entries kept during the batch and stops batching.
		/// </summary>
		public virtual void EndBatch()
		{
			FlushBatch();
			if (_batchCount == 0) _batchConnections = null;
		}

		/// <summary>
		/// Cancels the refresh in progress.
		/// </summary>
		public virtual void CancelRefresh()
		{
			_refreshCancelled = true;
		}

		/// <summary>
		/// Called when the entries must be refreshed.
		/// </summary>
		protected virtual void OnRefreshRequested()
		{
			_refreshCancelled = false;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Writes the entries as the document's text (encrypted with the master key when set).
		/// </summary>
		public string SerializeConnections(Connection[] connections)
		{
			return EncryptValue(CreateXmlContent(connections));
		}

		/// <summary>
		/// Reads the entries from the document's text.
		/// </summary>
		public Connection[] DeserializeConnections(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return new Connection[0];
			}
			return GetConnectionsInternalFromContent(DecryptValue(content));
		}

		/// <summary>
		/// Same as <see cref="DeserializeConnections"/>.
		/// </summary>
		protected Connection[] StringDeserializeConnections(string content)
		{
			return DeserializeConnections(content);
		}

		/// <summary>
		/// Same as <see cref="SerializeConnections"/>.
		/// </summary>
		protected string SerializeCallback(Connection[] connections)
		{
			return SerializeConnections(connections);
		}

		/// <summary>
		/// Same as <see cref="DeserializeConnections"/>.
		/// </summary>
		protected Connection[] DeSerializeCallback(string content)
		{
			return DeserializeConnections(content);
		}

		/// <summary>
		/// Same as <see cref="SerializeConnections"/>.
		/// </summary>
		protected string SaveToString(Connection[] connections)
		{
			return SerializeConnections(connections);
		}

		/// <summary>
		/// Same as <see cref="DeserializeConnections"/>.
		/// </summary>
		protected Connection[] GetConnectionList(string content)
		{
			return DeserializeConnections(content);
		}

		/// <summary>
		/// Same as <see cref="DeserializeConnections"/>.
		/// </summary>
		protected Connection[] GetConnectionsFromText(string content)
		{
			return DeserializeConnections(content);
		}

		/// <summary>
		/// Same as <see cref="CreateXmlContent"/>.
		/// </summary>
		protected string CreateFile(Connection[] connections)
		{
			return CreateXmlContent(connections);
		}

		/// <summary>
		/// Same as <see cref="GetConnectionsInternalFromContent"/>.
		/// </summary>
		protected Connection[] FileLoadManager(string content)
		{
			return GetConnectionsInternalFromContent(content);
		}

		/// <summary>
		/// Xml text of the entries (not encrypted).
		/// </summary>
		protected string CreateXmlContent(Connection[] connections)
		{
			return ObjectSerializer.Serialize(connections ?? new Connection[0]);
		}

		/// <summary>
		/// Reads the entries from xml text (not encrypted).
		/// </summary>
		protected Connection[] GetConnectionsInternalFromContent(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return new Connection[0];
			}
			var connections = (Connection[])ObjectSerializer.Deserialize(content, typeof(Connection[]), false, null);
			Loaded = true;
			return connections ?? new Connection[0];
		}

		/// <summary>
		/// Encrypts the document's text with the master key, when set.
		/// </summary>
		protected virtual string EncryptValue(string value)
		{
			var key = GetKeyText();
			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
			{
				return value;
			}
			return StringCipher.Encrypt(value, key);
		}

		/// <summary>
		/// Decrypts the document's text with the master key, when set.
		/// </summary>
		protected virtual string DecryptValue(string value)
		{
			var key = GetKeyText();
			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value) || value.TrimStart().StartsWith("<"))
			{
				return value;
			}
			return StringCipher.Decrypt(value, key);
		}

		private string GetKeyText()
		{
			var key = MasterKey != null && MasterKey.Length > 0 ? MasterKey : UnlockString;
			if (key == null || key.Length == 0)
			{
				return null;
			}
			var ptr = Marshal.SecureStringToGlobalAllocUnicode(key);
			try
			{
				return Marshal.PtrToStringUni(ptr);
			}
			finally
			{
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}

		#endregion

		/// <summary>
		/// Copies the whole definition to another data source.
		/// </summary>
		public override void CopyTo(DataSourceBase dataSource)
		{
			base.CopyTo(dataSource);
			var other = dataSource as DataSourceBase3;
			if (other != null)
			{
				other.MasterKey = MasterKey == null ? null : MasterKey.Copy();
				other.PromptForMasterKeyPassword = PromptForMasterKeyPassword;
				other.CompressContent = CompressContent;
			}
		}
	}
}
