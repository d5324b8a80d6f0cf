/*
 * Computes a 32-bit FNV-1a hash of a string, returning 0 for null.
 */
using AppKit;
using CoreGraphics;

namespace App
{
    internal sealed class Fnv1aHash
    {
        internal static uint Compute(string value)
        {
            uint result = default(uint);
            if (value != null)
            {
                result = 2166136261u;
                for (int num = 0; num < value.Length; num++)
                {
                    // Each UTF-16 char is XORed in whole, rather than byte by byte, and then
                    // multiplied by the FNV prime, with overflow wrapping modulo 2^32.
                    result = (value[num] ^ result) * 16777619;
                }
            }
            return result;
        }
    }
}
