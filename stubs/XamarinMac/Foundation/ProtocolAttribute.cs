// Stand-in for macOS Foundation: marks a type or interface as an Objective-C protocol.
using System;

namespace Foundation
{
	/// <summary>
	/// Marks a class or interface as an Objective-C protocol.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ProtocolAttribute : Attribute
	{
		/// <summary>
		/// The protocol name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The managed type that wraps the protocol.
		/// </summary>
		public Type WrapperType { get; set; }
	}
}
