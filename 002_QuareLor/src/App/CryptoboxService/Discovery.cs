using System;
using System.IO;
using System.Runtime.InteropServices;
using QuareLor.Local;

namespace App.CryptoboxService
{
    /// <summary>
    /// A packet that UdpListener hands each reply datagram to, with the sender's LabelPair.
    /// </summary>
    internal abstract class Packet
    {
        internal abstract void Receive(byte[] data, object host);
    }

    /// <summary>
    /// A discovery request: the bytes of one packed struct.
    /// </summary>
    internal class BroadcastRequest<T> : WritableItem where T : struct
    {
        private T value;

        internal void SetValue(T value)
        {
            this.value = value;
        }

        internal override byte[] ToBytes()
        {
            return GeneralFfi.StructToBytes(value);
        }

        internal override void WriteTo(BinaryWriter stream)
        {
            stream.Write(ToBytes());
        }
    }

    /// <summary>
    /// Reads each reply as one packed struct and passes it on with its sender; datagrams of
    /// another size are not replies and are dropped.
    /// </summary>
    internal class BroadcastResponse<T> : Packet where T : struct
    {
        internal class Receipt
        {
            internal T Result;
            internal object Host;
        }

        private readonly Action<Receipt> onReceipt;

        internal BroadcastResponse(Action<Receipt> onReceipt)
        {
            this.onReceipt = onReceipt;
        }

        internal override void Receive(byte[] data, object host)
        {
            if (data.Length != Marshal.SizeOf(typeof(T)))
                return;
            object result = default(T);
            GeneralFfi.BytesToStruct(data, ref result);
            onReceipt(new Receipt { Result = (T)result, Host = host });
        }
    }
}
