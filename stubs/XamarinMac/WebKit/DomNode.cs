// Stand-in for macOS WebKit: DOM nodes are a plain tree of managed objects.
using System;
using System.Collections.Generic;
using Foundation;

namespace WebKit
{
	/// <summary>
	/// A node of a DOM tree.
	/// </summary>
	public class DomNode : NSObject
	{
		readonly List<DomNode> children = new List<DomNode>();

		internal DomNode(DomDocument ownerDocument)
		{
			OwnerDocument = ownerDocument;
		}

		/// <summary>
		/// The document the node belongs to.
		/// </summary>
		public DomDocument OwnerDocument { get; private set; }

		/// <summary>
		/// The parent node; null for the document and detached nodes.
		/// </summary>
		public DomNode ParentNode { get; private set; }

		/// <summary>
		/// The parent element; null when the parent is not an element.
		/// </summary>
		public DomElement ParentElement
		{
			get { return ParentNode as DomElement; }
		}

		/// <summary>
		/// The child nodes, in document order.
		/// </summary>
		public DomNode[] ChildNodes
		{
			get { return children.ToArray(); }
		}

		/// <summary>
		/// Appends a node as the last child, moving it from its previous parent.
		/// </summary>
		public DomNode AppendChild(DomNode newChild)
		{
			if (newChild == null)
				throw new ArgumentNullException("newChild");
			for (var node = this; node != null; node = node.ParentNode)
			{
				if (node == newChild)
					throw new InvalidOperationException("A node can not contain itself.");
			}
			if (newChild.ParentNode != null)
				newChild.ParentNode.children.Remove(newChild);
			children.Add(newChild);
			newChild.ParentNode = this;
			return newChild;
		}

		internal IEnumerable<DomNode> Descendants()
		{
			foreach (var child in children)
			{
				yield return child;
				foreach (var descendant in child.Descendants())
					yield return descendant;
			}
		}
	}
}
