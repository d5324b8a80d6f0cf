using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Random secrets and one-time passwords.
    /// </summary>
    public static class PasswordGenerator
    {
        private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// A random 32-character secret (base32 alphabet, 160 bits), fit as a one-time-password key.
        /// </summary>
        public static string GeneratePassword()
        {
            byte[] random = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }
            StringBuilder sb = new StringBuilder(random.Length);
            foreach (byte b in random)
            {
                sb.Append(Base32Alphabet[b % 32]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The time-based one-time password (RFC 6238, HMAC-SHA1, 30-second steps) of <paramref name="key"/> for now.
        /// </summary>
        /// <param name="key">The shared secret.</param>
        /// <param name="digits">Number of digits of the code (6 when out of 4..9).</param>
        public static string GetOTP(string key, int digits)
        {
            if (digits < 4 || digits > 9)
            {
                digits = 6;
            }
            long counter = (long)Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / 30);
            byte[] counterBytes = BitConverter.GetBytes(counter);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counterBytes);
            }
            byte[] hash;
            byte[] secret = DecodeBase32(key ?? string.Empty);
            if (secret == null)
            {
                throw new FormatException("Invalid base32 character.");
            }
            using (HMACSHA1 hmac = new HMACSHA1(secret))
            {
                hash = hmac.ComputeHash(counterBytes);
            }
            int offset = hash[hash.Length - 1] & 0x0F;
            int binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
            int modulo = 1;
            for (int i = 0; i < digits; i++)
            {
                modulo *= 10;
            }
            return (binary % modulo).ToString(new string('0', digits));
        }

        /// <summary>
        /// Decodes a base-32 key (RFC 4648, case and spaces ignored).
        /// </summary>
        public static byte[] DecodeBase32(string text)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            int buffer = 0;
            int bits = 0;
            foreach (char c in text.ToUpperInvariant())
            {
                if (c == ' ' || c == '-' || c == '=')
                {
                    continue;
                }

                int value = Base32Alphabet.IndexOf(c);
                if (value < 0)
                {
                    return null;
                }

                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    bytes.Add((byte)((buffer >> bits) & 0xFF));
                }
            }

            return bytes.ToArray();
        }
    }
}
