/*
 * Builds signatures that tie a box number to data. The public Create overloads turn the key into
 * an IBellatraRsaKey, importing raw RSAParameters into a new BellatraRsaKey, and pass it to
 * CreateSignature. CreateMaintenance hashes the box number plus data and puts MagicWord in front
 * of the signed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using QuareLor;
using QuareLor.DO;

namespace App.CryptoboxService
{
    internal partial class CryptoSignatureCreator : ICDOSignature
    {
        /// <summary>
        /// Each of its words is written as four bytes ahead of every signature that
        /// CreateMaintenance returns.
        /// </summary>
        private static readonly uint[] MagicWord;

        public byte[] Create(int boxName, IBellatraRsaKey rsaKeyPair)
        {
            // The null value resolves to the IBellatraRsaKey overload, so this signs without a
            // value object.
            return Create(null, boxName, rsaKeyPair);
        }

        public byte[] Create(object value, int boxName, RSAParameters rsaKeyPair)
        {
            var keyPair = new BellatraRsaKey();
            keyPair.Import(rsaKeyPair);

            return CreateSignature(value, boxName, keyPair);
        }

        public byte[] Create(object value, int boxName, IBellatraRsaKey rsaKeyPair)
        {
            return CreateSignature(value, boxName, rsaKeyPair);
        }

        /// <summary>
        /// Signs the box name and the given data using the given key
        /// </summary>
        /// <param name="data">Data to be signed</param>
        /// <param name="boxName"></param>
        /// <param name="rsaKeyPair"></param>
        /// <returns>The created signature</returns>
        private static byte[] CreateMaintenance(byte[] data, int boxName, IBellatraRsaKey rsaKeyPair)
        {
            // The box number comes first as four bytes in the machine's byte order, so 20 bytes of
            // data give 24 bytes to hash.
            var unsignedData = Enumerable.ToArray(Enumerable.Concat((IEnumerable<byte>)BitConverter.GetBytes(boxName), data));
            var usedData = Hashing.Sha1(unsignedData);

            var signature = rsaKeyPair.PrivateEncryptMeldaviaPadding(usedData);

            return
                Enumerable.ToArray(Enumerable.Concat(Enumerable.SelectMany<uint, byte>(MagicWord, BitConverter.GetBytes), signature));
        }
    }
}
