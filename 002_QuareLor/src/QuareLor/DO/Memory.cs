/*
 * Byte memory data object whose reads and writes check the request against Size, then shift the
 * caller's offset past a header of MemoryLayout.GetHeaderSize(this) bytes. The shorter overloads
 * funnel into the byte[]-password forms with a null password, and string passwords become keys
 * through CryptoboxSession.PasswordToKey. Size can change only while no box handle is held, and
 * GetSize reports Size plus the header as the object's total. Generic operations through
 * ApplyOperationWithTime are not supported.
 */
using System;
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.DO.Internal;

namespace QuareLor.DO
{
    [DataContract]
    class Memory: ClientDataObject, IMemory
    {
        [DataMember]
        int _size;

        public int Size
        {
            get { return _size; }
            set
            {
                // Size must be fixed before a box handle exists, because GetSize and every range
                // check derive from it.
                RequireNoBoxHandle();
                _size = value;
            }
        }

        internal Memory() : base((DOType) ResourceData.GetInt(44), 0, false) { }

        public void Set(byte[] data)
        {                        
            Set(data, 0);
        }
        public void Set(byte[] data, int offset)
        {
            Set(data, offset, (byte[]) null);
        }

        public void Set(byte[] data, int offset, byte[] password)
        {
            CheckRange(data.Length, offset, password);
            // The header size is added only after CheckRange, so caller offsets are relative to
            // the data area: offset 0 writes the first byte after the header.
            WriteBlockAt(data, offset + MemoryLayout.GetHeaderSize(this), password);
        }
        public void Set(byte[] data, int offset, string password)
        {
            Set(data, offset, CryptoboxSession.PasswordToKey(password));
        }
        
        public byte[] Get()
        {
            // Reads the whole data area, Size bytes from offset 0.
            return Get(Size, 0);
        }
        public byte[] Get(int size, int offset)
        {
            return Get(size, offset, (byte[]) null);
        }
        public byte[] Get(int size, int offset, byte[] password)
        {
            CheckRange(size, offset, password);
            return ReadBlockAt(size, offset + MemoryLayout.GetHeaderSize(this), password);
        }
        public byte[] Get(int size, int offset, string password)
        {
            return Get(size, offset, CryptoboxSession.PasswordToKey(password));
        }

        void CheckRange(int size, int offset, byte[] password)
        {
            if(offset < 0)
                throw ErrorFactory.Create();
            if(size < 0)
                throw ErrorFactory.Create();
            // Example: with Size 16, 10 bytes at offset 6 pass (10 + 6 = 16), but at offset 7 they
            // fail.
            if(size + offset > Size)
                throw ErrorFactory.Create();
        }

        internal override int GetSize()
        {
            return Size + MemoryLayout.GetHeaderSize(this);
        }
        protected override void ApplyOperationWithTime(DOOperationType methodId, byte[] operand, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            throw NotSupportedErrors.Create();
        }
    }
}
