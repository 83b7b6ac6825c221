using System;
using System.Security.Cryptography;
using System.Text;
using QuareLor;
using QuareLor.Local;

namespace App.CryptoboxService
{
    internal partial class CryptoSignatureCreator
    {
        static CryptoSignatureCreator()
        {
            // The box's signature format starts with this word ("CDOS"); the stand-in box checks it.
            MagicWord = new uint[] { 0x534F4443 };
        }

        /// <summary>
        /// Signs the value in the layout that the data object sends it to the box: an int, a time span
        /// in seconds, a date in Unix seconds, a string as UTF-8, a struct as its packed bytes.
        /// </summary>
        private static byte[] CreateSignature(object value, int boxName, IBellatraRsaKey rsaKeyPair)
        {
            return CreateMaintenance(ToBytes(value), boxName, rsaKeyPair);
        }

        internal static byte[] ToBytes(object value)
        {
            if (value == null)
                return new byte[0];
            if (value is int)
                return BitConverter.GetBytes((int)value);
            if (value is TimeSpan)
                return BitConverter.GetBytes((long)((TimeSpan)value).TotalSeconds);
            if (value is DateTimeOffset)
                return BitConverter.GetBytes(((DateTimeOffset)value).ToUnixTimeSeconds());
            if (value is string)
                return Encoding.UTF8.GetBytes((string)value);
            return GeneralFfi.StructToBytes(value);
        }
    }

    internal static class Hashing
    {
        internal static byte[] Sha1(byte[] data)
        {
            using (var sha = SHA1.Create())
            {
                return sha.ComputeHash(data);
            }
        }
    }
}
