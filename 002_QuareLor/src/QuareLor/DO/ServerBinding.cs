using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal class ServerBinding : ServerDataObject, IBinding
    {
        internal ServerBinding()
            : base(DOType.ServerBinding, ResourceData.GetInt(28)) { }

        protected ServerBinding(DOType type)
            : base(type, ResourceData.GetInt(28)) { }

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
            ApplyOperationRaw(DOOperationType.Increment, activation, 1, null);
        }

        public byte[] GenerateActivation()
        {
            // Reads activation data (operation 1) that is limited to a fixed expected size.
            var resultCode = ResourceData.GetInt(31);
            return ProcessBytes(ref resultCode, 1, null);
        }
    }
}
