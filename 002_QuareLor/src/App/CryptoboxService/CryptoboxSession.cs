/*
 * Implements a session on one connected cryptobox that forwards RAM, login, password, key,
 * symmetric-crypt and RSA calls to its Owner and passes itself along. String passwords are first
 * turned into a fixed-length byte buffer by PasswordToKey. License calls go through static
 * InstanceHolder helpers instead, using the host from InstanceHolder021.GetHost. When the owner is
 * a RuntimeHost, a background task runs EvtNotify, which calls CheckBox every NotifyInterval until
 * it is cancelled. Close and Dispose cancel that task and may report the disconnect to the owner,
 * while Login and Logout track the session's login level.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using QuareLor.CBIOS;

namespace App.CryptoboxService {
    /// <summary>
    /// Session over one connected key that also serves as its own BoxInfo. Every device call goes
    /// to the owning manager with this session.
    /// </summary>
    internal class CryptoboxSession : BoxInfo, QuareLor.CBIOS.ICryptobox, QuareLor.CBIOS.IBoxInfo, System.IDisposable
    {
        /// <summary>
        /// Changed only by Login, after the Owner accepts the password, and by Logout, after
        /// LogoutBox succeeds.
        /// </summary>
        private BoxLoginInfo loginInfo;
        /// <summary>
        /// Null unless the owner is a RuntimeHost, and set back to null by Dispose.
        /// </summary>
        private IExtendedTaskState task;
        /// <summary>
        /// Its null or cancelled state makes PrivateClose return at once, and a null value makes
        /// Dispose skip releasing resources.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// The boxIndex and appId arguments are stored as BoxIndex and AppId, which have private
        /// setters. They cannot change after construction.
        /// </summary>
        internal CryptoboxSession(BoxInfo info, int boxIndex, int appId) : base(info)
        {
            this.BoxIndex = boxIndex;
            this.AppId = appId;
            // Only RuntimeHost owners get the polling task. For any other owner cts and task stay
            // null, so Close never calls NotifyDisconnected and Dispose releases nothing.
            if (info.Owner is RuntimeHost)
            {
                this.cts = new CancellationTokenSource();
                this.task = new BackgroundTask(new System.Action(this.EvtNotify));
            }
            else
                task = null;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // PrivateClose runs whether or not disposing is true. Only the disposing path disposes
            // cts, completes the task and clears both fields.
            this.PrivateClose(disposing);
            if (!disposing)
                return;
            if (this.cts == null)
                return;
            this.cts.Dispose();
            this.task.Complete();
            this.cts = null;
            this.task = null;
        }

        #endregion

        public bool Close()
        {
            // Forwards ResourceData.GetInt(1) != 0 as the dispose flag. When that flag is true,
            // the owner is notified even if the task was not running.
            return this.PrivateClose(ResourceData.GetInt(1) != 0);
        }

        private bool PrivateClose(bool dispose)
        {
            // Once cts has been cancelled, later calls return at this check, so the disconnect is
            // not reported again.
            if (this.cts == null || this.cts.IsCancellationRequested)
                return ResourceData.GetInt(1) != 0;
            bool result = ResourceData.GetInt(1) != 0;
            try
            {
                bool wasRunning = ResourceData.GetInt(0) != 0;
                try
                {
                    if (this.task != null)
                    {
                        // Records whether the task was in the status ResourceData.GetInt(2) before
                        // it is cancelled. Cancel ends the Delay wait inside EvtNotify, and Reset
                        // is called afterwards.
                        wasRunning = (int)this.task.Status == ResourceData.GetInt(2);
                        this.cts.Cancel();
                        this.task.Reset();
                    }
                }
                finally
                {
                    // Sits in finally so the owner is still notified when Cancel or Reset throws,
                    // provided dispose or wasRunning is true.
                    if (dispose || wasRunning)
                    {
                        this.Owner.NotifyDisconnected(this);
                    }
                }
            }
            catch
            {
                // Any exception from cancelling, resetting or notifying is swallowed here. The
                // caller sees only the changed return value.
                result = ResourceData.GetInt(0) != 0;
            }
            return result;
        }

        public void CheckBox()
        {
            this.Owner.CheckBox(this);
        }

        public byte[] ReadRAM(RAMType ram, int offset, int size)
        {
            return this.ReadRAM(ram, offset, size, (byte[])null);
        }

        public byte[] ReadRAM(RAMType ram, int offset, int size, byte[] password)
        {
            return this.Owner.ReadRam(this, ram, offset, size, password);
        }

        public byte[] ReadRAM(RAMType ram, int offset, int size, string password)
        {
            return this.ReadRAM(ram, offset, size, PasswordToKey(password));
        }

        public void WriteRAM(RAMType ram, byte[] data, int offset)
        {
            this.WriteRAM(ram, data, offset, (byte[])null);
        }

        public void WriteRAM(RAMType ram, byte[] data, int offset, byte[] password)
        {
            this.Owner.WriteRam(this, ram, data, offset, password);
        }

        public void WriteRAM(RAMType ram, byte[] data, int offset, string password)
        {
            this.WriteRAM(ram, data, offset, PasswordToKey(password));
        }

        public override BoxLoginInfo LoginInfo
        {
            get { return this.loginInfo; }
        }

        public void Login(CryptoboxLoginType type, [ReadOnlyArray] byte[] password)
        {
            // The Owner call runs first, so a rejected password throws before loginInfo changes.
            // Types other than Admin and User throw NotSupportedException after that call and
            // leave loginInfo as it was.
            this.Owner.Login(this, type, password);
            switch (type)
            {
                case CryptoboxLoginType.Admin:
                    this.loginInfo = (BoxLoginInfo)ResourceData.GetInt(4);
                    return;
                case CryptoboxLoginType.User:
                    this.loginInfo = (BoxLoginInfo)ResourceData.GetInt(1);
                    return;
                default:
                    throw new NotSupportedException();
            }
        }

        public void Login(CryptoboxLoginType type, string password)
        {
            this.Login(type, PasswordToKey(password));
        }

        public bool Logout()
        {
            // Starts as the success value and is replaced by ResourceData.GetInt(0) != 0 if
            // LogoutBox throws. In that case loginInfo is left unchanged.
            bool result = ResourceData.GetInt(1) != 0;
            try
            {
                this.Owner.LogoutBox(this);
                this.loginInfo = (BoxLoginInfo)ResourceData.GetInt(0);
            }
            catch
            {
                result = ResourceData.GetInt(0) != 0;
            }
            return result;
        }

        public void SetPassword(CryptoboxLoginType type, [ReadOnlyArray] byte[] oldPassword, [ReadOnlyArray] byte[] newPassword)
        {
            this.Owner.SetPassword(this, type, oldPassword, newPassword);
        }

        public void SetPassword(CryptoboxLoginType type, string oldPassword, string newPassword)
        {
            this.SetPassword(type, PasswordToKey(oldPassword), PasswordToKey(newPassword));
        }

        public void SetAppLicenses(AppLicensesRule ruleAppLic, [ReadOnlyArray] byte[] password)
        {
            // License operations bypass Owner and call static helpers with the host resolved from
            // this session.
            InstanceHolder079.SetAppLicenses(InstanceHolder021.GetHost(this), this, ruleAppLic, password);
        }

        public void SetAppLicenses(AppLicensesRule ruleAppLic, string password)
        {
            this.SetAppLicenses(ruleAppLic, PasswordToKey(password));
        }

        public AppLicensesRule GetAppLicenses()
        {
            return InstanceHolder081.GetAppLicenses(InstanceHolder021.GetHost(this), this);
        }

        public AppLicensesRule CheckAppLicenses()
        {
            return InstanceHolder082.CheckAppLicenses(InstanceHolder021.GetHost(this), this);
        }

        public ILicenseLock NonRuleLockLicense()
        {
            return InstanceHolder083.NonRuleLockLicense(InstanceHolder021.GetHost(this), this);
        }

        public ILicenseLock RuleLockLicense()
        {
            return InstanceHolder084.RuleLockLicense(InstanceHolder021.GetHost(this), this);
        }

        public byte[] Rand(uint length)
        {
            return this.Owner.Rand(this, length);
        }

        public void SetSessionKey(IRijndaelCryptKey key)
        {
            // SetSessionKey and CryptSession use the same BoxKeyType value, so data is crypted
            // with the key last written here. SetPrivateKey and CryptPrivate pair the same way.
            this.Owner.WriteBoxKey(this, (BoxKeyType)ResourceData.GetInt(0), key, null);
        }

        public void SetPrivateKey(IRijndaelCryptKey key, [ReadOnlyArray] byte[] password)
        {
            this.Owner.WriteBoxKey(this, (BoxKeyType)ResourceData.GetInt(1), key, password);
        }

        public void SetPrivateKey(IRijndaelCryptKey key, string password)
        {
            this.SetPrivateKey(key, PasswordToKey(password));
        }

        public byte[] CryptSession([ReadOnlyArray] byte[] data)
        {
            return this.Owner.Crypt(this, (BoxKeyType)ResourceData.GetInt(0), data);
        }

        public byte[] CryptPrivate([ReadOnlyArray] byte[] data)
        {
            return this.Owner.Crypt(this, (BoxKeyType)ResourceData.GetInt(1), data);
        }

        public byte[] CryptFixed([ReadOnlyArray] byte[] data)
        {
            // Uses the BoxKeyType ResourceData.GetInt(4). No method in this class writes a key of
            // that type.
            return this.Owner.Crypt(this, (BoxKeyType)ResourceData.GetInt(4), data);
        }

        public byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data)
        {
            return this.RSAEncryptInternal(type, data, (byte[])null);
        }

        public byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, [ReadOnlyArray] byte[] password)
        {
            // RSAEncryptInternal and RSADecryptInternal differ only in the boolean passed to
            // ComputeRsa. The password is null in the overloads that take none.
            return this.Owner.ComputeRsa(this, ResourceData.GetInt(1) != 0, type, data, password);
        }

        public byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, string password)
        {
            return this.RSAEncryptInternal(type, data, PasswordToKey(password));
        }

        public byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data)
        {
            return this.RSADecryptInternal(type, data, (byte[])null);
        }

        public byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, [ReadOnlyArray] byte[] password)
        {
            return this.Owner.ComputeRsa(this, ResourceData.GetInt(0) != 0, type, data, password);
        }

        public byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, string password)
        {
            return this.RSADecryptInternal(type, data, PasswordToKey(password));
        }

        private void EvtNotify()
        {
            RuntimeHost host = (RuntimeHost)this.Owner;
            // The interval is read once, so a later change to NotifyInterval does not affect a
            // loop that is already running.
            int interval = (int)host.NotifyInterval;
            while (true)
            {
                try
                {
                    // Waits one interval. Cancelling cts during the wait throws
                    // OperationCanceledException, which ends the loop.
                    System.Threading.Tasks.Task.Delay(interval, this.cts.Token).Wait(this.cts.Token);
                    this.cts.Token.ThrowIfCancellationRequested();
                    // If the host is not running, control falls through to break and polling stops
                    // for good.
                    if (host.IsRunning)
                    {
                        try
                        {
                            this.CheckBox();
                            continue;
                        }
                        catch (TimeoutException)
                        {
                            // A timed-out check does not stop polling. Any other exception from
                            // CheckBox ends the loop at the outer catch.
                            continue;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                }
                break;
            }
        }

        /// <summary>
        /// Turns a text password into a fixed-length key buffer of ResourceData.GetInt(8) bytes,
        /// encoded as UTF-8.
        /// </summary>
        internal static byte[] PasswordToKey(string password)
        {
            // A null password throws from GetBytes. Characters outside ASCII take several bytes
            // each, for example "é" takes 2, so the length limit applies to encoded bytes rather
            // than characters.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(password);
            if (buffer.Length > ResourceData.GetInt(8))
            {
                throw new InvalidOperationException(StringLookup.GetString(19278));
            }
            // A shorter password is padded with zero bytes up to the fixed length, so "abc"
            // becomes 3 bytes followed by zeros.
            Array.Resize<byte>(ref buffer, ResourceData.GetInt(8));
            return buffer;
        }

        internal int BoxIndex
        {
            get;
            private set;
        }

        internal int AppId
        {
            get;
            private set;
        }
    }
}
