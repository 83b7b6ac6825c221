using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using App.CryptoboxService;

namespace QuareLor.DO
{
    /// <summary>
    /// An expiry kept in box RAM as two Unix-second words: when it was set and when it expires.
    /// Verify refuses a box clock before the first or after the second.
    /// </summary>
    [DataContract]
    internal class ExpirationDateAndTimeDO : ClientDataObject, IExpirationDateAndTime
    {
        /// <summary>
        /// The start seconds sit at offset 0 and the expiry seconds at offset 8, each an Int64.
        /// </summary>
        private const int RecordSize = 16;

        internal ExpirationDateAndTimeDO() : base(DOType.ExpirationDateAndTime, 0) { }

        public DateTimeOffset ExpirationTime
        {
            get { return Get((byte[]) null); }
            set { Set(value, (byte[]) null); }
        }

        public TimeSpan TimeLeft
        {
            // Negative once the expiry has passed. It reads GetServerTime, while
            // CryptoExpirationDateTimeDO uses the box's clock.
            get { return ExpirationTime - GetServerTime(); }
        }

        public void Set(DateTimeOffset expirationTime, byte[] password)
        {
            ApplyOperationWithTime(DOOperationType.Set, BitConverter.GetBytes(ToSeconds(expirationTime)), password, CreateServerTimeLazy());
        }

        public void Set(DateTimeOffset expirationTime, string password)
        {
            Set(expirationTime, InstanceHolder070.ckr(password));
        }

        public DateTimeOffset Get(byte[] password)
        {
            // Only the expiry word is read; the start word is used by Verify alone.
            return FromSeconds(BitConverter.ToInt64(ReadBlock(RecordSize, password), 8));
        }

        public DateTimeOffset Get(string password)
        {
            return Get(InstanceHolder070.ckr(password));
        }

        public void Inc(TimeSpan time)
        {
            Inc(time, (byte[]) null);
        }

        public void Inc(TimeSpan time, byte[] password)
        {
            // This takes two box round trips and is not atomic. Set also restamps the start word
            // with the current server time. Adding a positive span to an unlimited expiry
            // (MaxValue) throws ArgumentOutOfRangeException.
            Set(Get(password) + time, password);
        }

        public void Inc(TimeSpan time, string password)
        {
            Inc(time, InstanceHolder070.ckr(password));
        }

        public void Dec(TimeSpan time)
        {
            Dec(time, (byte[]) null);
        }

        public void Dec(TimeSpan time, byte[] password)
        {
            Set(Get(password) - time, password);
        }

        public void Dec(TimeSpan time, string password)
        {
            Dec(time, InstanceHolder070.ckr(password));
        }

        protected override void ApplyOperationWithTime(DOOperationType operationType, byte[] data, byte[] password, Lazy<DateTimeOffset> serverTime)
        {
            switch (operationType)
            {
                case DOOperationType.Set:
                    // The start word takes the server time and the expiry follows, giving the
                    // 16-byte record.
                    WriteBlock(BitConverter.GetBytes(ToSeconds(serverTime.Value)).Concat(data).ToArray(), password);
                    break;
                case DOOperationType.Clear:
                    WriteBlock(new byte[RecordSize], password);
                    break;
                case DOOperationType.Unlimited:
                    // Both words hold the largest seconds value, which FromSeconds reads back as
                    // MaxValue.
                    var unlimited = BitConverter.GetBytes(ToSeconds(DateTimeOffset.MaxValue));
                    WriteBlock(unlimited.Concat(unlimited).ToArray(), password);
                    break;
                case DOOperationType.Verify:
                    var record = ReadBlock(RecordSize, password);
                    ValidateTimeRange(FromSeconds(BitConverter.ToInt64(record, 0)), FromSeconds(BitConverter.ToInt64(record, 8)), serverTime);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private static long ToSeconds(DateTimeOffset time)
        {
            return time.ToUnixTimeSeconds();
        }

        private static DateTimeOffset FromSeconds(long seconds)
        {
            // Values at or past the seconds of DateTimeOffset.MaxValue (253402300799) read back as
            // MaxValue. This covers the unlimited record and any larger value, which
            // FromUnixTimeSeconds would reject.
            return seconds >= DateTimeOffset.MaxValue.ToUnixTimeSeconds() ? DateTimeOffset.MaxValue : DateTimeOffset.FromUnixTimeSeconds(seconds);
        }
    }

    /// <summary>
    /// A count kept in box RAM; Verify and Dec take one, Inc adds one, and a count that would go
    /// below zero is refused.
    /// </summary>
    [DataContract]
    internal class CounterDO : DOIntBase
    {
        internal CounterDO() : base(DOType.Counter) { }

        protected internal CounterDO(DOType type) : base(type) { }

        protected override bool TryApplyChange(int operand, bool add, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            int value = Get(password);
            // An unlimited counter is left as it is and reports no change.
            if (value == ResourceData.GetInt(33))
                return false;
            // Operand 0 means one step, so Verify(0), or Inc through the base switch, moves the
            // count by 1.
            if (operand == 0)
                operand = 1;
            // For example, value 3 allows Dec(3), leaving 0, while Dec(4) throws.
            if (!add && value < operand)
                throw new QuareLorException(DoErrors.NoUsageCounter);
            // Set goes through EncodeValue, so a result below zero, or at or above the unlimited
            // marker, throws ArgumentOutOfRangeException. Inc can never make a counter unlimited.
            // Set also restamps the day code.
            Set(add ? value + operand : value - operand, password);
            return true;
        }

        protected override byte[] EncodeValue(int operand)
        {
            // Set cannot write the unlimited marker; only the Unlimited operation does.
            if (operand < 0 || operand >= ResourceData.GetInt(32))
                throw new ArgumentOutOfRangeException();
            return BitConverter.GetBytes((ushort) operand);
        }
    }

    /// <summary>Minutes of use kept in box RAM; Verify(n) takes n minutes.</summary>
    [DataContract]
    internal class TimeAllowedDO : CounterDO, ITimeAllowed
    {
        internal TimeAllowedDO() : base(DOType.TimeAllowed) { }

        /// <summary>
        /// Verify(n) takes n minutes, and Verify(0) takes one because of CounterDO's zero-to-one
        /// rule.
        /// </summary>
        public void Verify(int value)
        {
            Verify(value, (byte[]) null);
        }

        public void Verify(int value, byte[] password)
        {
            Dec(value, password);
        }

        public void Verify(int value, string password)
        {
            Verify(value, InstanceHolder070.ckr(password));
        }
    }

    /// <summary>The MD5 hash of a password kept in box RAM; Verify refuses another password.</summary>
    [DataContract]
    internal class PasswordHashDO : ClientDataObject, IPasswordHash
    {
        private const int HashSize = 16;

        internal PasswordHashDO() : base(DOType.PasswordHash, 0) { }

        public void Set(string value)
        {
            Set(value, (byte[]) null);
        }

        public void Set(string value, byte[] password)
        {
            ApplyOperationWithTime(DOOperationType.Set, Hash(value), password, CreateServerTimeLazy());
        }

        public void Set(string value, string password)
        {
            Set(value, CryptoboxSession.PasswordToKey(password));
        }

        public void Verify(string value)
        {
            Verify(value, (byte[]) null);
        }

        public void Verify(string value, byte[] password)
        {
            ApplyOperationWithTime(DOOperationType.Verify, Hash(value), password, CreateServerTimeLazy());
        }

        public void Verify(string value, string password)
        {
            Verify(value, CryptoboxSession.PasswordToKey(password));
        }

        internal static byte[] Hash(string value)
        {
            // A null value hashes as the empty string, so Set(null) and Set("") store the same
            // digest.
            using (var md5 = MD5.Create())
                return md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        protected override void ApplyOperationWithTime(DOOperationType operationType, byte[] data, byte[] password, Lazy<DateTimeOffset> serverTime)
        {
            switch (operationType)
            {
                case DOOperationType.Set:
                    // Hash always returns sixteen bytes, so the fallback applies only to data from
                    // other callers of this method.
                    WriteBlock(data.Length == HashSize ? data : Hash(null), password);
                    break;
                case DOOperationType.Clear:
                    WriteBlock(new byte[HashSize], password);
                    break;
                case DOOperationType.Verify:
                    // The digest is compared byte for byte, so any difference in the value,
                    // including letter case, fails.
                    if (!ReadBlock(HashSize, password).SequenceEqual(data))
                        throw new QuareLorException(DoErrors.HashError);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// An integer object that the box keeps and operates on; Set and Inc are signed by the
    /// distributor.
    /// </summary>
    [DataContract]
    internal class CryptoCounterDO : ServerDataObject, ICDOIntBase, ICryptoTimeAllowed
    {
        private const int ValueSize = 4;

        internal CryptoCounterDO() : this(DOType.CryptoCounter) { }

        // The box knows each object it keeps by its number: one per type here.
        protected internal CryptoCounterDO(DOType type) : base(type, 0x100 + (int) type) { }

        /// <summary>
        /// There is no setter, because every Set needs a distributor signature.
        /// </summary>
        public int Value
        {
            get { return Get((byte[]) null); }
        }

        public void Set(int value, byte[] signature)
        {
            Set(value, signature, (byte[]) null);
        }

        public void Set(int value, byte[] signature, byte[] password)
        {
            // The full signed Int32 is sent, so negative values are not refused on the client as
            // they are in CounterDO.
            ApplySigned(DOOperationType.Set, BitConverter.GetBytes(value), signature, password);
        }

        public void Set(int value, byte[] signature, string password)
        {
            Set(value, signature, InstanceHolder070.ckr(password));
        }

        public int Get(byte[] password)
        {
            var size = ValueSize;
            return BitConverter.ToInt32(ProcessBytes(ref size, 0, password), 0);
        }

        public int Get(string password)
        {
            return Get(InstanceHolder070.ckr(password));
        }

        public void Inc(int value, byte[] signature)
        {
            Inc(value, signature, (byte[]) null);
        }

        public void Inc(int value, byte[] signature, byte[] password)
        {
            ApplySigned(DOOperationType.Inc, BitConverter.GetBytes(value), signature, password);
        }

        public void Inc(int value, byte[] signature, string password)
        {
            Inc(value, signature, InstanceHolder070.ckr(password));
        }

        public void Dec(int value)
        {
            Dec(value, (byte[]) null);
        }

        public void Dec(int value, byte[] password)
        {
            // Dec and Verify carry no signature; only Set and Inc are signed.
            ApplyOperationRaw(DOOperationType.Dec, BitConverter.GetBytes(value), ValueSize, password);
        }

        public void Dec(int value, string password)
        {
            Dec(value, InstanceHolder070.ckr(password));
        }

        public void Verify(int value)
        {
            Verify(value, (byte[]) null);
        }

        public void Verify(int value, byte[] password)
        {
            ApplyOperationRaw(DOOperationType.Verify, BitConverter.GetBytes(value), ValueSize, password);
        }

        public void Verify(int value, string password)
        {
            Verify(value, InstanceHolder070.ckr(password));
        }

        protected void ApplySigned(DOOperationType operationType, byte[] data, byte[] signature, byte[] password)
        {
            // The length passed is that of the whole payload built from data and signature.
            var payload = BuildSignedPayload(data, signature);
            ApplyOperationRaw(operationType, payload, payload.Length, password);
        }

        protected override void ApplyOperationWithSignature(DOOperationType operationType, byte[] signature, byte[] password)
        {
            // Signature-only operations carry empty data.
            ApplySigned(operationType, new byte[0], signature, password);
        }
    }

    [DataContract]
    internal class CryptoNumberOfDaysDO : CryptoCounterDO
    {
        internal CryptoNumberOfDaysDO() : base(DOType.CryptoNumberOfDays) { }
    }

    [DataContract]
    internal class CryptoExpirationDateRelativeDO : CryptoCounterDO
    {
        internal CryptoExpirationDateRelativeDO() : base(DOType.CryptoExpirationDateRelative) { }
    }

    [DataContract]
    internal class CryptoTimeAllowedDO : CryptoCounterDO
    {
        internal CryptoTimeAllowedDO() : base(DOType.CryptoTimeAllowed) { }
    }

    /// <summary>A signed expiry that the box keeps, in Unix seconds on the box's clock.</summary>
    [DataContract]
    internal class CryptoExpirationDateTimeDO : CryptoCounterDO, ICryptoExpirationDateTime
    {
        internal CryptoExpirationDateTimeDO() : base(DOType.CryptoExpirationDateTime) { }

        public DateTimeOffset ExpirationTime
        {
            get { return Get((byte[]) null); }
        }

        public TimeSpan TimeLeft
        {
            // Uses the box's own clock, unlike ExpirationDateAndTimeDO.TimeLeft.
            get { return ExpirationTime - InstanceHolder025.chf(BoxHandle.Handle).GetBoxTime(BoxHandle.Handle); }
        }

        public void Set(DateTimeOffset expirationTime, byte[] signature)
        {
            Set(expirationTime, signature, (byte[]) null);
        }

        public void Set(DateTimeOffset expirationTime, byte[] signature, byte[] password)
        {
            ApplySigned(DOOperationType.Set, CryptoSignatureCreator.ToBytes(expirationTime), signature, password);
        }

        public void Set(DateTimeOffset expirationTime, byte[] signature, string password)
        {
            Set(expirationTime, signature, InstanceHolder070.ckr(password));
        }

        /// <summary>
        /// The new keyword hides the int Get of CryptoCounterDO. Calls through a CryptoCounterDO
        /// reference, including Value, still read only four bytes as an int.
        /// </summary>
        public new DateTimeOffset Get(byte[] password)
        {
            var size = 8;
            // There is no clamp here, unlike ExpirationDateAndTimeDO, so a stored value outside
            // the DateTimeOffset range throws ArgumentOutOfRangeException.
            return DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt64(ProcessBytes(ref size, 0, password), 0));
        }

        public new DateTimeOffset Get(string password)
        {
            return Get(InstanceHolder070.ckr(password));
        }

        public void Inc(TimeSpan time, byte[] signature)
        {
            Inc(time, signature, (byte[]) null);
        }

        public void Inc(TimeSpan time, byte[] signature, byte[] password)
        {
            ApplySigned(DOOperationType.Inc, CryptoSignatureCreator.ToBytes(time), signature, password);
        }

        public void Inc(TimeSpan time, byte[] signature, string password)
        {
            Inc(time, signature, InstanceHolder070.ckr(password));
        }

        public void Dec(TimeSpan time)
        {
            Dec(time, (byte[]) null);
        }

        public void Dec(TimeSpan time, byte[] password)
        {
            // The size is 8, matching the eight-byte expiry that Get reads.
            ApplyOperationRaw(DOOperationType.Dec, CryptoSignatureCreator.ToBytes(time), 8, password);
        }

        public void Dec(TimeSpan time, string password)
        {
            Dec(time, InstanceHolder070.ckr(password));
        }
    }

    /// <summary>A signed password whose hash the box keeps and checks.</summary>
    [DataContract]
    internal class CryptoPasswordHashDO : CryptoCounterDO, ICryptoPasswordHash
    {
        internal CryptoPasswordHashDO() : base(DOType.CryptoPasswordHash) { }

        public void Set(string value, byte[] signature)
        {
            Set(value, signature, (byte[]) null);
        }

        public void Set(string value, byte[] signature, byte[] password)
        {
            ApplySigned(DOOperationType.Set, CryptoSignatureCreator.ToBytes(value), signature, password);
        }

        public void Set(string value, byte[] signature, string password)
        {
            // String passwords here go through CryptoboxSession.PasswordToKey rather than
            // InstanceHolder070.ckr.
            Set(value, signature, CryptoboxSession.PasswordToKey(password));
        }

        public void Verify(string value)
        {
            Verify(value, (byte[]) null);
        }

        public void Verify(string value, byte[] password)
        {
            var data = CryptoSignatureCreator.ToBytes(value);
            // Verify is unsigned; only Set carries a signature.
            ApplyOperationRaw(DOOperationType.Verify, data, data.Length, password);
        }

        public void Verify(string value, string password)
        {
            Verify(value, CryptoboxSession.PasswordToKey(password));
        }
    }

    [DataContract]
    internal class CryptoServerBindingDO : ServerBinding, ICryptoBinding
    {
        internal CryptoServerBindingDO() : base(DOType.CryptoServerBinding) { }

        protected override void ApplyOperationWithSignature(DOOperationType operationType, byte[] signature, byte[] password)
        {
            var payload = BuildSignedPayload(new byte[0], signature);
            ApplyOperationRaw(operationType, payload, payload.Length, password);
        }
    }

    [DataContract]
    internal class CryptoClientBindingDO : CryptoServerBindingDO
    {
        /// <summary>
        /// Always throws, so this type cannot be instantiated.
        /// </summary>
        internal CryptoClientBindingDO()
        {
            throw new NotSupportedException();
        }
    }

    [DataContract]
    internal class CryptoServerGeoLicenseDO : ServerGeoLicense, ICryptoGeoLicense
    {
        internal CryptoServerGeoLicenseDO() : base(DOType.CryptoServerGeoLicense) { }

        public void Set(GeoData geoData, byte[] signature)
        {
            var payload = BuildSignedPayload(QuareLor.Local.GeneralFfi.StructToBytes(geoData), signature);
            // Set always passes a null password.
            ApplyOperationRaw(DOOperationType.Set, payload, payload.Length, null);
        }

        public GeoData Get()
        {
            return Get(0);
        }

        protected override void ApplyOperationWithSignature(DOOperationType operationType, byte[] signature, byte[] password)
        {
            var payload = BuildSignedPayload(new byte[0], signature);
            ApplyOperationRaw(operationType, payload, payload.Length, password);
        }
    }

    [DataContract]
    internal class CryptoClientGeoLicenseDO : CryptoServerGeoLicenseDO
    {
        /// <summary>
        /// The constructor always throws, so this type cannot be instantiated either.
        /// </summary>
        internal CryptoClientGeoLicenseDO()
        {
            throw NotSupportedErrors.Create();
        }
    }
}
