/*
 * Adds RSA and AES key management and encryption to a cryptobox session. Each method passes this
 * session, the caller's key index and the other arguments to the matching Owner method and returns
 * the Owner's result unchanged. The session itself keeps no key state, and it inherits BoxIndex
 * and AppId from the base constructor.
 */
using QuareLor.CBIOS;

using System;

namespace App.CryptoboxService
{
    internal class CbuScCryptoboxSession : CryptoboxSession, ICbuScCryptobox, ICryptobox, IBoxInfo, System.IDisposable
    {
        public CbuScCryptoboxSession(BoxInfo info, int boxIndex, int appId) : base(info, boxIndex, appId)
        {
        }

        public CbuScRsaKeyInfo GetKeyInfoRSA(int keyIndex)
        {
            return Owner.GetRsaKeyInfo(this, keyIndex);
        }

        public void SetKeyRSA(int keyIndex, ICbuScRsaKey rsaKeyPair, CbuScRsaKeyInfo rsaKeyInfo)
        {
            Owner.SetRsaKey(this, keyIndex, rsaKeyPair, rsaKeyInfo);
        }

        public void SetKeyInfoRSA(int keyIndex, CbuScRsaKeyInfo rsaKeyInfo)
        {
            Owner.SetRsaKeyInfo(this, keyIndex, rsaKeyInfo);
        }

        public byte[] EncryptRSA(int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            return Owner.EncryptRsa(this, keyIndex, mode, data);
        }

        public byte[] DecryptRSA(int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            return Owner.DecryptRsa(this, keyIndex, mode, data);
        }

        public void SetKeyAES(int keyIndex, byte[] aesKey, CbuScAesKeyInfo aesKeyInfo)
        {
            Owner.SetAesKey(this, keyIndex, aesKey, aesKeyInfo);
        }

        public void SetKeyInfoAES(int keyIndex, CbuScAesKeyInfo aesKeyInfo)
        {
            Owner.SetAesKeyInfo(this, keyIndex, aesKeyInfo);
        }

        public CbuScAesKeyInfo GetKeyInfoAES(int keyIndex)
        {
            return Owner.GetAesKeyInfo(this, keyIndex);
        }

        /// <summary>
        /// Passes data before IV to Owner.CryptAes, which is the reverse of this method's own
        /// parameter order, so keep the two orders matched when either signature changes.
        /// </summary>
        public byte[] CryptAES(int keyIndex, CbuScAesKeyMode mode, byte[] IV, byte[] data)
        {
            return Owner.CryptAes(this, keyIndex, mode, data, IV);
        }
    }
}
