/*
 * A client-side binding whose constructor and every member throw NotSupportedException, so binding
 * works only through the server variant.
 */
using System;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal class ClientBinding : ClientDataObject, IBinding
    {
        /// <summary>
        /// The base constructor runs before the throw, so construction always fails after the base
        /// state has been set.
        /// </summary>
        internal ClientBinding()
            : base(DOType.CryptoClientBinding, ResourceData.GetInt(28), false)
        {
            throw new NotSupportedException();
        }

        public BindingStatus GetStatus()
        {
            throw new NotSupportedException();
        }

        public void Bind()
        {
            throw new NotSupportedException();
        }

        public void Activate(byte[] activation)
        {
            throw new NotSupportedException();
        }

        public byte[] GenerateActivation()
        {
            throw new NotSupportedException();
        }

        protected override void ApplyOperationWithTime(DOOperationType operationType, byte[] data, byte[] password, Lazy<DateTimeOffset> serverTime)
        {
            throw new NotSupportedException();
        }
    }
}
