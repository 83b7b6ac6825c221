/*
 * Provides a base with a cryptographic random byte generator, two cipher subclasses that add
 * nothing to it, and a stream wrapper. The wrapper holds byte and size constants and splits
 * RSAParameters into the modulus and exponent arrays that the block math consumes.
 */
using System.Security.Cryptography;

namespace App.CryptoboxService
{
    internal abstract class BufferBase
    {
        /// <summary>
        /// Fills count bytes from a fresh RNGCryptoServiceProvider, which is disposed before
        /// returning; a count of zero gives an empty array.
        /// </summary>
        static public byte[] GenerateRandomBytes(uint count)
        {
            var bytes = new byte[count];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }
    }

    internal class RijndaelKeyedCipher : BufferBase
    {
    }

    internal class DefaultRijndaelCipher : RijndaelKeyedCipher
    {
    }

    internal class SecureStreamWrapper : BufferBase
    {
        public const byte TagSix = 0x06;
        public const byte TagSeven = 0x07;

        public const byte TagTwo = 0x02;

        public const uint MaskA = 0xA000;
        public const uint SizeKilobyte = 0x0000000400;
        public const uint CombinedSize = 0x0000A400;
        public const uint MagicNumber = 0x31415352;
        public const uint RsaPublicExponent = 65537;

        /// <summary>
        /// Both outputs are clones, so editing them leaves parameters untouched. A key with D
        /// yields D; otherwise a fixed exponent is written near the end of a zero array as long as
        /// the modulus.
        /// </summary>
        static public void ExportRsaComponents(RSAParameters parameters, out byte[] modulus, out byte[] exponent)
        {
            modulus = (byte[])parameters.Modulus.Clone();
            if (parameters.D != null)
            {
                exponent = (byte[])parameters.D.Clone();
                return;
            }
            int length = parameters.Modulus.Length;
            exponent = new byte[length];
            exponent[length - ResourceData.GetInt(2)] = (byte)ResourceData.GetInt(1);
            exponent[length - ResourceData.GetInt(4)] = (byte)ResourceData.GetInt(0);
            exponent[length - ResourceData.GetInt(1)] = (byte)ResourceData.GetInt(1);
        }
    }
}
