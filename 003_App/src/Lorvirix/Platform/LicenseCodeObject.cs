#pragma warning disable 1591

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using LogicNP.CryptoLicensing;
using App.Core;

namespace Lorvirix.Platform
{
	internal sealed partial class LicenseCodeObject : CryptoLicense, ILicenseCodeObject, ILicenseObject, System.IDisposable
	{
		/// <summary>
		/// Plain license code given at construction; it is what LoadCore falls back to when no
		/// stored code can be read.
		/// </summary>
		private SecureString evaluationCode;
		private LicenseCodeStorageMechanism storageMechanism;
		private SecureString validationKey;

		public LicenseCodeObject()
			: base() => Initialize();

		public LicenseCodeObject(string validationKey)
			: base(validationKey)
		{
			// Kept as a SecureString because CreateCryptoAlgorithm reads it back to derive the
			// registry encryption key.
			this.validationKey = CultureContext.ToSecureString(validationKey);

			Initialize();
		}

		public LicenseCodeObject(string validationKey, string licenseCode)
			: base(licenseCode, validationKey)
		{
			this.validationKey = CultureContext.ToSecureString(validationKey);
			this.evaluationCode = CultureContext.ToSecureString(licenseCode);

			Initialize();
		}

		public LicenseCodeObject(int storage, int storageMechanism, string validationKey)
			: base((LicenseStorageMode)storage, validationKey)
		{
			this.storageMechanism = (LicenseCodeStorageMechanism)storageMechanism;
			this.validationKey = CultureContext.ToSecureString(validationKey);

			Initialize();
		}

		public LicenseCodeObject(int storage, int storageMechanism, string storagePath, string validationKey)
			: base((LicenseStorageMode)storage, storagePath, validationKey)
		{
			this.storageMechanism = (LicenseCodeStorageMechanism)storageMechanism;
			this.validationKey = CultureContext.ToSecureString(validationKey);

			Initialize();
		}

		public LicenseCodeObject(int storage, int storageMechanism, string storagePath, string validationKey, string licenseCode)
			: base((LicenseStorageMode)storage, storagePath, validationKey)
		{
			this.storageMechanism = (LicenseCodeStorageMechanism)storageMechanism;
			this.validationKey = CultureContext.ToSecureString(validationKey);
			this.evaluationCode = CultureContext.ToSecureString(licenseCode);
			// Assigned before Initialize, so the code is in place before the run-time handlers are
			// attached.
			LicenseCode = licenseCode;

			Initialize();
		}

		public event EventHandler Changed;

		public event EventHandler Expired;

		public string EvaluationCode => SecureStringReader.ReadString(evaluationCode);

		int ILicenseObject.Features => (int)Features;

		/// <summary>
		/// Reports exceeded only when the license sets an instance limit; without a limit this is
		/// always false.
		/// </summary>
		public bool HasMaxInstancesExceeded
		{
			get
			{
				if (HasMaxInstances)
					return (Status & LicenseStatus.InstancesExceeded) == LicenseStatus.InstancesExceeded;

				return false;
			}
		}

		public bool IsEvaluation => IsEvaluationLicense();

		public bool IsExpired
		{
			get
			{
				// Status is reset first so the expiry check reflects the current time and counters
				// rather than an earlier read.
				ResetStatus();

				// A usage-day limit with zero days left counts as expired even when Status has no
				// Expired flag.
				if (HasMaxUsageDays && RemainingUsageDays == unchecked((short)0))
					return true;

				return (Status & LicenseStatus.Expired) == LicenseStatus.Expired;
			}
		}

		public bool IsStored
		{
			get
			{
				bool v = false;

				// Only registry storage is checked; every other storage mode reports false here.
				if (StorageMode == LicenseStorageMode.ToRegistry)
				{
					using (Handle k = HandleRegistry.FindKey(RegistryStoragePath))
					{
						v = k != null;
					}
				}

				return v;
			}
		}

		/// <summary>
		/// True only when Status is exactly Valid; any extra flag makes the license invalid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				ResetStatus();
				return Status == LicenseStatus.Valid;
			}
		}

		public int StorageMechanism
		{
			get => (int)this.storageMechanism;
			set => this.storageMechanism = (LicenseCodeStorageMechanism)value;
		}

		public string StoragePath
		{
			get
			{
				if (StorageMode == LicenseStorageMode.None)
					return null;
				else if (StorageMode == LicenseStorageMode.ToFile)
					return FileStoragePath;
				else if (StorageMode == LicenseStorageMode.ToRegistry)
					return RegistryStoragePath;
				else if (StorageMode == LicenseStorageMode.ToAssembly)
					return AssemblyStoragePath;
				else if (StorageMode == LicenseStorageMode.ToIsolatedStorage)
					return IsolatedStoragePath;
				else
					return null;
			}
		}

		public object User
		{
			get
			{
                return new LicenseUserData(ParseUserData(unchecked("3ld3z0aezz51hmskfka95fo45qmsqjwbs0aimy9zy8xe2jooo048xoovmgqvf5oxie9nbwa60yj64drfl4j9lobbpiwhud13mtua9u")));
            }
		}

		/// <summary>
		/// Attempts to activate a license code.
		/// </summary>
		/// <param name="licenseCode">The license code to load.</param>
		/// <returns>Returns true if license was activated successfully; otherwise, returns false.</returns>
		public bool Apply(string licenseCode)
		{
			return Apply(licenseCode, false);
		}

		public override byte[] GetLocalMachineCode()
		{
			return Machine.GetLocalMachineCode();
		}

		public bool IsFeaturePresent(int feature)
		{
			return IsFeaturePresentEx(feature);
		}

		/// <summary>
		/// Accepts the stored machine code if it matches the full local code or, failing that, the
		/// simplified one.
		/// </summary>
		public override bool IsMachineCodeValid()
		{
			bool v = true;

			// A licence without a machine code (null) is compared as an empty code.
			byte[] l = MachineCode ?? new byte[0];
			byte[] m = Machine.GetLocalMachineCode();

			// Only the shorter length is compared, so a stored code that is a prefix of the local
			// code, or an empty code, counts as a match.
			int c = Math.Min(l.Length, m.Length);

			for (int i = 0; i < c; i = i + 1)
			{
				if (l[i] != m[i])
				{
					v = false;
					break;
				}
			}

			if (!v)
			{
				v = true;
				// The second pass uses the simplified code, the same value that salts the registry
				// encryption key.
				m = Machine.GetLocalMachineCodeSimplified();

				c = Math.Min(l.Length, m.Length);

				for (int i = 0; i < c; i = i + 1)
				{
					if (l[i] != m[i])
					{
						v = false;
						break;
					}
				}
			}

			return v;
		}

		/// <summary>
		/// Custom storage reads the encrypted registry value in LoadCore; any other mechanism
		/// defers to the library.
		/// </summary>
		public override bool Load()
		{
			bool v = false;

			try
			{
				if (this.storageMechanism == LicenseCodeStorageMechanism.Custom)
					v = LoadCore();
				else
					v = base.Load();
			}
			catch (Exception er)
			{
				throw er;
			}

			return v;
		}

		public override bool Remove()
		{
			bool v = false;

			try
			{
				if (this.storageMechanism == LicenseCodeStorageMechanism.Custom)
					v = RemoveCore();
				else
					v = base.Remove();
			}
			catch (Exception er)
			{
				throw er;
			}

			return v;
		}

		public override bool Save()
		{
			bool o = false;

			try
			{
				if (this.storageMechanism == LicenseCodeStorageMechanism.Custom)
					o = SaveCore();
				else
					o = base.Save();
			}
			catch (Exception er)
			{
				throw er;
			}

			return o;
		}

		/// <summary>
		/// Returns a <see cref="System.String">String</see> value that contains a friendly name
		/// that identifies the <see cref="Lorvirix.Platform.LicenseCodeObject">LicenseCodeObject</see>
		/// instance.
		/// </summary>
		/// <returns>A <see cref="System.String">String</see> value that contains a friendly name
		/// that identifies the <see cref="Lorvirix.Platform.LicenseCodeObject">LicenseCodeObject</see>
		/// instance.</returns>
		public override string ToString()
		{
			// The storage mode is cast to LicenseCodeStorage only for its name in the text.
			return string.Format("{0} @ '{1}' using {2}", (LicenseCodeStorage)StorageMode, StoragePath, storageMechanism);
		}

		protected override void Dispose(bool disposing)
		{
			// The base object is disposed before the run-time handlers are detached.
			base.Dispose(disposing);

			if (disposing)
				Uninitialize();
		}

		protected override byte[] LoadCustomInfo()
		{
			byte[] v = null;

			try
			{
				// With custom storage, custom info is neither read nor written; null is returned.
				if (this.storageMechanism == LicenseCodeStorageMechanism.Custom)
					v = null;
				else
					v = base.LoadCustomInfo();
			}
			catch (Exception er)
			{
				throw er;
			}

			return v;
		}

		protected override byte[] LoadEvaluationInfo()
		{
			byte[] v = null;

			try
			{
				v = base.LoadEvaluationInfo();
			}
			catch (Exception er)
			{
				throw er;
			}

			return v;
		}

		protected void OnChanged(EventArgs e)
		{
			EventHandler h = Changed;

			if (h != null)
				h(this, e);
		}

		protected void OnExpired(EventArgs e)
		{
			EventHandler h = Expired;

			if (h != null)
				h(this, e);
		}

		protected override void SaveCustomInfo(byte[] info)
		{
			try
			{
				if (this.storageMechanism == LicenseCodeStorageMechanism.Custom)
					info = null;
				else
					base.SaveCustomInfo(info);
			}
			catch (Exception er)
			{
				throw er;
			}
		}

		protected override void SaveEvaluationInfo(byte[] info)
		{
			try
			{
				base.SaveEvaluationInfo(info);
			}
			catch (Exception er)
			{
				throw er;
			}
		}

		/// <summary>
		/// Key and IV both depend on the local machine, so data encrypted here decrypts only on a
		/// machine with the same simplified machine code.
		/// </summary>
		private SymmetricAlgorithm CreateCryptoAlgorithm()
		{
			string validationKey = SecureStringReader.ReadString(this.validationKey);

			byte[] key = Encoding.Unicode.GetBytes(validationKey);
			// The simplified machine code acts as the salt and, further down, as the IV; it must
			// be at least 16 bytes or the copy to the IV throws.
			byte[] salt = Machine.GetLocalMachineCodeSimplified();

			SymmetricAlgorithm algorithm = new AesCryptoServiceProvider();

			// Derive our key.
			using (PasswordDeriveBytes derive = new PasswordDeriveBytes(key, salt, unchecked("SHA512"), unchecked((int)65536u)))
			{
				// Setup initialization vector.
				byte[] iv = new byte[16u];
				Array.Copy(salt, iv, iv.Length);

				algorithm.IV = iv;

				// Setup crypto key.
				algorithm.Key = derive.GetBytes(unchecked((int)32u));
			}

			return algorithm;
		}

		private string DecryptData(byte[] data)
		{
			SymmetricAlgorithm algorithm = CreateCryptoAlgorithm();
			// Each call builds a new algorithm, so encrypt and decrypt always derive the same key
			// from the same inputs.
			ICryptoTransform transform = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV);

			using (MemoryStream m = new MemoryStream(data))
			{
				using (CryptoStream c = new CryptoStream(m, transform, CryptoStreamMode.Read))
				{
					using (StreamReader r = new StreamReader(c))
					{
						return r.ReadToEnd();
					}
				}
			}
		}

		private byte[] EncryptData(string value)
		{
			SymmetricAlgorithm algorithm = CreateCryptoAlgorithm();
			ICryptoTransform transform = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV);

			using (MemoryStream m = new MemoryStream())
			{
				// The CryptoStream has to be closed (here by disposing the writer) before ToArray,
				// or the final padded block is missing.
				using (CryptoStream c = new CryptoStream(m, transform, CryptoStreamMode.Write))
				{
					using (StreamWriter w = new StreamWriter(c))
					{
						w.Write(value);
					}
				}

				return m.ToArray();
			}
		}

		private void HandleCumulativeRunTimeExceeded(object sender, EventArgs e)
		{
			OnExpired(EventArgs.Empty);
		}

		private void HandleRunTimeExceeded(object sender, EventArgs e)
		{
			OnExpired(EventArgs.Empty);
		}

		/// <summary>
		/// Run-time and cumulative run-time limits from the base both raise Expired.
		/// </summary>
		private void Initialize()
		{
			base.RunTimeExceeded += new EventHandler(HandleRunTimeExceeded);
			base.CumulativeRunTimeExceeded += new EventHandler(HandleCumulativeRunTimeExceeded);
		}

		private bool LoadCore()
		{
			bool v = false;

			string path = RegistryStoragePath;
			string name = HandleRegistry.GetKeyName(path);

			// The parent key is opened first and the license value is read from the subkey named
			// after the last part of the path.
			using (Handle k2 = HandleRegistry.OpenKey(path).OpenSubkey(name, unchecked(true)))
			{
				if (k2 == null)
				{
					// A missing key, missing value or a value that won't decrypt all fall back to
					// the evaluation code and return false.
					LicenseCode = EvaluationCode;
				}
				else
				{
					byte[] data = k2.GetValue() as byte[];

					if (data == null)
					{
						LicenseCode = EvaluationCode;
					}
					else
					{
						try
						{
							// Decryption fails when the machine code or validation key differ from
							// those used when saving.
							LicenseCode = DecryptData(data);
							v = unchecked(true);
						}
						catch (Exception)
						{
							LicenseCode = EvaluationCode;
						}
					}
				}
			}

			return v;
		}

		private bool RemoveCore()
		{
			string path = RegistryStoragePath;
			string name = HandleRegistry.GetKeyName(path);

			// A 32-bit process touches only its own registry view; a 64-bit process clears both
			// views so neither keeps a stale code.
			if (IntPtr.Size == unchecked((int)4u))
			{
				HandleRegistry.OpenKey(path).DeleteSubkeyTree(name, unchecked(false));
			}
			else
			{
				HandleRegistry.OpenKey(path, Wow64View.Wow64_32Key).DeleteSubkeyTree(name, unchecked(false));

				HandleRegistry.OpenKey(path, Wow64View.Wow64_64Key).DeleteSubkeyTree(name, unchecked(false));
			}

			// Always returns true; delete calls made with false do not throw when the key is
			// missing.
			return unchecked(true);
		}

		private bool SaveCore()
		{
			bool saved = false;

			string path = RegistryStoragePath;
			string name = HandleRegistry.GetKeyName(path);

			// A 64-bit process writes to both the 32- and 64-bit views so 32-bit and 64-bit
			// callers load the same code.
			if (IntPtr.Size == unchecked((int)4u))
			{
				Handle key = HandleRegistry.OpenKey(path);
				Handle subkey = key.OpenSubkey(name, unchecked(true));

				if (subkey == null)
					subkey = key.CreateSubkey(name);

				saved = SaveCore(subkey);
			}
			else
			{
				Handle key32 = HandleRegistry.OpenKey(path, Wow64View.Wow64_32Key);
				Handle subkey32 = key32.OpenSubkey(name, unchecked(true));

				if (subkey32 == null)
					subkey32 = key32.CreateSubkey(name);

				bool saved32 = SaveCore(subkey32);

				Handle key64 = HandleRegistry.OpenKey(path, Wow64View.Wow64_64Key);
				Handle subkey64 = key64.OpenSubkey(name, unchecked(true));

				if (subkey64 == null)
					subkey64 = key64.CreateSubkey(name);

				bool saved64 = SaveCore(subkey64);

				// Non-short-circuit AND: both views are always written, and the save succeeds only
				// if both writes did.
				saved = saved32 & saved64;
			}

			return saved;
		}

		/// <summary>
		/// Takes ownership of the handle and disposes it, including the one passed in as null.
		/// </summary>
		private bool SaveCore(Handle licenseKey)
		{
			bool saved = false;

			using (licenseKey)
			{
				if (licenseKey != null)
				{
					byte[] data = EncryptData(LicenseCode);

					// The encrypted code is stored as the key's default (unnamed) value, which
					// LoadCore reads back.
					licenseKey.SetValue(null, data);
					saved = unchecked(true);
				}
			}

			return saved;
		}

		private void Uninitialize()
		{
			// Removes the handlers attached in Initialize; new delegates over the same method and
			// target match and are removed.
			base.RunTimeExceeded -= new EventHandler(HandleRunTimeExceeded);
			base.CumulativeRunTimeExceeded -= new EventHandler(HandleCumulativeRunTimeExceeded);
		}

		short ILicenseCodeObject.CurrentInstances => CurrentInstances;

		short ILicenseCodeObject.CurrentRuntime => CurrentRuntime;

		short ILicenseCodeObject.CurrentUniqueUsageDays => CurrentUniqueUsageDays;

		short ILicenseCodeObject.CurrentUsageDays => CurrentUsageDays;

		bool ILicenseCodeObject.DetectDateRollback => DetectDateRollback;

		bool ILicenseCodeObject.DisallowInRemoteSession => DisallowInRemoteSession;

		bool ILicenseCodeObject.EnableAntiDebuggerProtection => EnableAntiDebuggerProtection;

		bool ILicenseCodeObject.EnableTamperChecking => EnableTamperChecking;

		bool ILicenseCodeObject.HasDateExpires => HasDateExpires;

		bool ILicenseCodeObject.HasMachineCode => HasMachineCode;

		bool ILicenseCodeObject.HasMaxActivations => HasMaxActivations;

		bool ILicenseCodeObject.HasMaxCumulativeRuntime => HasMaxCumulativeRuntime;

		bool ILicenseCodeObject.HasMaxExecutions => HasMaxExecutions;

		bool ILicenseCodeObject.HasMaxInstances => HasMaxInstances;

		bool ILicenseCodeObject.HasMaxRuntime => HasMaxRuntime;

		bool ILicenseCodeObject.HasMaxUniqueUsageDays => HasMaxUniqueUsageDays;

		bool ILicenseCodeObject.HasMaxUsageDays => HasMaxUsageDays;

		bool ILicenseCodeObject.HasNumberOfUsers => HasNumberOfUsers;

		bool ILicenseCodeObject.HasSeparateRuntimeLicense => HasSeparateRuntimeLicense;

		bool ILicenseCodeObject.HasUserData => HasUserData;

		string ILicenseCodeObject.LicenseCode => LicenseCode;

		string ILicenseCodeObject.MachineCodeAsString => MachineCodeAsString;

		short ILicenseCodeObject.MaxActivations => MaxActivations;

		short ILicenseCodeObject.MaxCumulativeRuntime => MaxCumulativeRuntime;

		short ILicenseCodeObject.MaxExecutions => MaxExecutions;

		short ILicenseCodeObject.MaxRuntime => MaxRuntime;

		short ILicenseCodeObject.MaxUniqueUsageDays => MaxUniqueUsageDays;

		short ILicenseCodeObject.NumberOfUsers => NumberOfUsers;

		short ILicenseCodeObject.RemainingCumulativeRuntime => RemainingCumulativeRuntime;

		short ILicenseCodeObject.RemainingExecutions => RemainingExecutions;

		short ILicenseCodeObject.RemainingInstances => RemainingInstances;

		short ILicenseCodeObject.RemainingRuntime => RemainingRuntime;

		short ILicenseCodeObject.RemainingUniqueUsageDays => RemainingUniqueUsageDays;

		string ILicenseCodeObject.UserData => UserData;

		bool ILicenseCodeObject.ValidAtDesignTime => ValidAtDesignTime;

		string ILicenseCodeObject.ValidationKey => ValidationKey;

		bool ILicenseCodeObject.ValidAtRunTime => ValidAtRunTime;

		string ILicenseCodeObject.GetLocalMachineCodeAsString() => GetLocalMachineCodeAsString();

		DateTime ILicenseObject.DateExpires => DateExpires;

		DateTime ILicenseObject.DateGenerated => DateGenerated;

		DateTime ILicenseObject.DateLastUsed => DateLastUsed;

		long ILicenseObject.ID => ID;

		byte[] ILicenseObject.MachineCode => MachineCode;

		short ILicenseObject.MaxInstances => MaxInstances;

		short ILicenseObject.MaxUsageDays => MaxUsageDays;

		short ILicenseObject.RemainingUsageDays => RemainingUsageDays;

		void IDisposable.Dispose() { base.Dispose(); }
	}
}

#pragma warning restore 1591
