// Stands in for the keyboard-interactive login request of the Rebex SSH libraries (paid licence, not used), for the SFTP
// and SSH session stand-ins (Sftp.cs, SshSession.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rebex.Net
{
    /// <summary>Handles the questions a server asks during a keyboard-interactive login.</summary>
    public delegate void SshAuthenticationRequestEventHandler(object sender, SshAuthenticationRequestEventArgs e);

    /// <summary>The questions of a keyboard-interactive login.</summary>
    public class SshAuthenticationRequestEventArgs : EventArgs
    {
        internal SshAuthenticationRequestEventArgs(string instructions, IEnumerable<Renci.SshNet.Common.AuthenticationPrompt> prompts, string password)
        {
            this.Instructions = instructions;
            this.Items = prompts.Select(p => new SshAuthenticationRequestItem(p, password)).ToList();
        }

        /// <summary>What the server says about the questions.</summary>
        public string Instructions { get; private set; }

        /// <summary>The questions, answered with the login password until a handler answers otherwise.</summary>
        public IList<SshAuthenticationRequestItem> Items { get; private set; }
    }

    /// <summary>One question of a keyboard-interactive login.</summary>
    public class SshAuthenticationRequestItem
    {
        private readonly Renci.SshNet.Common.AuthenticationPrompt prompt;

        internal SshAuthenticationRequestItem(Renci.SshNet.Common.AuthenticationPrompt prompt, string password)
        {
            this.prompt = prompt;
            this.prompt.Response = password;
        }

        /// <summary>The question.</summary>
        public string Prompt
        {
            get { return this.prompt.Request; }
        }

        /// <summary>True when the answer is secret (not echoed).</summary>
        public bool IsSecret
        {
            get { return !this.prompt.IsEchoed; }
        }

        /// <summary>The answer.</summary>
        public string Response
        {
            get { return this.prompt.Response; }
            set { this.prompt.Response = value; }
        }
    }
}
