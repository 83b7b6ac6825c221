/*
 * Holds a key and an IV as mutable byte arrays. The setters store the given array references as
 * they are, without copying them or checking their length.
 */
using QuareLor.CBIOS;

namespace App.CryptoboxService
{
    internal class RijndaelKeyPair: IRijndaelCryptKey
	{
		private byte[] key;

		private byte[] iv;

		public byte[] Key {
			get {
				return this.key;
			}
            set
            {
                this.key = value;
			}
		}

		public byte[] IV {
			get {
				return this.iv;
			}
            set
            {
                this.iv = value;
			}
        }
    }
}
