using System;

namespace Daldevel.Protocols
{
    /// <summary>
    /// The result of an operation of <see cref="FtpClient"/>.
    /// </summary>
    public class FtpClientResult
    {
        private readonly RemoteFileInfo[] files;

        internal FtpClientResult(OperationResult result)
        {
            this.ArgumentsPtr = result == null ? IntPtr.Zero : result.Id;
            this.ResultType = result == null ? ResultType.List : result.Type;
            this.files = result == null ? new RemoteFileInfo[0] : result.Files;
        }

        /// <summary>Identifier of the result; <see cref="IntPtr.Zero"/> when there is none yet.</summary>
        public IntPtr ArgumentsPtr { get; private set; }

        /// <summary>The operation that produced it.</summary>
        public ResultType ResultType { get; private set; }

        /// <summary>The files the operation found (a looked-up file, when it exists).</summary>
        public RemoteFileInfo[] DownloadedElements()
        {
            return (RemoteFileInfo[])this.files.Clone();
        }
    }

    /// <summary>
    /// The result of an operation of <see cref="SftpClient"/>.
    /// </summary>
    public class SftpClientResult
    {
        private readonly RemoteFileInfo[] files;

        internal SftpClientResult(OperationResult result)
        {
            this.ResultHandle = result == null ? IntPtr.Zero : result.Id;
            this.ResultType = result == null ? ResultType.List : result.Type;
            this.files = result == null ? new RemoteFileInfo[0] : result.Files;
        }

        /// <summary>Identifier of the result; <see cref="IntPtr.Zero"/> when there is none yet.</summary>
        public IntPtr ResultHandle { get; private set; }

        /// <summary>The operation that produced it.</summary>
        public ResultType ResultType { get; private set; }

        /// <summary>The files the operation found (a looked-up file, when it exists).</summary>
        public RemoteFileInfo[] GetLastDirectoryInformation()
        {
            return (RemoteFileInfo[])this.files.Clone();
        }
    }

    /// <summary>
    /// The result of an operation of <see cref="ProtocolClient"/>.
    /// </summary>
    public class ProtocolClientResult
    {
        private readonly RemoteFileInfo[] files;

        internal ProtocolClientResult(OperationResult result)
        {
            this.Handle = result == null ? IntPtr.Zero : result.Id;
            this.Type = result == null ? ResultType.AsyncList : result.Type;
            this.files = result == null ? new RemoteFileInfo[0] : result.Files;
        }

        /// <summary>Identifier of the result; <see cref="IntPtr.Zero"/> when there is none yet.</summary>
        public IntPtr Handle { get; private set; }

        /// <summary>The operation that produced it.</summary>
        public ResultType Type { get; private set; }

        /// <summary>The files of the folder the operation listed.</summary>
        public RemoteFileInfo[] GetFiles()
        {
            return (RemoteFileInfo[])this.files.Clone();
        }
    }
}
