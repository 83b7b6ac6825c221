/*
 * Adds signed forms of Set, Inc and Unlimited to the data-object hierarchy. Each overload settles
 * on a signature and a byte-array password, which is null when none is given or a key derived from
 * a string, and passes them with its operation code to ApplyOperationWithSignature, which
 * subclasses implement. BuildSignedPayload packs a signature and data into the fixed-layout
 * CryptoHeader, followed by the data bytes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.Local;

namespace QuareLor.DO
{
    [DataContract]
    internal abstract class CDOBase : DOBase, ICDOBase
    {
        protected abstract void ApplyOperationWithSignature(DOOperationType operationType, byte[] signature, byte[] password);

        internal CDOBase(DOType dType, int dataObject, bool serverBit = false)
            : base(dType, dataObject, serverBit){}

        #region IDOBase Members

        void ICDOSettable.Set([ReadOnlyArray] byte[] signature)
        {
            Set(signature, (byte[]) null);
        }

        #endregion

        #region ICDOBase Members

        public void Set([ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password)
        {
            ApplyOperationWithSignature(DOOperationType.Set, signature, password);
        }

        public void Set([ReadOnlyArray] byte[] signature, string password)
        {
            Set(signature, CryptoboxSession.PasswordToKey(password));
        }

        void ICDOIncrementable.Inc(byte[] signature)
        {
            Inc(signature, (byte[]) null);
        }

        public void Inc(byte[] signature, byte[] password)
        {
            ApplyOperationWithSignature(DOOperationType.Inc, signature, password);
        }

        public void Inc(byte[] signature, string password)
        {
            Inc(signature, CryptoboxSession.PasswordToKey(password));
        }

        void ICDOUnlimitable.Unlimited(byte[] signature)
        {
            Unlimited(signature, (byte[]) null);
        }

        public void Unlimited(byte[] signature, [ReadOnlyArray] byte[] password)
        {
            // The signed Unlimited sends SignUnlimited, which is a different operation code
            // from the unsigned Unlimited.
            ApplyOperationWithSignature(DOOperationType.SignUnlimited, signature, password);
        }

        public void Unlimited(byte[] signature, string password)
        {
            Unlimited(signature, CryptoboxSession.PasswordToKey(password));
        }

        #endregion

        #region Helper Funtions

        /// <summary>
        /// Internal helper that builds a header for the signature followed by the data.
        /// </summary>
        /// <param name="data">data to transfer</param>
        /// <param name="signature">the signature</param>
        /// <returns>the result</returns>
        protected byte[] BuildSignedPayload(byte[] data, byte[] signature)
        {
            // dataOffset records where the data would start after the signature in buffer: a
            // 128-byte signature with 10 bytes of data gives dataOffset 128 and dataLength 10.
            var header = new CryptoHeader
            {
                dataLength = (uint) data.Length,
                dataOffset = (uint) signature.Length,
                buffer = signature
            };
            // The signature buffer is padded or cut to the fixed length from the resource table
            // before marshalling.
            Array.Resize(ref header.buffer, ResourceData.GetInt(27));
            // dataLength is set above, so empty input still reports length 0 even though one zero
            // byte is appended.
            if (data.Length == 0)
            {
                data = new byte[1];
            }

            return Enumerable.ToArray(Enumerable.Concat(GeneralFfi.StructToBytes(header), data));
        }

        /// <summary>
        /// With Pack = 1 and the declared array sizes, the layout is 4 + 4 + 1024 + 7 = 1039 bytes,
        /// with no gaps between fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CryptoHeader
        {
            internal uint dataLength;
            internal uint dataOffset;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            internal byte[] buffer;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            internal byte[] padding;
        }

        #endregion
    }
}
