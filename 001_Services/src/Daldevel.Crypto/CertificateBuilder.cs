using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.Crypto
{
    /// <summary>
    /// Writes a self-signed X.509 v3 certificate (RSA, SHA-256) in DER, for runtimes without CertificateRequest.
    /// </summary>
    internal static class CertificateBuilder
    {
        private static readonly byte[] Sha256WithRsa = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B, 0x05, 0x00 };
        private static readonly byte[] RsaEncryption = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
        private static readonly byte[] KeyUsageOid = { 0x06, 0x03, 0x55, 0x1D, 0x0F };

        /// <summary>
        /// Builds the certificate of <paramref name="subject"/> signed by its own key, with the key attached.
        /// </summary>
        public static X509Certificate2 CreateSelfSigned(X500DistinguishedName subject, RSA rsa, DateTime validFrom, DateTime validTo)
        {
            RSAParameters key = rsa.ExportParameters(false);
            byte[] serial = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(serial);
            }
            serial[0] &= 0x7F;
            serial[0] |= 0x01;
            byte[] publicKey = Tag(0x30, Integer(key.Modulus), Integer(key.Exponent));
            byte[] publicKeyInfo = Tag(0x30, Tag(0x30, RsaEncryption), BitString(publicKey));
            byte[] keyUsage = Tag(0x30, KeyUsageOid, Tag(0x04, BitString(new byte[] { 0xB4 })));
            byte[] tbs = Tag(0x30,
                Tag(0xA0, Tag(0x02, new byte[] { 0x02 })),
                Tag(0x02, serial),
                Tag(0x30, Sha256WithRsa),
                subject.RawData,
                Tag(0x30, Time(validFrom), Time(validTo)),
                subject.RawData,
                publicKeyInfo,
                Tag(0xA3, Tag(0x30, keyUsage)));
            byte[] signature = rsa.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            byte[] der = Tag(0x30, tbs, Tag(0x30, Sha256WithRsa), BitString(signature));
            RSACryptoServiceProvider privateKey = new RSACryptoServiceProvider();
            privateKey.ImportParameters(rsa.ExportParameters(true));
            Type pkcs12Type = Type.GetType("Mono.Security.X509.PKCS12, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            if (pkcs12Type == null)
            {
                X509Certificate2 certificate = new X509Certificate2(der);
                certificate.PrivateKey = privateKey;
                return certificate;
            }
            // Mono cannot attach a key to a certificate: pack both in a PKCS#12 with its own writer.
            Type certificateType = pkcs12Type.Assembly.GetType("Mono.Security.X509.X509Certificate");
            object pkcs12 = Activator.CreateInstance(pkcs12Type);
            pkcs12Type.GetProperty("Password").SetValue(pkcs12, "pfx");
            pkcs12Type.GetMethod("AddCertificate", new[] { certificateType }).Invoke(pkcs12, new[] { Activator.CreateInstance(certificateType, der) });
            pkcs12Type.GetMethod("AddPkcs8ShroudedKeyBag", new[] { typeof(AsymmetricAlgorithm) }).Invoke(pkcs12, new object[] { privateKey });
            byte[] pfx = (byte[])pkcs12Type.GetMethod("GetBytes", Type.EmptyTypes).Invoke(pkcs12, null);
            return new X509Certificate2(pfx, "pfx", X509KeyStorageFlags.Exportable);
        }

        private static byte[] Time(DateTime value)
        {
            value = value.ToUniversalTime();
            string text = value.Year >= 1950 && value.Year < 2050 ? value.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z" : value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
            return Tag(value.Year >= 1950 && value.Year < 2050 ? (byte)0x17 : (byte)0x18, System.Text.Encoding.ASCII.GetBytes(text));
        }

        private static byte[] Integer(byte[] value)
        {
            int start = 0;
            while (start < value.Length - 1 && value[start] == 0)
            {
                start++;
            }
            bool pad = (value[start] & 0x80) != 0;
            byte[] result = new byte[value.Length - start + (pad ? 1 : 0)];
            Buffer.BlockCopy(value, start, result, pad ? 1 : 0, value.Length - start);
            return Tag(0x02, result);
        }

        private static byte[] BitString(byte[] value)
        {
            byte[] result = new byte[value.Length + 1];
            Buffer.BlockCopy(value, 0, result, 1, value.Length);
            return Tag(0x03, result);
        }

        private static byte[] Tag(byte tag, params byte[][] parts)
        {
            using (MemoryStream content = new MemoryStream())
            {
                foreach (byte[] part in parts)
                {
                    content.Write(part, 0, part.Length);
                }
                int length = (int)content.Length;
                using (MemoryStream output = new MemoryStream())
                {
                    output.WriteByte(tag);
                    if (length < 0x80)
                    {
                        output.WriteByte((byte)length);
                    }
                    else
                    {
                        byte[] bytes = BitConverter.GetBytes(length);
                        int count = length > 0xFFFF ? (length > 0xFFFFFF ? 4 : 3) : (length > 0xFF ? 2 : 1);
                        output.WriteByte((byte)(0x80 | count));
                        for (int i = count - 1; i >= 0; i--)
                        {
                            output.WriteByte(bytes[i]);
                        }
                    }
                    content.WriteTo(output);
                    return output.ToArray();
                }
            }
        }
    }
}
