using System;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    class ExpirationDateRelative: NumberOfDays, IExpirationDateRelative
    {
        internal ExpirationDateRelative(): base((DOType) ResourceData.GetInt(2)) { }        

        /// <summary>
        /// Two sentinel values come back unchanged: the ResourceData.GetInt(33) value and zero. Any
        /// other value is an absolute day number that becomes days remaining, never below zero. For
        /// example, stored 1000 and today 990 gives 10.
        /// </summary>
        public override int Get(byte[] password)
        {
            var daysLeft = base.Get(password);
            if(daysLeft == ResourceData.GetInt(33))
                return daysLeft;
            if(daysLeft == 0)
                return daysLeft;
            var currentDays = DateCodeConverter.ToDays(GetServerTime());
            return (daysLeft < currentDays) ? 0 : daysLeft - currentDays;
        }

        protected override bool TryApplyChange(int operand, bool add, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            // The stored words are a day count or absolute day in element 0 and a second word in
            // element 1 that decides how element 0 is read.
            var original = DecodeWordTable(password);
            if(original[0] == ResourceData.GetInt(32))
                return false;

            var baseDays = 0;
            // When the second word is zero, element 0 is a relative count and is anchored to
            // today. A zero count with a zero second word cannot be anchored, so it throws.
            if(original[1] == 0)
            {
                if(original[0] == 0)
                    throw new QuareLorException((DoErrors) ResourceData.GetInt(29));
                baseDays = DateCodeConverter.ToDays(timestamp.Value);
            }
            // An anchored date holds its end day in element 0 and its anchor day in element 1; the
            // box's day must not be before the anchor, and the end day must not have come.
            else if(operand == 0)
                ValidateTimeRange(DateCodeConverter.FromDays(original[1]), DateCodeConverter.FromDays(original[0]), timestamp);

            // A zero operand on a date that is already anchored changes nothing and reports true.
            if(operand == 0 && baseDays == 0)
                return true;

            var newvalue = baseDays + original[0];
            var currentDays = DateCodeConverter.ToDays(timestamp.Value);

            // Adding to an expired date counts from today, not from the old date. Subtracting past
            // today clears it to zero, the unlimited-or-unset value that Get passes through
            // unchanged.
            if(add)
                newvalue = (newvalue < currentDays) ? currentDays + operand : newvalue + operand;
            else
            {
                newvalue -= operand;
                if(newvalue < currentDays)
                    newvalue = 0;
            }

            // Calls the base version directly, so the Set override below, with its guard and
            // padding, is skipped for this internal write.
            base.ApplyOperationWithTime(DOOperationType.Set, EncodeValue(newvalue), password, timestamp);
            return false;
        }
        
        protected override void ApplyOperationWithTime(DOOperationType methodId, byte[] operand, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            if(methodId != DOOperationType.Set)
            {
                base.ApplyOperationWithTime(methodId, operand, password, timestamp);
                return;
            }

            // Set writes the date object after the guard check and pads the operand with a
            // zero block of ResourceData.GetInt(4) bytes, so a single-word operand reaches the
            // full record size.
            RequireBoxHandle();
            operand = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Concat(operand, new byte[ResourceData.GetInt(4)]));
            WriteBlock(operand, password);
        }
    }
}
