/*
 * Provides the unsigned operations of a data object: Set, Clear, Inc, Dec, Unlimited and Verify,
 * each in three forms. The form with no argument passes a null password, and the string form turns
 * the password into a key with CryptoboxSession.PasswordToKey. The byte-array form sends the
 * matching DOOperationType to ApplyOperation, which subclasses implement.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal abstract class DOBase : DataObject, IDOBase, IDOPartialBase
    {
        /// <summary>
        /// Receives the operation code and the password, which is null for the parameterless
        /// overloads; how the operation reaches the box is left to the subclass.
        /// </summary>
        protected abstract void ApplyOperation(DOOperationType operationType, byte[] password);

        /// <summary>
        /// serverBit is passed through as DataObject's server flag.
        /// </summary>
        internal DOBase(DOType DOType, int dataObject, bool serverBit = false)
            : base (DOType, dataObject, serverBit) {}

        public void Set()
        {
            Set((byte[]) null);
        }

        public void Set(byte[] password)
        {
            ApplyOperation(DOOperationType.Set, password);
        }

        public void Set(string password)
        {
            // A string password is always converted here, so subclasses only ever see a byte array
            // or null.
            Set(CryptoboxSession.PasswordToKey(password));
        }

        public void Clear()
        {
            Clear((byte[]) null);
        }

        public void Clear(byte[] password)
        {
            ApplyOperation(DOOperationType.Clear, password);
        }

        public void Clear(string password)
        {
            Clear(CryptoboxSession.PasswordToKey(password));
        }

        public void Inc()
        {
            Inc((byte[]) null);
        }

        public void Inc(byte[] password)
        {
            ApplyOperation(DOOperationType.Inc, password);
        }

        public void Inc(string password)
        {
            Inc(CryptoboxSession.PasswordToKey(password));
        }

        public void Dec()
        {
            Dec((byte[]) null);
        }

        public void Dec(byte[] password)
        {
            ApplyOperation(DOOperationType.Dec, password);
        }

        public void Dec(string password)
        {
            Dec(CryptoboxSession.PasswordToKey(password));
        }

        /// <summary>
        /// The Unlimited operation without a signature. The signed overloads in CDOBase send
        /// SignUnlimited instead.
        /// </summary>
        public void Unlimited()
        {
            Unlimited((byte[]) null);
        }

        public void Unlimited([ReadOnlyArray] byte[] password)
        {
            ApplyOperation(DOOperationType.Unlimited, password);
        }

        public void Unlimited(string password)
        {
            Unlimited(CryptoboxSession.PasswordToKey(password));
        }

        public void Verify()
        {
            Verify((byte[]) null);
        }

        public void Verify(byte[] password)
        {
            // Verify takes the same path as the operations that change data; only the operation
            // code differs.
            ApplyOperation(DOOperationType.Verify, password);
        }

        public void Verify(string password)
        {
            Verify(CryptoboxSession.PasswordToKey(password));
        }
    }
}
