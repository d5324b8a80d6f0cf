using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// The entry types of one family (sessions, VPNs ...), keyed by <typeparamref name="TKey"/>.
	/// </summary>
	public class ConnectionCollection<TKey, TNode>
	{
		private readonly List<TNode> handlers;

		/// <summary>
		/// Initializes a collection of types.
		/// </summary>
		public ConnectionCollection(IEnumerable<TNode> handlers)
		{
			this.handlers = new List<TNode>(handlers ?? new TNode[0]);
		}

		/// <summary>Gets the types.</summary>
		public TNode[] Handlers
		{
			get { return handlers.ToArray(); }
		}
	}
}
