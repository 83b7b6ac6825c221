/*
 * Base for data objects handled by the box's owner. Each operation, layout write, status check and
 * read is forwarded to BoxHandle.Handle.Owner together with GetSize(), and most calls first check
 * attachment with RequireBoxHandle. Signed operations from CDOBase throw. ReadStruct builds on
 * ProcessBytes to turn the returned bytes into a marshalled structure.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.Local;

namespace QuareLor.DO
{
    [DataContract]
    internal abstract class ServerDataObject : CDOBase
    {

        protected ServerDataObject(DOType dType, int dataObject)
            : base (dType, dataObject, false) { }

        protected override void ValidateWrite(int internalType)
        {
            RequireBoxHandle();
            // Sends the size, RAM bank, offset and type so the owner can place the object.
            BoxHandle.Handle.Owner.WriteDataObject(BoxHandle.Handle, GetSize(), internalType, (int) Ram, Offset, (int) Type);
        }

        internal override bool CheckRemoteStatus()
        {
            bool success = true;
            try
            {
                BoxHandle.Handle.Owner.CheckDataObject(BoxHandle.Handle, GetSize());
            }
            catch (TimeoutException)
            {
                // A timeout or any other exception reports false instead of propagating; an
                // unattached object also lands here, because the null handle fails inside the try.
                success = false;
            }
            catch { success = false; }

            return success;
        }

        protected virtual void ApplyOperationRaw(DOOperationType operationType, byte[] data, int length, byte[] signature)
        {
            RequireBoxHandle();
            BoxHandle.Handle.Owner.ExecuteOperation(BoxHandle.Handle, GetSize(), (int) operationType, data, length, signature);
        }

        protected override void ApplyOperation(DOOperationType operationType, byte[] data)
        {
            // The password, named data here, travels in the signature position, with empty data
            // and a length of 0.
            ApplyOperationRaw(operationType, new byte[0], 0, data);
        }

        protected override void ApplyOperationWithSignature(DOOperationType operationType, byte[] signature, byte[] password)
        {
            // Any signed Set, Inc or Unlimited on a server object ends here and throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads data of the given special operation from the box
        /// </summary>
        /// <param name="resultCode">expected size, receives the result</param>
        /// <param name="op">the special Operation</param>
        /// <param name="password">password</param>
        /// <returns></returns>
        protected byte[] ProcessBytes(ref int resultCode, int op, byte[] password)
        {
            RequireBoxHandle();
            // resultCode goes in as the expected size and comes back as the owner's result code,
            // which is quoted in the message when no bytes are returned.
            byte[] result = BoxHandle.Handle.Owner.ReadDataObject(BoxHandle.Handle, GetSize(), ref resultCode, op, password);

            if (result == null)
            {
                throw new InvalidOperationException(string.Concat(StringLookup.GetString(19151), resultCode.ToString()));
            }

            return result;
        }

        /// <summary>
        /// Reads data of the given special operation from the box as a structure
        /// </summary>
        /// <param name="op">the special Operation</param>
        /// <param name="password">password</param>
        /// <returns></returns>
        protected T ReadStruct<T>(int op, byte[] password) where T : struct
        {
            // The expected size is the marshalled size of T, for example 8 for a struct of two
            // uint fields.
            var resultCode = Marshal.SizeOf(typeof (T));
            // T is boxed so BytesToStruct can fill it through an object reference, and it is
            // unboxed on return.
            object tmp = default(T);
            var result = ProcessBytes(ref resultCode, op, password);
            GeneralFfi.BytesToStruct(result, ref tmp);
            return (T) tmp;
        }
    }
}
