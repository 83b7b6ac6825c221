// Stand-in for the licence-code library that 003_App's LicenseCodeObject derives from (CryptoLicense): only
// the members LicenseCodeObject calls. A licence code is base64 of [2-byte big-endian payload length]
// [payload: UTF-8 "Name=Value" lines][RSA PKCS#1 SHA-256 signature of the payload]; the validation key is
// the RSA public key as <RSAKeyValue> XML. A code counts only if its signature verifies against that key;
// then its fields (dates, limits, features, machine code, user data) are read and its limits kept, with
// usage kept beside the stored code. Codes are stored in a file or in the registry, through the same advapi32
// calls as 003_App's RegistryNative (under Mono the stand-in stubs/advapi32, mapped in by this assembly's config).
// No key pair is made anywhere, so no code verifies: Status tells why each is refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
    [Flags]
    public enum LicenseStatus
    {
        Valid = 0,
        Expired = 1,
        InstancesExceeded = 2,
        MachineCodeInvalid = 4,
        /// <summary>No licence code was given.</summary>
        NotApplied = 8,
        /// <summary>The code is not base64 of a payload and a signature.</summary>
        CodeMalformed = 16,
        /// <summary>The validation key is missing or not an RSA public key.</summary>
        ValidationKeyInvalid = 32,
        /// <summary>The signature does not verify against the validation key.</summary>
        SignatureInvalid = 64,
    }

    public enum LicenseStorageMode
    {
        None,
        ToFile,
        ToRegistry,
        ToAssembly,
        ToIsolatedStorage,
    }

    public class CryptoLicense : IDisposable
    {
        private static readonly Dictionary<string, int> instances = new Dictionary<string, int>();
        private string licenseCode;
        private Dictionary<string, string> fields;
        private LicenseStatus? status = LicenseStatus.NotApplied;
        private bool counted;
        private DateTime started;
        private DateTime firstUsed, lastUsed;
        private int uniqueDays, executions, cumulativeMinutes;

        public CryptoLicense() { }

        public CryptoLicense(string validationKey) => ValidationKey = validationKey;

        public CryptoLicense(string licenseCode, string validationKey)
        {
            ValidationKey = validationKey;
            LicenseCode = licenseCode;
        }

        public CryptoLicense(LicenseStorageMode mode, string validationKey)
            : this(mode, null, validationKey) { }

        public CryptoLicense(LicenseStorageMode mode, string storagePath, string validationKey)
        {
            ValidationKey = validationKey;
            StorageMode = mode;
            string id = validationKey == null ? "default" : BitConverter.ToString(Hash(Encoding.UTF8.GetBytes(validationKey)), 0, 8).Replace("-", "");
            FileStoragePath = mode == LicenseStorageMode.ToFile && storagePath != null ? storagePath
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Licenses", id + ".lic");
            RegistryStoragePath = mode == LicenseStorageMode.ToRegistry && storagePath != null ? storagePath
                : @"HKEY_CURRENT_USER\Software\Licenses\" + id;
            AssemblyStoragePath = mode == LicenseStorageMode.ToAssembly ? storagePath : null;
            IsolatedStoragePath = mode == LicenseStorageMode.ToIsolatedStorage ? storagePath : null;
        }

        public event EventHandler RunTimeExceeded;

        public event EventHandler CumulativeRunTimeExceeded;

        /// <summary>Setting a code reads and verifies it afresh.</summary>
        public string LicenseCode
        {
            get => licenseCode;
            set
            {
                Release();
                licenseCode = value;
                status = Verify(value, ValidationKey, out LicenseStatus refusal) ? (LicenseStatus?)null : refusal;
            }
        }

        public string ValidationKey { get; }
        public LicenseStorageMode StorageMode { get; }
        public string RegistryStoragePath { get; }
        public string FileStoragePath { get; }
        public string AssemblyStoragePath { get; }
        public string IsolatedStoragePath { get; }

        public string UserData => Text("UserData");
        public int Features => (int)Number("Features");
        public long ID => Number("ID");
        public byte[] MachineCode => Has("MachineCode") ? Convert.FromBase64String(Text("MachineCode")) : null;
        public string MachineCodeAsString => Text("MachineCode");
        public DateTime DateGenerated => Has("DateGenerated") ? Date("DateGenerated") : DateTime.MinValue;
        public DateTime DateExpires => Has("DateExpires") ? Date("DateExpires") : DateTime.MinValue;
        public DateTime DateLastUsed => lastUsed;

        public bool DetectDateRollback => Flag("DetectDateRollback");
        public bool DisallowInRemoteSession => Flag("DisallowInRemoteSession");
        public bool EnableAntiDebuggerProtection => Flag("EnableAntiDebuggerProtection");
        public bool EnableTamperChecking => Flag("EnableTamperChecking");
        public bool ValidAtDesignTime => Flag("ValidAtDesignTime");
        public bool ValidAtRunTime => Flag("ValidAtRunTime");
        public bool HasSeparateRuntimeLicense => Flag("HasSeparateRuntimeLicense");

        public bool HasDateExpires => Has("DateExpires");
        public bool HasMachineCode => Has("MachineCode");
        public bool HasMaxActivations => Has("MaxActivations");
        public bool HasMaxCumulativeRuntime => Has("MaxCumulativeRuntime");
        public bool HasMaxExecutions => Has("MaxExecutions");
        public bool HasMaxInstances => Has("MaxInstances");
        public bool HasMaxRuntime => Has("MaxRuntime");
        public bool HasMaxUniqueUsageDays => Has("MaxUniqueUsageDays");
        public bool HasMaxUsageDays => Has("MaxUsageDays");
        public bool HasNumberOfUsers => Has("NumberOfUsers");
        public bool HasUserData => Has("UserData");

        public short MaxActivations => (short)Number("MaxActivations");
        public short MaxCumulativeRuntime => (short)Number("MaxCumulativeRuntime");
        public short MaxExecutions => (short)Number("MaxExecutions");
        public short MaxInstances => (short)Number("MaxInstances");
        public short MaxRuntime => (short)Number("MaxRuntime");
        public short MaxUniqueUsageDays => (short)Number("MaxUniqueUsageDays");
        public short MaxUsageDays => (short)Number("MaxUsageDays");
        public short NumberOfUsers => (short)Number("NumberOfUsers");

        public short CurrentInstances
        {
            get { lock (instances) return (short)(fields != null && instances.TryGetValue(licenseCode, out int n) ? n : 0); }
        }

        public short CurrentRuntime => (short)(counted ? (DateTime.Now - started).TotalMinutes : 0);
        /// <summary>Whole days since the first use, and the distinct earlier days of use, so a limit of n allows n days.</summary>
        public short CurrentUsageDays => (short)(counted ? (DateTime.Today - firstUsed.Date).Days : 0);
        public short CurrentUniqueUsageDays => (short)uniqueDays;

        public short RemainingCumulativeRuntime => Remaining(MaxCumulativeRuntime, cumulativeMinutes + CurrentRuntime);
        public short RemainingExecutions => Remaining(MaxExecutions, executions);
        public short RemainingInstances => Remaining(MaxInstances, CurrentInstances);
        public short RemainingRuntime => Remaining(MaxRuntime, CurrentRuntime);
        public short RemainingUniqueUsageDays => Remaining(MaxUniqueUsageDays, CurrentUniqueUsageDays);
        public short RemainingUsageDays => Remaining(MaxUsageDays, CurrentUsageDays);

        /// <summary>
        /// A refused code keeps its refusal; a verified one is checked against its machine code, dates and
        /// limits, and its use is counted once per object.
        /// </summary>
        public LicenseStatus Status
        {
            get
            {
                if (status.HasValue)
                    return status.Value;

                if (!counted)
                    Count();

                LicenseStatus s = LicenseStatus.Valid;
                if (HasMachineCode && !IsMachineCodeValid())
                    s |= LicenseStatus.MachineCodeInvalid;
                if ((HasDateExpires && DateTime.Now > DateExpires) || (DetectDateRollback && DateTime.Now < lastUsed)
                    || (HasMaxUsageDays && RemainingUsageDays == 0) || (HasMaxUniqueUsageDays && RemainingUniqueUsageDays == 0)
                    || (HasMaxExecutions && executions > MaxExecutions))
                    s |= LicenseStatus.Expired;
                if (HasMaxRuntime && RemainingRuntime == 0)
                {
                    s |= LicenseStatus.Expired;
                    RunTimeExceeded?.Invoke(this, EventArgs.Empty);
                }
                if (HasMaxCumulativeRuntime && RemainingCumulativeRuntime == 0)
                {
                    s |= LicenseStatus.Expired;
                    CumulativeRunTimeExceeded?.Invoke(this, EventArgs.Empty);
                }
                if (HasMaxInstances && CurrentInstances > MaxInstances)
                    s |= LicenseStatus.InstancesExceeded;

                status = s;
                return s;
            }
        }

        public void ResetStatus()
        {
            if (fields != null)
                status = null;
        }

        /// <summary>A verified code with a time or usage limit is an evaluation licence.</summary>
        public bool IsEvaluationLicense() => fields != null && (HasDateExpires || HasMaxUsageDays || HasMaxUniqueUsageDays
            || HasMaxExecutions || HasMaxRuntime || HasMaxCumulativeRuntime);

        /// <summary>Feature n (1-based) is bit n-1 of Features of a verified code.</summary>
        public bool IsFeaturePresentEx(int feature) => fields != null && feature >= 1 && feature <= 32 && (Features >> (feature - 1) & 1) == 1;

        /// <summary>Reads user data as "Name=Value" lines.</summary>
        public Hashtable ParseUserData(string userData)
        {
            Hashtable table = new Hashtable();

            foreach (string line in (userData ?? "").Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    table[line.Substring(0, i)] = line.Substring(i + 1).TrimEnd('\r');
            }

            return table;
        }

        /// <summary>Applies a code; with save set, a code that is valid is also stored.</summary>
        public bool Apply(string licenseCode, bool save)
        {
            LicenseCode = licenseCode;
            bool valid = Status == LicenseStatus.Valid;

            if (valid && save)
                Save();

            return valid;
        }

        public string GetLocalMachineCodeAsString() => Convert.ToBase64String(GetLocalMachineCode());

        public virtual byte[] GetLocalMachineCode() => Hash(Encoding.UTF8.GetBytes(Environment.MachineName));

        public virtual bool IsMachineCodeValid()
        {
            byte[] code = MachineCode, local = GetLocalMachineCode();
            return code != null && Convert.ToBase64String(code) == Convert.ToBase64String(local);
        }

        /// <summary>Reads the stored code; true when one was found.</summary>
        public virtual bool Load()
        {
            byte[] data = LoadCustomInfo();

            if (data == null)
                return false;

            LicenseCode = Encoding.UTF8.GetString(data);
            return true;
        }

        public virtual bool Save()
        {
            if (StorageMode == LicenseStorageMode.None || licenseCode == null)
                return false;

            SaveCustomInfo(Encoding.UTF8.GetBytes(licenseCode));
            return true;
        }

        /// <summary>Deletes the stored code and its usage, and in the registry their key; true when a code was stored.</summary>
        public virtual bool Remove()
        {
            bool stored = Read("LicenseCode") != null;
            Delete("LicenseCode");
            Delete("Usage");
            if (StorageMode == LicenseStorageMode.ToRegistry)
                RegDeleteKey(RootKey, SubKey);
            return stored;
        }

        protected virtual byte[] LoadCustomInfo() => Read("LicenseCode");

        protected virtual void SaveCustomInfo(byte[] info) => Write("LicenseCode", info);

        /// <summary>Usage as "first use ticks;last use ticks;unique days;executions;cumulative minutes".</summary>
        protected virtual byte[] LoadEvaluationInfo() => Read("Usage");

        protected virtual void SaveEvaluationInfo(byte[] info) => Write("Usage", info);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Release();
        }

        private bool Verify(string code, string key, out LicenseStatus refusal)
        {
            fields = null;
            refusal = LicenseStatus.NotApplied;
            if (string.IsNullOrEmpty(code))
                return false;

            byte[] raw;
            try
            {
                raw = Convert.FromBase64String(code.Trim());
            }
            catch (FormatException)
            {
                raw = new byte[0];
            }

            int length = raw.Length < 2 ? -1 : raw[0] << 8 | raw[1];
            if (length < 0 || raw.Length < 2 + length)
            {
                refusal = LicenseStatus.CodeMalformed;
                return false;
            }

            byte[] payload = new byte[length], signature = new byte[raw.Length - 2 - length];
            Array.Copy(raw, 2, payload, 0, length);
            Array.Copy(raw, 2 + length, signature, 0, signature.Length);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    rsa.FromXmlString(key);
                }
                catch (Exception e) when (e is CryptographicException || e is ArgumentNullException || e is System.Security.XmlSyntaxException)
                {
                    refusal = LicenseStatus.ValidationKeyInvalid;
                    return false;
                }

                bool verified;
                try
                {
                    verified = signature.Length > 0 && rsa.VerifyData(payload, "SHA256", signature);
                }
                catch (CryptographicException)
                {
                    verified = false;
                }

                if (!verified)
                {
                    refusal = LicenseStatus.SignatureInvalid;
                    return false;
                }
            }

            fields = new Dictionary<string, string>();
            foreach (string line in Encoding.UTF8.GetString(payload).Split('\n'))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    fields[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
            }

            return true;
        }

        /// <summary>Counts this object as one instance and one execution of the verified code.</summary>
        private void Count()
        {
            counted = true;
            started = DateTime.Now;
            lock (instances)
                instances[licenseCode] = (instances.TryGetValue(licenseCode, out int n) ? n : 0) + 1;

            string[] usage = Encoding.UTF8.GetString(LoadEvaluationInfo() ?? new byte[0]).Split(';');
            firstUsed = usage.Length == 5 ? new DateTime(long.Parse(usage[0])) : started;
            lastUsed = usage.Length == 5 ? new DateTime(long.Parse(usage[1])) : DateTime.MinValue;
            uniqueDays = usage.Length == 5 ? int.Parse(usage[2]) + (lastUsed.Date == started.Date ? 0 : 1) : 0;
            executions = (usage.Length == 5 ? int.Parse(usage[3]) : 0) + 1;
            cumulativeMinutes = usage.Length == 5 ? int.Parse(usage[4]) : 0;
            SaveUsage(started);
        }

        private void SaveUsage(DateTime used)
        {
            if (StorageMode == LicenseStorageMode.ToFile || StorageMode == LicenseStorageMode.ToRegistry)
                SaveEvaluationInfo(Encoding.UTF8.GetBytes(string.Join(";", firstUsed.Ticks, used.Ticks, uniqueDays, executions, cumulativeMinutes)));
        }

        /// <summary>Ends this object's count and adds its run time to the cumulative run time.</summary>
        private void Release()
        {
            if (!counted)
                return;

            counted = false;
            cumulativeMinutes += (int)(DateTime.Now - started).TotalMinutes;
            SaveUsage(DateTime.Now);
            lock (instances)
                instances[licenseCode]--;
        }

        private bool Has(string name) => fields != null && fields.ContainsKey(name);

        private string Text(string name) => Has(name) ? fields[name] : null;

        private long Number(string name) => Has(name) ? long.Parse(fields[name]) : 0;

        private bool Flag(string name) => Has(name) && bool.Parse(fields[name]);

        private DateTime Date(string name) => DateTime.Parse(fields[name], System.Globalization.CultureInfo.InvariantCulture);

        private static short Remaining(short max, int used) => (short)Math.Max(0, max - used);

        private static byte[] Hash(byte[] data)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(data);
        }

        /// <summary>File storage keeps a file per item ("path", "path.Usage"); registry storage a value per item.</summary>
        private byte[] Read(string item)
        {
            if (StorageMode == LicenseStorageMode.ToFile)
            {
                string file = FilePath(item);
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            }

            if (StorageMode != LicenseStorageMode.ToRegistry || OpenKey(false, out IntPtr key) != 0)
                return null;

            try
            {
                int size = 0;
                if (RegQueryValueEx(key, item, IntPtr.Zero, out int type, null, ref size) != 0)
                    return null;
                byte[] data = new byte[size];
                return RegQueryValueEx(key, item, IntPtr.Zero, out type, data, ref size) == 0 ? data : null;
            }
            finally
            {
                RegCloseKey(key);
            }
        }

        /// <summary>
        /// Only ToFile and ToRegistry are stored in this stub. ToAssembly and ToIsolatedStorage
        /// throw NotSupportedException here, and Read finds nothing for them, whereas the library
        /// stores codes in the assembly or in isolated storage when those modes are chosen.
        /// </summary>
        private void Write(string item, byte[] data)
        {
            if (StorageMode == LicenseStorageMode.ToFile)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileStoragePath)));
                File.WriteAllBytes(FilePath(item), data);
            }
            else if (StorageMode == LicenseStorageMode.ToRegistry)
            {
                int result = OpenKey(true, out IntPtr key);
                if (result == 0)
                {
                    result = RegSetValueEx(key, item, 0, RegBinary, data, data.Length);
                    RegCloseKey(key);
                }
                if (result != 0)
                    throw new Win32Exception(result);
            }
            else
                throw new NotSupportedException("The stand-in stores codes in a file or in the registry only.");
        }

        private void Delete(string item)
        {
            if (StorageMode == LicenseStorageMode.ToFile)
                File.Delete(FilePath(item));
            else if (StorageMode == LicenseStorageMode.ToRegistry && OpenKey(false, out IntPtr key) == 0)
            {
                RegDeleteValue(key, item);
                RegCloseKey(key);
            }
        }

        /// <summary>Opens, or creates, the key at RegistryStoragePath under HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER; returns the error code.</summary>
        private int OpenKey(bool create, out IntPtr key)
        {
            return create ? RegCreateKeyEx(RootKey, SubKey, 0, null, 0, KeyAllAccess, IntPtr.Zero, out key, out int disposition)
                : RegOpenKeyEx(RootKey, SubKey, 0, KeyAllAccess, out key);
        }

        private IntPtr RootKey => new IntPtr(RegistryStoragePath.StartsWith("HKEY_LOCAL_MACHINE") ? unchecked((int)0x80000002) : unchecked((int)0x80000001));

        private string SubKey => RegistryStoragePath.Substring(RegistryStoragePath.IndexOf('\\') + 1);

        private const int KeyAllAccess = 0xF003F, RegBinary = 3;

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegCreateKeyEx(IntPtr key, string subKey, int reserved, string keyClass, int options, int access, IntPtr security, out IntPtr result, out int disposition);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegOpenKeyEx(IntPtr key, string subKey, int options, int access, out IntPtr result);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegQueryValueEx(IntPtr key, string name, IntPtr reserved, out int type, byte[] data, ref int size);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegSetValueEx(IntPtr key, string name, int reserved, int type, byte[] data, int size);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegDeleteValue(IntPtr key, string name);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        private static extern int RegDeleteKey(IntPtr key, string subKey);

        [DllImport("advapi32.dll")]
        private static extern int RegCloseKey(IntPtr key);

        private string FilePath(string item) => item == "LicenseCode" ? FileStoragePath : FileStoragePath + "." + item;
    }
}
