using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal class ServerBinding : ServerDataObject, IBinding
    {
        internal ServerBinding()
            : base(DOType.ServerBinding, ResourceData.GetInt(28)) { }

        // A Crypto twin is numbered as the other Crypto objects are, so it never shares the plain one's state.
        protected ServerBinding(DOType type)
            : base(type, 0x100 + (int) type) { }

        public BindingStatus GetStatus()
        {
            var temp = ReadStruct<PackedByteRecord>(0, null);
            // The status is the first record's marker byte cast to BindingStatus.
            return (BindingStatus) temp.Marker;
        }

        public void Bind()
        {
            Set();
        }

        public void Activate(byte[] activation)
        {
            // Activation is sent as an Increment, with the data and a length argument of 1.
            ApplyOperationRaw(DOOperationType.Inc, activation, 1, null);
        }

        public byte[] GenerateActivation()
        {
            // Reads activation data (operation 1) that is limited to a fixed expected size.
            var resultCode = ResourceData.GetInt(31);
            return ProcessBytes(ref resultCode, 1, null);
        }
    }
}
