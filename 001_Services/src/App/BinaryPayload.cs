using System;

namespace App
{
    /// <summary>
    /// A serialized object as a server returns it: its type name and its bytes.
    /// </summary>
    [Serializable]
    public class BinaryPayload
    {
        /// <summary>
        /// Name of the type the bytes hold.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The serialized bytes.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
