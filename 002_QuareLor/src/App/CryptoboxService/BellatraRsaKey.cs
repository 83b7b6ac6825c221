using System.Security.Cryptography;
using QuareLor;
using QuareLor.CBIOS;

namespace App.CryptoboxService
{
    /// <summary>
    /// RSA key pair on top of BlockTransforms: Exponent is the private exponent when the key has one,
    /// else the public exponent 65537.
    /// </summary>
    internal class BellatraRsaKey : IBellatraRsaKey
    {
        private const int KeyBits = 1024;

        public byte[] Modulus { get; set; }

        public byte[] Exponent { get; set; }

        internal static BellatraRsaKey Create()
        {
            return Generate(new BellatraRsaKey());
        }

        protected static T Generate<T>(T key) where T : BellatraRsaKey
        {
            using (var rsa = new RSACryptoServiceProvider(KeyBits))
            {
                key.Import(rsa.ExportParameters(true));
            }
            return key;
        }

        public void Import(RSAParameters assymKey)
        {
            byte[] modulus, exponent;
            SecureStreamWrapper.ExportRsaComponents(assymKey, out modulus, out exponent);
            Modulus = modulus;
            Exponent = exponent;
        }

        public byte[] PublicEncryptMeldaviaPadding(byte[] data)
        {
            return BlockTransforms.TransformSized(Modulus, data, BlockTransforms.PadLeading);
        }

        public byte[] PrivateEncryptMeldaviaPadding(byte[] data)
        {
            return BlockTransforms.TransformBlock(Exponent, Modulus, data, BlockTransforms.PadToLength);
        }

        public byte[] PublicDecryptMeldaviaPadding(byte[] encdata)
        {
            return BlockTransforms.ApplyTransformChecked(Modulus, encdata, BlockTransforms.ExtractContent);
        }

        public byte[] PrivateDecryptMeldaviaPadding(byte[] encdata)
        {
            return BlockTransforms.ApplyTransform(Exponent, Modulus, encdata, BlockTransforms.ExtractPayload);
        }
    }

    internal class CbuScRsaKey : BellatraRsaKey, ICbuScRsaKey
    {
        internal static new CbuScRsaKey Create()
        {
            return Generate(new CbuScRsaKey());
        }
    }
}
