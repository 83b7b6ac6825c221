using QuareLor.CBIOS;

using System;

namespace App.CryptoboxService
{
    /// <summary>
    /// Session for devices with indexed RSA and AES key slots. It adds slot operations on top of
    /// the base session, and each call is passed straight to the device layer with the slot index
    /// unchanged.
    /// </summary>
    internal class CbuScCryptoboxSession : CryptoboxSession, ICbuScCryptobox, ICryptobox, IBoxInfo, System.IDisposable
    {
        public CbuScCryptoboxSession(BoxInfo s, int _id, int deviceVersion) : base(s, _id, deviceVersion)
        {
        }

        public CbuScRsaKeyInfo GetKeyInfoRSA(int keyIndex)
        {
            return InstanceHolder103.GetKeyInfoRsa(InstanceHolder021.GetHost(this), this, keyIndex);
        }

        public void SetKeyRSA(int keyIndex, ICbuScRsaKey rsaKeyPair, CbuScRsaKeyInfo rsaKeyInfo)
        {
            InstanceHolder104.SetKeyRsa(InstanceHolder021.GetHost(this), this, keyIndex, rsaKeyPair, rsaKeyInfo);
        }

        public void SetKeyInfoRSA(int keyIndex, CbuScRsaKeyInfo rsaKeyInfo)
        {
            InstanceHolder105.SetKeyInfoRsa(InstanceHolder021.GetHost(this), this, keyIndex, rsaKeyInfo);
        }

        public byte[] EncryptRSA(int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            return InstanceHolder106.EncryptRsa(InstanceHolder021.GetHost(this), this, keyIndex, mode, data);
        }

        public byte[] DecryptRSA(int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            return InstanceHolder107.DecryptRsa(InstanceHolder021.GetHost(this), this, keyIndex, mode, data);
        }

        public void SetKeyAES(int keyIndex, byte[] aesKey, CbuScAesKeyInfo aesKeyInfo)
        {
            InstanceHolder108.SetKeyAes(InstanceHolder021.GetHost(this), this, keyIndex, aesKey, aesKeyInfo);
        }

        public void SetKeyInfoAES(int keyIndex, CbuScAesKeyInfo aesKeyInfo)
        {
            InstanceHolder109.SetKeyInfoAes(InstanceHolder021.GetHost(this), this, keyIndex, aesKeyInfo);
        }

        public CbuScAesKeyInfo GetKeyInfoAES(int keyIndex)
        {
            return InstanceHolder110.GetKeyInfoAes(InstanceHolder021.GetHost(this), this, keyIndex);
        }

        public byte[] CryptAES(int keyIndex, CbuScAesKeyMode mode, byte[] IV, byte[] data)
        {
            return InstanceHolder111.CryptAes(InstanceHolder021.GetHost(this), this, keyIndex, mode, IV, data);
        }
    }
}
