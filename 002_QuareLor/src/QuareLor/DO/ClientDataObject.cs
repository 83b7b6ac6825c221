/*
 * Base for data objects kept in box RAM and accessed directly. Reads and writes go through the box
 * handle to the object's RAM bank at its Offset. Every plain operation is routed to
 * ApplyOperationWithTime with empty data and a box time that is read lazily. The static validators
 * compare a transfer window against that box time, so the box is queried only when a check
 * actually needs it.
 */
using System;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal abstract class ClientDataObject : DOBase
    {
        protected abstract void ApplyOperationWithTime(DOOperationType operationType, byte[] data, byte[] password, Lazy<DateTimeOffset> serverTime);

        protected internal ClientDataObject(DOType dType, int dataObject, bool clientBit = false)
            : base(dType, dataObject, clientBit)
        {
        }

        #region Helper Funtions

        /// <summary>
        /// Reads a block with password
        /// </summary>
        /// <param name="size"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected byte[] ReadBlock(int size, byte[] password)
        {
            return ReadBlockAt(size, 0, password);
        }

        protected virtual byte[] ReadBlockAt(int size, int offset, byte[] password)
        {
            // Offsets are relative to the object: with Offset 16, reading at offset 4 reads box
            // address 20.
            return BoxHandle.Handle.ReadRAM(Ram, Offset + offset, size, password);
        }

        /// <summary>
        /// Writes a block with password
        /// </summary>
        /// <param name="data"></param>
        /// <param name="password"></param>
        protected void WriteBlock(byte[] data, byte[] password)
        {
            WriteBlockAt(data, 0, password);
        }

        /// <summary>
        /// Writes a block with password at the given offset
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="password"></param>
        protected virtual void WriteBlockAt(byte[] data, int offset, byte[] password)
        {
            BoxHandle.Handle.WriteRAM(Ram, data, Offset + offset, password);
        }

        #endregion

        protected override void ApplyOperation(DOOperationType operationType, byte[] password)
        {
            // The Lazy wrapper delays GetServerTime until an implementation reads Value, then
            // caches the result for the rest of the call.
            ApplyOperationWithTime(operationType, new byte[0], password, CreateServerTimeLazy());
        }

        protected static void ValidateTimeRange(DateTimeOffset transferStart, DateTimeOffset transferEnd,
            Lazy<DateTimeOffset> serverTime)
        {
            // A start of DateTimeOffset.MaxValue means no window, so the box time is not read.
            if (DateTimeOffset.MaxValue == transferStart)
                return;

            // Lazy caches the first read, so both comparisons use the same box time.
            if (serverTime.Value < transferStart)
            {
                throw new QuareLorException(DoErrors.InvalidPrepareArgument);
            }

            if (transferEnd < serverTime.Value)
            {
                throw new QuareLorException(DoErrors.InvalidPrepareArgument2);
            }
        }

        protected static bool ValidateDateCode(ushort transferStart, ushort transferEnd,
            Lazy<DateTimeOffset> serverTime)
        {
            // This resource-table value of transferStart marks an unrestricted code and is
            // accepted without reading the box time.
            if (transferStart == ResourceData.GetInt(32))
                return true;

            if (transferStart == 0)
                throw new QuareLorException(DoErrors.InvalidPrepareArgument);

            // With today at day 100, an end of 99 returns false, an end of 100 returns true and an
            // end of 101 throws.
            var days = DateCodeConverter.ToDays(serverTime.Value);
            if (transferEnd > days)
                throw new QuareLorException(DoErrors.InvalidPrepareArgument2);

            return transferEnd == days;
        }

        /// <summary>
        /// Reads the current time of the box.
        /// </summary>
        /// <returns></returns>
        protected DateTimeOffset GetServerTime()
        {
            return InstanceHolder025.chf(BoxHandle.Handle).GetBoxTime(BoxHandle.Handle);
        }

        protected Lazy<DateTimeOffset> CreateServerTimeLazy()
        {
            return new Lazy<DateTimeOffset>(GetServerTime);
        }
    }
}
