// Stands in for Rebex.Net.ISocketFactory of the Rebex libraries (paid licence, not used): what an SSH session stand-in
// (SshSession.cs) hands to a session that should connect through it.
using System;

namespace Rebex.Net
{
    /// <summary>
    /// Opens the connections of a session through another transport.
    /// </summary>
    public interface ISocketFactory
    {
        /// <summary>The SSH session the connections go through.</summary>
        SshSession Session { get; }
    }
}
