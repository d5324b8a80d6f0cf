namespace Daldevel.Protocols
{
    /// <summary>
    /// Receives a line of the command/reply log of a protocol client.
    /// </summary>
    public delegate void ProtocolLogEventHandler(object sender, App.LogType logType, string message);

    /// <summary>
    /// Asked whether an SSH server whose key is unknown or changed may be trusted.
    /// </summary>
    public delegate SshServerAuthenticationResponse ServerAuthenticationEventHandler(object sender, SshServerAuthenticationCode code, string fingerprint);
}
