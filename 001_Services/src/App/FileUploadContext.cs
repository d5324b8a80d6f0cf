using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// One upload of a file's content to the server, run (and retried) by the server client.
	/// </summary>
	public sealed class FileUploadContext
	{
		/// <summary>The client that sends the file.</summary>
		public RdmsServerClient Owner;

		/// <summary>The identifier the file is stored under.</summary>
		public Guid id;

		/// <summary>The content of the file.</summary>
		public byte[] data;

		/// <summary>Sends the file.</summary>
		public SaveInfoEntity Execute()
		{
			return Owner.Invoke<SaveInfoEntity>("UploadFileData", new object[] { id, data });
		}
	}
}
