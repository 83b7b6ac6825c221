using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Security.Tests.App
{
    /// <summary>
    /// Licence codes for the tests. The validation key is an RSA public key whose modulus is a hash, so no
    /// private key exists for it and no code can be signed for it; the codes carry payloads with made-up
    /// signatures. Registry calls go to a folder of this run.
    /// </summary>
    internal static class Licences
    {
        internal static readonly string RegistryRoot = Path.Combine(Path.GetTempPath(), "security-tests-registry-" + Guid.NewGuid().ToString("N"));

        static Licences() => Environment.SetEnvironmentVariable("ADVAPI32_REGISTRY_ROOT", RegistryRoot);

        internal static string ValidationKey
        {
            get
            {
                byte[] modulus = new byte[128];
                using (SHA512 sha = SHA512.Create())
                {
                    sha.ComputeHash(Encoding.UTF8.GetBytes("modulus a")).CopyTo(modulus, 0);
                    sha.ComputeHash(Encoding.UTF8.GetBytes("modulus b")).CopyTo(modulus, 64);
                }

                modulus[0] |= 0x80;
                modulus[127] |= 1;
                return "<RSAKeyValue><Modulus>" + Convert.ToBase64String(modulus) + "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            }
        }

        /// <summary>A code whose payload asks for limits and features, with a signature nobody made.</summary>
        internal static string Code(string payload = "ID=7\nFeatures=5\nMaxInstances=1\nMaxUsageDays=30\nDateExpires=2030-01-01\nUserData=#858=Ann")
        {
            byte[] data = Encoding.UTF8.GetBytes(payload);
            byte[] raw = new byte[2 + data.Length + 128];
            raw[0] = (byte)(data.Length >> 8);
            raw[1] = (byte)data.Length;
            data.CopyTo(raw, 2);
            for (int i = 2 + data.Length; i < raw.Length; i++)
                raw[i] = (byte)i;

            return Convert.ToBase64String(raw);
        }

        internal static string RegistryPath() => @"HKEY_CURRENT_USER\Software\SecurityTests\" + Guid.NewGuid().ToString("N");
    }
}
