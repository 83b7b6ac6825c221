using System;
using System.Linq;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    /// <summary>
    /// An integer data object kept in box RAM as a 4-byte record: the value word, then the day code
    /// of the last change (0 while the value is not anchored to a day). The raw value 0xFFFF stands
    /// for unlimited and reads back as the public unlimited count.
    /// </summary>
    [DataContract]
    internal abstract class DOIntBase : ClientDataObject, IDOIntPartialBase
    {
        protected internal DOIntBase(DOType type) : base(type, 0) { }

        protected internal DOIntBase(DOType type, int dataObject, bool serverBit) : base(type, dataObject, serverBit) { }

        protected abstract bool TryApplyChange(int operand, bool add, byte[] password, Lazy<DateTimeOffset> timestamp);

        protected abstract byte[] EncodeValue(int operand);

        public int Value
        {
            get { return Get((byte[]) null); }
            set { Set(value, (byte[]) null); }
        }

        public void Set(int value, byte[] password)
        {
            ApplyOperationWithTime(DOOperationType.Set, EncodeValue(value), password, CreateServerTimeLazy());
        }

        public void Set(int value, string password)
        {
            Set(value, InstanceHolder070.ckr(password));
        }

        public virtual int Get(byte[] password)
        {
            int value = BitConverter.ToUInt16(ReadBlock(ResourceData.GetInt(7), password), 0);
            // The stored unlimited marker is swapped for the public unlimited value, so callers
            // never see the raw marker.
            return value == ResourceData.GetInt(32) ? ResourceData.GetInt(33) : value;
        }

        public int Get(string password)
        {
            return Get(InstanceHolder070.ckr(password));
        }

        public void Inc(int value)
        {
            Inc(value, (byte[]) null);
        }

        public void Inc(int value, byte[] password)
        {
            // The result of TryApplyChange is dropped, so a change the object declines, such as
            // one on an unlimited counter, passes silently.
            TryApplyChange(value, true, password, CreateServerTimeLazy());
        }

        public void Inc(int value, string password)
        {
            Inc(value, InstanceHolder070.ckr(password));
        }

        public void Dec(int value)
        {
            Dec(value, (byte[]) null);
        }

        public void Dec(int value, byte[] password)
        {
            TryApplyChange(value, false, password, CreateServerTimeLazy());
        }

        public void Dec(int value, string password)
        {
            Dec(value, InstanceHolder070.ckr(password));
        }

        protected override void ApplyOperationWithTime(DOOperationType operationType, byte[] data, byte[] password, Lazy<DateTimeOffset> serverTime)
        {
            switch (operationType)
            {
                case DOOperationType.Set:
                    // The server time is read only here, through the Lazy, so Clear and Unlimited
                    // never query it. The record is the encoded value followed by the two-byte day
                    // code.
                    WriteBlock(data.Concat(BitConverter.GetBytes((ushort) DateCodeConverter.ToDays(serverTime.Value))).ToArray(), password);
                    break;
                case DOOperationType.Clear:
                    WriteBlock(new byte[ResourceData.GetInt(7)], password);
                    break;
                case DOOperationType.Unlimited:
                    // The uint write spans four bytes, so the day-code word is overwritten too.
                    WriteBlock(BitConverter.GetBytes((uint) ResourceData.GetInt(32)), password);
                    break;
                case DOOperationType.Inc:
                    // Operand 0 leaves the step to the subclass; CounterDO turns it into 1.
                    TryApplyChange(0, true, password, serverTime);
                    break;
                case DOOperationType.Dec:
                // Verify takes the decrement path, so on a counter a successful Verify uses one
                // up.
                case DOOperationType.Verify:
                    TryApplyChange(0, false, password, serverTime);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
