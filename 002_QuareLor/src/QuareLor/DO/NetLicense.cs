/*
 * Network license count held in the box's application licenses rule rather than in a data block.
 * Get reads the rule through BoxHandle.Handle.GetAppLicenses, and Set writes it through
 * SetAppLicenses with an admin password. The two sides spell one count differently: Set stores
 * ResourceData.GetInt(33) as -1, and Get reports a stored ResourceData.GetInt(45) as
 * ResourceData.GetInt(33). Inc and Dec go through ApplyNetLicenseChanges, and
 * ApplyOperationWithTime maps each operation type to a new rule before writing it.
 */
using System;
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.CBIOS;
using QuareLor.DO.Internal.SecureOperations;

namespace QuareLor.DO
{
    [DataContract]
    class NetLicense: DOIntBase, INetLicense
    {
        internal NetLicense(): base((DOType) ResourceData.GetInt(14), 0, true)
        {
            // The object is pinned to RAM1.
            Ram = RAMType.RAM1;
        }

        public void Set(AppLicensesRule ruleAppLic, byte[] adminPassword)
        {
            int prevLicenses = ruleAppLic.LicensesCount;

            // The GetInt(33) value, the one the Unlimited operation produces, is written as -1 and
            // skips validation. Every other count must pass CheckOperandValue first.
            if(prevLicenses == ResourceData.GetInt(33))
                ruleAppLic.LicensesCount = -1;
            else
                CheckOperandValue(ruleAppLic.LicensesCount);

            BoxHandle.Handle.SetAppLicenses(ruleAppLic, adminPassword);
        }
        public void Set(AppLicensesRule ruleAppLic, string adminPassword)
        {
            Set(ruleAppLic, InstanceHolder070.StringToBytes(adminPassword));
        }
        public AppLicensesRule Get()
        {
            AppLicensesRule ruleAppLic = BoxHandle.Handle.GetAppLicenses();
            
            // Translates the stored form back, so callers see GetInt(33) rather than GetInt(45).
            if(ruleAppLic.LicensesCount == ResourceData.GetInt(45))
                ruleAppLic.LicensesCount = ResourceData.GetInt(33);

            return ruleAppLic;
        }

        public override int Get(byte[] password)
        {
            return Get().LicensesCount;
        }

        /// <summary>
        /// A valid count is GetInt(33), or any value from 0 up to but not including GetInt(45).
        /// </summary>
        private void CheckOperandValue(int operand)
        {
            if (operand < 0)
                throw ErrorFactory.Create();
            if (operand == ResourceData.GetInt(33))
                return;
            if (operand >= ResourceData.GetInt(45))
                throw ErrorFactory.Create();
        }
        protected override byte[] EncodeValue(int operand)
        {
            CheckOperandValue(operand);
            // The check runs before the cast, so the value fits the two bytes written.
            return BitConverter.GetBytes((ushort)operand);
        }

        AppLicensesRule ApplyNetLicenseChanges(int count, bool isAdd)
        {
            var license = Get();

            // Counts equal to GetInt(33) or zero cannot be stepped, and both throw the rule error.
            if (license.LicensesCount == ResourceData.GetInt(33))
                throw RuleErrors.CheckForRule();
            if (license.LicensesCount == 0)
                throw RuleErrors.CheckForRule();

            // Example: a count of 5 with Dec 7 gives -2, which is clamped to 0. An Inc that lands
            // exactly on GetInt(33) is lowered by one, so stepping never produces that value.
            license.LicensesCount += (isAdd ? 1 : -1) * count;

            if (license.LicensesCount < 0)
                license.LicensesCount = 0;
            else if (license.LicensesCount == ResourceData.GetInt(33))
                --license.LicensesCount;

            return license;
        }

        protected override bool TryApplyChange(int operand, bool add, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            // The password is passed on as the admin password for SetAppLicenses.
            Set(ApplyNetLicenseChanges(operand, add), password);
            return false;
        }

        protected override void ApplyOperationWithTime(DOOperationType methodId, byte[] operand, byte[] password, Lazy<DateTimeOffset> timestamp)
        {
            AppLicensesRule newAppLic;
            // A null or empty operand means a count of 1. Otherwise the first two bytes are read
            // as an unsigned 16-bit count.
            var count = (operand == null || operand.Length == 0) ? (ushort) 1 : BitConverter.ToUInt16(operand, 0);

            switch (methodId)
            {
                case DOOperationType.Set:
                    newAppLic = Get();
                    // Set keeps the other rule fields and replaces only the count, without
                    // CheckOperandValue.
                    newAppLic.LicensesCount = count;
                    break;
                case DOOperationType.Inc:
                    newAppLic = ApplyNetLicenseChanges(count, true);
                    break;
                case DOOperationType.Dec:
                    newAppLic = ApplyNetLicenseChanges(count, false);
                    break;
                case DOOperationType.Clear:
                    // Clear writes a default rule.
                    newAppLic = default(AppLicensesRule);
                    break;
                case DOOperationType.Unlimited:
                    newAppLic = new AppLicensesRule { LicensesCount = ResourceData.GetInt(33) };
                    break;
                default:
                    // Any other operation type throws.
                    throw InstanceHolder074.Create();
            }

            Set(newAppLic, password);
        }        
    }
}
