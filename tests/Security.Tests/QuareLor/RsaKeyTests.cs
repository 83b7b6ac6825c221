using System.Linq;
using System.Security.Cryptography;
using QuareLor;
using Xunit;

namespace Security.Tests.QuareLor
{
    public class RsaKeyTests
    {
        private static IBellatraRsaKey ImportedKey()
        {
            // The key is returned after this Bellatra is disposed and is still used afterwards.
            using (var bellatra = new Bellatra())
            using (var rsa = new RSACryptoServiceProvider(512))
            {
                var key = bellatra.CreateBellatraRsaKey();
                key.Import(rsa.ExportParameters(true));
                return key;
            }
        }

        [Fact]
        public void EncryptThenDecryptReturnsDataLongerThanOneBlock()
        {
            var key = ImportedKey();
            // 300 bytes exceed one 512-bit (64-byte) block, so the data is split across blocks.
            var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();

            // Both directions round trip: public then private, and private then public.
            Assert.Equal(data, key.PrivateDecryptMeldaviaPadding(key.PublicEncryptMeldaviaPadding(data)));
            Assert.Equal(data, key.PublicDecryptMeldaviaPadding(key.PrivateEncryptMeldaviaPadding(data)));
        }

        [Fact]
        public void EveryEncryptedBlockHasTheModulusLength()
        {
            var key = ImportedKey();
            // 1000 one-block messages: without padding to the modulus length about one in 256 blocks
            // comes out a byte short.
            for (int i = 0; i < 1000; i++)
                Assert.Equal(key.Modulus.Length, key.PrivateEncryptMeldaviaPadding(new[] { (byte)i, (byte)(i * 7) }).Length);
        }

        [Fact]
        public void DecryptWithAnotherKeyIsRefused()
        {
            var data = new byte[] { 1, 2, 3 };
            var encrypted = ImportedKey().PrivateEncryptMeldaviaPadding(data);
            // Any CryptographicException subtype counts as the refusal.
            Assert.ThrowsAny<CryptographicException>(() => ImportedKey().PublicDecryptMeldaviaPadding(encrypted));
        }

        [Fact]
        public void PublicKeyAloneGetsTheExponent65537()
        {
            using (var rsa = new RSACryptoServiceProvider(512))
            {
                var key = new Bellatra().CreateBellatraRsaKey();
                // Imported from the public half only, the exponent ends in the big-endian bytes 01
                // 00 01 (65537) with only zero bytes before them.
                key.Import(rsa.ExportParameters(false));
                Assert.Equal(new byte[] { 1, 0, 1 }, key.Exponent.Skip(key.Exponent.Length - 3));
                Assert.All(key.Exponent.Take(key.Exponent.Length - 3), b => Assert.Equal(0, b));
            }
        }
    }
}
