/*
 * Day-count data object stored as two 16-bit words. DecodeWordTable reads ResourceData.GetInt(7)
 * bytes with the password and returns word 0 from offset 0 and word 1 from offset
 * ResourceData.GetInt(4). TryApplyChange adds the operand to word 0 or subtracts it, then writes
 * the result through Set. A word 0 equal to ResourceData.GetInt(32) blocks every change.
 * ExpirationDateRelative reuses the same word table.
 */
using System;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    class NumberOfDays: DOIntBase, INumberOfDays
    {
        internal NumberOfDays(): base((DOType) ResourceData.GetInt(13)) { }
        /// <summary>
        /// Lets subclasses such as ExpirationDateRelative supply their own DOType.
        /// </summary>
        protected internal NumberOfDays(DOType type) : base(type) { }

        protected ushort[] DecodeWordTable(byte[] password)
        {
            var tempData = new ushort[ResourceData.GetInt(4)];
            var data = ReadBlock(ResourceData.GetInt(7), password);

            tempData[0] = BitConverter.ToUInt16(data, 0);
            tempData[1] = BitConverter.ToUInt16(data, ResourceData.GetInt(4));

            return tempData;
        }

        protected override bool TryApplyChange(int operand, bool add, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            var decrypted = DecodeWordTable(password);

            var original = decrypted[0];
            var value = decrypted[1];

            // Word 0 equal to GetInt(32) is left as is.
            if(original == ResourceData.GetInt(32))
                return false;

            // An operand of zero means a single one-day step, and it applies only when
            // ValidateDateCode reports false for the stored words and timestamp.
            if(operand == 0)
            {
                if(ValidateDateCode(original, value, timestamp))
                    return false;
                operand = 1;
            }

            // Example: with word 0 at 10 and operand 3, add writes 13 and subtract writes 7.
            Set(add ? original + operand : original - operand, password);
            return false;
        }
        
        protected override byte[] EncodeValue(int operand)
        {
            if(operand < 0)
                throw new ArgumentOutOfRangeException(StringTable.GetString(18770));
            // GetInt(32) is the value TryApplyChange leaves untouched, and it cannot be written
            // through this method.
            if(operand >= ResourceData.GetInt(32))
                throw new ArgumentOutOfRangeException(StringTable.GetString(18770));
            return BitConverter.GetBytes((ushort) operand);
        }
    }

    
}
