using System;
using System.Threading;
using App;

namespace Daldevel.Protocols
{
    /// <summary>
    /// What a finished operation of a protocol client produced.
    /// </summary>
    internal sealed class OperationResult
    {
        private static long lastId;

        public OperationResult(ResultType type, RemoteFileInfo[] files, string path)
        {
            this.Id = new IntPtr(Interlocked.Increment(ref lastId));
            this.Type = type;
            this.Files = files ?? new RemoteFileInfo[0];
            this.Path = path;
        }

        public IntPtr Id { get; private set; }

        public ResultType Type { get; private set; }

        public RemoteFileInfo[] Files { get; private set; }

        public string Path { get; private set; }
    }

    /// <summary>
    /// The machinery shared by the FTP, SFTP and generic protocol clients: settings, the transport, the queue of
    /// operations and the last result.
    /// </summary>
    internal sealed class ClientCore : IDisposable
    {
        private readonly Func<TransportSettings, IRemoteTransport> createTransport;
        private readonly OperationQueue queue;
        private IRemoteTransport transport;
        private volatile OperationResult lastResult;

        public ClientCore(string name, Func<TransportSettings, IRemoteTransport> createTransport)
        {
            this.createTransport = createTransport;
            this.Settings = new TransportSettings { Log = this.WriteLog };
            this.queue = new OperationQueue(name, ex => this.WriteLog(LogType.Error, ex.Message));
        }

        public TransportSettings Settings { get; private set; }

        public bool LogEnabled { get; set; }

        public short VerboseLevel { get; set; }

        public Action<LogType, string> LogSink { get; set; }

        public Action<OperationResult> ResultSink { get; set; }

        public Action Connected { get; set; }

        public ConnectionState State
        {
            get { return this.transport != null && this.transport.IsConnected ? ConnectionState.Connected : ConnectionState.Disconnected; }
        }

        public OperationResult LastResult
        {
            get { return this.lastResult; }
        }

        private void WriteLog(LogType type, string message)
        {
            if (this.LogSink != null && (this.LogEnabled || type == LogType.Error))
            {
                if (type == LogType.Debug && this.VerboseLevel <= 0)
                {
                    return;
                }
                this.LogSink(type, message);
            }
        }

        /// <summary>Connects on the background thread; <see cref="Connected"/> is called on success.</summary>
        public CompletionCode ConnectAsync()
        {
            if (string.IsNullOrEmpty(this.Settings.Host))
            {
                return CompletionCode.CCCancel;
            }
            this.queue.Post(() =>
            {
                this.DisconnectNow();
                this.transport = this.createTransport(this.Settings);
                this.transport.Connect();
                this.Connected?.Invoke();
            });
            return CompletionCode.CCSuccess;
        }

        /// <summary>Connects now (on the caller's thread); <see cref="Connected"/> is called on success.</summary>
        public CompletionCode Connect()
        {
            if (string.IsNullOrEmpty(this.Settings.Host))
            {
                return CompletionCode.CCCancel;
            }
            this.DisconnectNow();
            this.transport = this.createTransport(this.Settings);
            this.transport.Connect();
            this.Connected?.Invoke();
            return CompletionCode.CCSuccess;
        }

        public void DisconnectNow()
        {
            if (this.transport != null)
            {
                this.transport.Dispose();
                this.transport = null;
            }
        }

        private IRemoteTransport Transport
        {
            get
            {
                if (this.transport == null)
                {
                    throw new InvalidOperationException("Not connected.");
                }
                return this.transport;
            }
        }

        private void Publish(OperationResult result)
        {
            this.lastResult = result;
            this.ResultSink?.Invoke(result);
        }

        /// <summary>Looks for a file in the background; the result (of <paramref name="type"/>) lists it when it exists.</summary>
        public CompletionCode PostStat(string path, ResultType type)
        {
            if (this.State != ConnectionState.Connected)
            {
                return CompletionCode.CCCancel;
            }
            this.queue.Post(() =>
            {
                RemoteFileInfo info = this.Transport.Stat(path);
                this.Publish(new OperationResult(type, info == null ? new RemoteFileInfo[0] : new[] { info }, path));
            });
            return CompletionCode.CCSuccess;
        }

        /// <summary>Lists a folder in the background.</summary>
        public CompletionCode PostList(string path, ResultType type)
        {
            if (this.State != ConnectionState.Connected)
            {
                return CompletionCode.CCCancel;
            }
            this.queue.Post(() => this.Publish(new OperationResult(type, this.Transport.List(path), path)));
            return CompletionCode.CCSuccess;
        }

        /// <summary>Uploads in the background.</summary>
        public CompletionCode PostWrite(byte[] data, string path, ResultType type)
        {
            if (this.State != ConnectionState.Connected)
            {
                return CompletionCode.CCCancel;
            }
            byte[] copy = data == null ? new byte[0] : (byte[])data.Clone();
            this.queue.Post(() =>
            {
                this.Transport.Write(path, copy);
                this.Publish(new OperationResult(type, null, path));
            });
            return CompletionCode.CCSuccess;
        }

        /// <summary>Creates a folder in the background.</summary>
        public CompletionCode PostCreateDirectory(string path)
        {
            if (this.State != ConnectionState.Connected)
            {
                return CompletionCode.CCCancel;
            }
            this.queue.Post(() =>
            {
                this.Transport.CreateDirectory(path);
                this.Publish(new OperationResult(ResultType.CreateDirectory, null, path));
            });
            return CompletionCode.CCSuccess;
        }

        /// <summary>
        /// Downloads a file now into <paramref name="buffer"/> (as much as fits); then, when <paramref name="doneType"/>
        /// is given, a result of that type is published in the background.
        /// </summary>
        public CompletionCode ReadInto(string path, byte[] buffer, ResultType? doneType)
        {
            if (this.State != ConnectionState.Connected)
            {
                return CompletionCode.CCCancel;
            }
            byte[] data;
            lock (this.queue)
            {
                data = this.Transport.Read(path);
            }
            if (buffer != null)
            {
                Array.Copy(data, buffer, Math.Min(data.Length, buffer.Length));
            }
            if (doneType.HasValue)
            {
                this.queue.Post(() => this.Publish(new OperationResult(doneType.Value, null, path)));
            }
            return CompletionCode.CCSuccess;
        }

        public void Dispose()
        {
            this.queue.Post(this.DisconnectNow);
            this.queue.Dispose();
        }
    }
}
