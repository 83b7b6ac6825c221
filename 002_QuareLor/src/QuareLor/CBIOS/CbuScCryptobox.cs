using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// The structure of the RSA key's configuration 
    /// </summary>
    public struct CbuScRsaKeyInfo
    {
        /// <summary>
        /// Length of the key in bits (512/1024/2048) 
        /// </summary>
        public int bits;

        /// <summary>
        /// access rights
        /// </summary>
        public CbuScKeyAccess access;
    }

    /// <summary>
    /// The structure of the AES key's configuration 
    /// </summary>
    public struct CbuScAesKeyInfo
    {
        /// <summary>
        /// Length of the key
        /// </summary>
        public int length;

        /// <summary>
        /// access rights
        /// </summary>
        public CbuScKeyAccess access;
    }

    /// <summary>
    /// Mode used when crypting with AES keys
    /// </summary>
    public enum CbuScAesKeyMode
    {
        /// <summary>
        /// CBC uses separate encrypt and decrypt values, while OFB has one value because the same
        /// operation does both.
        /// </summary>
        OFB = 1,
        CBC_ENCRYPT = 2,
        CBC_DECRYPT = 3
    }

    /// <summary>
    /// Enumeration of access rights 
    /// </summary>
    public enum CbuScKeyAccess
    {
        /// <summary>
        /// Each key's access byte is a USE_ value in the high nibble combined by bitwise OR with a
        /// SET_ value in the low nibble. For example, USE_ACCESS_UPW | SET_ACCESS_APW = 0x23 means
        /// usable after user login and changeable only after admin login.
        /// </summary>
        USE_ACCESS_NEVER = 0x00,   /* unused */
        USE_ACCESS_ALWAYS = 0x10,  /* the key may be used by anyone at any time */
        USE_ACCESS_UPW = 0x20,     /* the key may be used if the user is logged */
        USE_ACCESS_APW = 0x30,     /* the key may be used if the admin is logged */
        USE_ACCESS_LOCK = 0x40,    /* the key may be used if the current */
                              /* application does not lock the CryptoBox */

        SET_ACCESS_NEVER = 0x00,   /* unused */
        /// <summary>
        /// The SET_ values occupy only the low nibble (0x0 to 0x4), so OR-ing them with a USE_
        /// value never overlaps.
        /// </summary>
        SET_ACCESS_ALWAYS = 0x01,  /* the key may be modified by anyone at any time */
        SET_ACCESS_UPW = 0x02,     /* the key may be modified if the user is logged */
        SET_ACCESS_APW = 0x03,     /* the key may be modified if the admin is logged */
        SET_ACCESS_LOCK = 0x04     /* the key may be modified if the current */
                              /* application does not lock the CryptoBox */
    }

    /// <summary>
    /// Mode used when crypting with RSA keys
    /// </summary>
    public enum CbuScRsaKeyMode
    {
        /// <summary>
        /// Combine one key bit (PublKey or PrivKey) with one padding value by bitwise OR. For
        /// example, PrivKey | RsaRefPadding = 0x12.
        /// </summary>
        PublKey = 0x01,       /* Publik RSA key */
        PrivKey = 0x02,       /* Private RSA key */
        /// <summary>
        /// Because this value is zero, PublKey alone (0x01) already selects this padding.
        /// </summary>
        MeldaviaPadding = 0x00,    /* Separate padding algorithm. It worked as follows:
                                Encrypting operation: before encrypting by RSA with PublKey or PrivKey, data are packed to the block where only
                                one byte contains data itself, the other part of the block contains a special filler. If the length of data is
                                longer than 7 bytes, data are divided into blocks of equal length and encrypting operation is correspondingly
                                repeated for each of them.
                                Decrypting operation: the result block of data is unpacked in the reverse order. If RSA-module has been
                                encrypted with faulty padding algorithm, the decrypting error may occur
                             */
        RsaRefPadding = 0x10  /* Encrypting by RSA without padding is performed. Data must be aligned to the block size, otherwise
                             encrypting by RSA will not be performed,(it may correspond to the 'no padding' padding parameter in
                             the other implemetations of data encrypting with RSA), though there is no very clear reason to use this flag, when
                             implementing the modules from the SmartTalk package
                             */
    }

    /// <summary>
    /// CryptoBox-SC cryptografic operations
    /// </summary>
    /// <see cref="CryptoBox-SC in-house development manual"/>
    [Guid("421162D5-8453-4287-B546-D067BEE91460")]
    public interface ICbuScCryptobox : ICryptobox, IBoxInfo, IDisposable
    {
        /// <summary>
        /// Write the RSA key-pair on the assigned index in permanent memory
        /// </summary>
        /// <param name="keyIndex">Index of the RSA key (0-15)</param>
        /// <param name="rsaKeyPair">RSA key pair</param>
        /// <param name="rsaKeyInfo">RSA key description</param>
        void SetKeyRSA(int keyIndex, ICbuScRsaKey rsaKeyPair, CbuScRsaKeyInfo rsaKeyInfo);

        /// <summary>
        /// Write the configuration of RSA key on the  assigned index in permanent memory 
        /// </summary>
        /// <param name="keyIndex">Index of the RSA key (0-15)</param>
        /// <param name="rsaKeyInfo">RSA key configuration</param>
        void SetKeyInfoRSA(int keyIndex, CbuScRsaKeyInfo rsaKeyInfo);

        /// <summary>
        /// Retrun the RSA key configuration 
        /// </summary>
        /// <param name="keyIndex">Index of the RSA key (0-15)</param>
        CbuScRsaKeyInfo GetKeyInfoRSA(int keyIndex);

        /// <summary>
        /// Encrypt data using RSA
        /// </summary>
        /// <param name="keyIndex">Index of the RSA key (0-15)</param>
        /// <param name="mode">Encrypting method</param>
        /// <param name="data">Data to be encrypted</param> 
        /// <returns>Encrypted data</returns>
        byte[] EncryptRSA(int keyIndex, CbuScRsaKeyMode mode, [ReadOnlyArray] byte[] data);

        /// <summary>
        /// Decrypt data using RSA
        /// </summary>
        /// <param name="keyIndex">Index of the RSA key (0-15)</param>
        /// <param name="mode">Decrypting method</param>
        /// <param name="data">Data to be decrypted</param>  
        /// <returns>Decrypted data</returns>
        byte[] DecryptRSA(int keyIndex, CbuScRsaKeyMode mode, [ReadOnlyArray] byte[] data);

        /// <summary>
        /// Write AES key in permanent box key to assigned index
        /// </summary>
        /// <param name="keyIndex">Index of the AES key (0-31)</param>
        /// <param name="aesKey">AES-key</param>
        /// <param name="aesKeyInfo">AES-key configuration</param>
        void SetKeyAES(int keyIndex, [ReadOnlyArray] byte[] aesKey, CbuScAesKeyInfo aesKeyInfo);

        /// <summary>
        /// Write AES key configuration to assigned index in permanent memory
        /// </summary>
        /// <param name="keyIndex">Index of the AES key (0-31)</param>
        /// <param name="aesKeyInfo">AES-key configuration</param>
        void SetKeyInfoAES(int keyIndex, CbuScAesKeyInfo aesKeyInfo);

        /// <summary>
        /// Return configuration of the AES key by provided index
        /// </summary>
        /// <param name="keyIndex">Index of the AES key (0-31) </param>
        CbuScAesKeyInfo GetKeyInfoAES(int keyIndex);

        /// <summary>
        /// Encryption data using AES
        /// </summary>
        /// <param name="keyIndex">Index of the AES key (0-31) </param>
        /// <param name="mode">Encrypting method</param>
        /// <param name="IV">Initialization vector</param>
        /// <param name="data">Encrypting data</param>
        /// <returns>Encrypted data</returns>
        byte[] CryptAES(int keyIndex, CbuScAesKeyMode mode, [ReadOnlyArray] byte[] IV, [ReadOnlyArray] byte[] data);
    }
}
