/*
 * Connects a ProtocolClient to a remote host and turns its asynchronous results into blocking
 * calls. Download configures and connects the client and waits for the Connected event.
 * WaitForCompletion then changes to the remote directory and waits for a path signal.
 * OnResultReceived handles the first result of each callback: for a download result it fetches the
 * named file into DownloadedItem, or uploads default content when the file is absent. For list,
 * upload and path results it sets the matching event.
 */
using System.Linq;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace App {
	public sealed class FileDownloader {
		readonly bool cancelRequested;
		private string remoteDirectory;
		private string fileName;
		private bool cancelled ;
		private bool commandReplyLogEnabled;
		private string currentPath;
		private byte[] downloadedItem;
		private string logPath;
		private int verboseLevel;
		private readonly ProtocolClient client = new ProtocolClient();
		/// <summary>
		/// Each AutoResetEvent is set from the client's callbacks and consumed by a single wait in
		/// a public method. A signal that arrives before its wait is kept until that wait takes it.
		/// </summary>
		private readonly System.Threading.AutoResetEvent connectedEvent = new System.Threading.AutoResetEvent(false);
		private readonly System.Threading.AutoResetEvent listEvent = new System.Threading.AutoResetEvent(false);
		private readonly System.Threading.AutoResetEvent pathEvent = new System.Threading.AutoResetEvent(false);
		private readonly System.Threading.AutoResetEvent uploadEvent = new System.Threading.AutoResetEvent(false);

        public FileDownloader() { }

        public bool CommandReplyLogEnabled {
			set { commandReplyLogEnabled = value; }
			get { return commandReplyLogEnabled; }
		}

		public string RemoteDirectory {
			set
			{
				// Keeps every slash-separated segment except the last and joins them. For example,
				// "a/b/c.txt" keeps "a" and "b". An empty value splits into one part, Take(0)
				// keeps nothing, and only the fixed prefix remains.
				remoteDirectory = string.Empty;
				foreach (var part in value.Split('/').Take(value.Split('/').Length - 1))
					remoteDirectory = FileUtils.Combine(remoteDirectory, part);
				remoteDirectory = StringTable.DecodeString(13449) + remoteDirectory;
			}
			get { return remoteDirectory; }
		}

		public string CurrentPath {
			set { currentPath = value; }
			get { return currentPath; }
		}

		public byte[] DownloadedItem {
			set { downloadedItem = value; }
			get { return downloadedItem; }
		}

		public string FileName {
			// Only the final name component is kept, and null or empty input becomes an empty
			// string.
			set { if (string.IsNullOrEmpty(value)) fileName = string.Empty; else fileName = System.IO.Path.GetFileName(value); }
			get { return fileName; }
		}

		public string LogPath {
			set { logPath = value; }
			get { return logPath; }
		}

		public int VerboseLevel {
			set { verboseLevel = value; }
			get { return verboseLevel; }
		}

		public CompletionCode Download(string host, int port, string user, System.Security.SecureString password, bool useSsl = false) {
			var completionCode = CompletionCode.CCCancel;

			DownloadedItem = new byte[0];

			// Settings and handlers are applied only while not connected, so a repeat call on a
			// live connection just reports success.
			if (client.State != ConnectionState.Connected) {

				client.Host = host;
				client.UseSsl = useSsl;
				client.Port = port;
				client.User = user;
				client.Password = FrameworkExtensions.ToSecureText(password);
				client.Connected += OnConnected;
				client.ResultReceived += OnResultReceived;
				if (CommandReplyLogEnabled) {
					client.IsCommandReplyLogEnabled = CommandReplyLogEnabled;
					client.VerboseLevel = (short)VerboseLevel;
					client.LogReceived  += OnLogReceived;
				}

				try {
					completionCode = client.Connect();
				} catch (System.Exception ex) {
					System.Console.WriteLine(StringTable.DecodeString(23019) + ex);
				}
				// The returned code comes from Connect; it does not depend on whether this
				// ten-second wait saw the Connected event.
				var result = connectedEvent.WaitOne(10000);

			} else if (client.State == ConnectionState.Connected) {
				completionCode = CompletionCode.CCSuccess;
			}

			return completionCode;
		}

		public bool WaitForCompletion() {
			try {
				if (client.State == ConnectionState.Connected)
					client.ChangePath(remoteDirectory  +  StringTable.DecodeString(13449));
			}
			catch (System.Exception ex) {
				Diagnostics2.DebugLogger.Log(StringTable.DecodeString(23050) + ex, DebugLevel.Error);
			}

			// This wait runs even when no ChangePath was issued, so it returns false after five
			// seconds unless pathEvent was set by an earlier callback.
			var result = pathEvent.WaitOne(5000);

			if (!result || cancelled)
				return false;

			return true;
		}

		public bool Upload(byte[] data) {
			var result = client.Upload(data, FileUtils.Combine(remoteDirectory, fileName));
			var completed = uploadEvent.WaitOne(5000);
			return  completed;
		}

		void OnResultReceived(object sender, System.EventArgs e) {
			// Only the first result is read, and results with a zero Handle are ignored.
			var clientResult = client.GetResults()[0];
			if (clientResult.Handle != System.IntPtr.Zero) {
				if (clientResult.Type == ResultType.AsyncDownload) {
					var files = clientResult.GetFiles();
					// This is true only when a listed file's Name equals fileName exactly. The
					// buffer is then sized from that file's listed Size before Download fills it.
					if (files.Contains(files.FirstOrDefault(file => file.Name == fileName))) {
						var size = files.FirstOrDefault(file => file.Name == fileName).Size;
						DownloadedItem = new byte[size];
						var result = client.Download(FileUtils.Combine(remoteDirectory, fileName), DownloadedItem);
					} else {
						DownloadedItem = new byte[0];
						var content = StringUtils.ToBytes(StringTable.DecodeString(23073));
						var result = client.Upload(content, FileUtils.Combine(remoteDirectory, fileName));
						// Only the branch for a missing file sets pathEvent here.
						pathEvent.Set();
					}
					if (cancelRequested) {
						cancelled  = true;
						pathEvent.Set();
						return;
					}
				} else if (clientResult.Type == ResultType.AsyncList) {
					listEvent.Set();
				} else if (clientResult.Type == ResultType.AsyncUpload) {
					uploadEvent.Set();
				} else if (clientResult.Type == ResultType.AsyncPath) {
					pathEvent.Set();
				}
			}
		}

		void OnConnected(object sender, System.EventArgs e) { connectedEvent.Set(); }

		private void OnLogReceived(object sender, LogType logType, string message) {
			// A line is written only when logging is enabled and a log path is set. The date and
			// time are taken separately from DateTime.Now.
			if (!CommandReplyLogEnabled || string.IsNullOrEmpty(LogPath))
				return;

			var line = StringTable.DecodeString(23203) + System.DateTime.Now.ToShortDateString() + StringTable.DecodeString(1181) + System.DateTime.Now.ToLongTimeString() + StringTable.DecodeString(23206) + message ;
			Logger.AppendToFile(LogPath, line);
		}
	}
}
