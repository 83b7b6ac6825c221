using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;

namespace QuareLor
{
    #region RsaKeyObject

    /// <summary>
    /// Managed RSA key pair used on the host side, for example to sign Crypto data objects through
    /// ICDOSignature.Create.
    /// </summary>
    [Guid("A36A5B9F-1A1B-4B2F-B0C0-B2030C5AFBD9")]
    public interface IBellatraRsaKey
    {
        /// <summary>
        /// Big-endian modulus bytes, in the same layout as RSAParameters.Modulus.
        /// </summary>
        byte[] Modulus { get; set; }

        /// <summary>
        /// Public exponent bytes, in the same layout as RSAParameters.Exponent.
        /// </summary>
        byte[] Exponent { get; set; }

        /// <summary>
        /// Fills the key from a framework RSAParameters value, so keys made by
        /// RSACryptoServiceProvider can be used here.
        /// </summary>
        void Import(RSAParameters assymKey);

        /// <summary>
        /// These four methods use the MeldaviaPadding scheme described in CbuScRsaKeyMode, so their
        /// output matches what the box produces in that mode.
        /// </summary>
        byte[] PublicEncryptMeldaviaPadding([ReadOnlyArray] byte[] data);

        byte[] PrivateEncryptMeldaviaPadding([ReadOnlyArray] byte[] data);

        byte[] PublicDecryptMeldaviaPadding([ReadOnlyArray] byte[] encdata);

        byte[] PrivateDecryptMeldaviaPadding([ReadOnlyArray] byte[] encdata);


    }

    #endregion
}
