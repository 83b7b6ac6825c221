/*
 * Defines the shared base for cryptobox managers. Concrete managers supply box scanning,
 * start/stop and every per-session box operation, while the base turns a box id or handle into a
 * typed session and owns the event plumbing. OpenCryptobox builds each session from a BoxInfo
 * created with this manager, and the abstract operations below each take such a session as their
 * first argument. A single CancellationTokenSource marks the manager as shut down: once it is
 * cancelled, events are no longer raised and HasSubscribers reports false.
 */
#region Using Directives

using System;
using QuareLor.CBIOS;
using System.Threading;
using QuareLor;
using System.Threading.Tasks;

#endregion

namespace App.CryptoboxService
{
    internal abstract class CryptoboxManagerBase : QuareLor.CBIOS.ICryptoboxManager, System.IDisposable
    {
        /// <summary>
        /// Shared shutdown signal read by HasSubscribers and RaiseCryptoboxEvent. Dispose(bool)
        /// sets it to null after cancelling it.
        /// </summary>
        protected internal System.Threading.CancellationTokenSource CancelSource = new System.Threading.CancellationTokenSource();

        public void Dispose()
        {
            // The argument comes from the ResourceData.GetInt(1) comparison. Finalization is
            // suppressed after that call returns.
            Dispose(ResourceData.GetInt(1) != 0);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The null check makes repeat calls do nothing. The order matters: Cancel runs first so
        /// that readers still holding the source see a cancelled state. The source is then disposed
        /// and dropped, and the event field is cleared so that subscribers are no longer referenced
        /// by this manager.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (CancelSource != null)
            {
                CancelSource.Cancel();
                CancelSource.Dispose();
                CancelSource = null;
                cryptoboxEvent = null;
            }
        }

        public abstract bool IsRunning
        {
            get;
        }

        public abstract QuareLor.CBIOS.IBoxHandle[] ScanBoxes();

        internal abstract BoxData ResolveInfo(BoxInfo info, int index);

        /// <summary>
        /// The single-argument overloads of ResolveInfo, ReadData and ReadName return null unless a
        /// derived manager overrides them. BuildUri leaves the builder unchanged, and QueryRecord
        /// returns null.
        /// </summary>
        internal virtual BoxData ResolveInfo(BoxInfo info)
        {
            return null;
        }

        internal abstract byte[] ReadData(BoxInfo info, int index);

        internal virtual byte[] ReadData(BoxInfo info)
        {
            return null;
        }

        internal virtual string ReadName(BoxInfo info)
        {
            return null;
        }

        internal virtual void BuildUri(BoxInfo info, System.UriBuilder builder)
        {
        }

        internal virtual AppInfo QueryRecord(BoxInfo info, int id, int index)
        {
            return null;
        }

        /// <summary>
        /// The base answer is the ResourceData.GetInt(0) comparison, whatever box info is passed.
        /// </summary>
        internal virtual bool IsAvailable(BoxInfo info)
        {
            return ResourceData.GetInt(0) != 0;
        }

        protected internal abstract void Start();

        protected internal abstract void Stop();

        public virtual QuareLor.CBIOS.ICryptobox OpenByIndex(int boxIndex, int appID)
        {
            return OpenCryptobox(boxIndex, appID, null);
        }

        public QuareLor.CBIOS.ICryptobox OpenByIndex(int boxIndex)
        {
            // The app id used here is the value from ResourceData.GetInt(0), passed to the
            // two-argument overload. That overload is virtual, so a derived manager's override
            // still runs.
            return OpenByIndex(boxIndex, ResourceData.GetInt(0));
        }

        public virtual QuareLor.CBIOS.ICryptobox OpenByName(int boxName, int appID)
        {
            // The box name is handed on as boxId, but OpenCryptoboxWithSession does not forward
            // it. The resulting session is opened with box id -1 and a null handle.
            return OpenCryptoboxWithSession(boxName, appID, null);
        }

        public QuareLor.CBIOS.ICryptobox OpenByName(int boxName)
        {
            return OpenByName(boxName, ResourceData.GetInt(0));
        }

        /// <summary>
        /// The session type is chosen from the BoxType that BoxInfo reports for this manager and
        /// handle. CbuSc gives a CbuScCryptoboxSession and Cbu gives a plain CryptoboxSession. Any
        /// other type throws InvalidOperationException, with the box type formatted into a message
        /// looked up from StringLookup.
        /// </summary>
        protected QuareLor.CBIOS.ICryptobox OpenCryptobox(int boxId, int appId, object handle)
        {
            BoxInfo info = new BoxInfo(this, handle);
            QuareLor.CBIOS.BoxType boxType = info.BoxType;
            switch (boxType)
            {
                case QuareLor.CBIOS.BoxType.CbuSc:
                    return new CbuScCryptoboxSession(info, boxId, appId);
                case QuareLor.CBIOS.BoxType.Cbu:
                    return new CryptoboxSession(info, boxId, appId);
                default:
                    {
                        throw new InvalidOperationException(string.Format(StringLookup.GetString(19297), info.BoxType));
                    }
            }
        }

        protected internal QuareLor.CBIOS.ICryptobox OpenCryptoboxWithSession(int boxId, int appId, object handle)
        {
            // boxId is ignored and -1 is passed in its place. For example,
            // OpenCryptoboxWithSession(5, 7, h) opens a session with box id -1, app id 7 and
            // handle h.
            return OpenCryptobox(-1, appId, handle);
        }

        /// <summary>
        /// Per-session operations that each concrete manager implements against its transport.
        /// Every one of them receives the session that issued the call.
        /// </summary>
        internal abstract void CheckBox(CryptoboxSession session);

        internal abstract byte[] ReadRam(CryptoboxSession session, QuareLor.CBIOS.RAMType ramType, int offset, int length, byte[] password);

        internal abstract void WriteRam(CryptoboxSession session, QuareLor.CBIOS.RAMType ramType, byte[] data, int offset, byte[] password);

        internal abstract void Login(CryptoboxSession session, QuareLor.CBIOS.CryptoboxLoginType loginType, byte[] password);

        internal abstract void LogoutBox(CryptoboxSession session);

        internal abstract byte[] Rand(CryptoboxSession session, uint length);

        internal abstract void SetPassword(CryptoboxSession session, QuareLor.CBIOS.CryptoboxLoginType loginType, byte[] oldPassword, byte[] newPassword);

        internal abstract void SetLicenseRule(CryptoboxSession session, QuareLor.CBIOS.AppLicensesRule rule, byte[] password);

        internal abstract QuareLor.CBIOS.AppLicensesRule GetLicenseRule(CryptoboxSession session);

        internal abstract QuareLor.CBIOS.AppLicensesRule ReadLicenseRule(CryptoboxSession session);

        internal abstract QuareLor.CBIOS.ILicenseLock CreateLicenseLock(CryptoboxSession session);

        internal abstract QuareLor.CBIOS.ILicenseLock OpenLicenseLock(CryptoboxSession session);

        internal abstract void LockBox(CryptoboxSession session);

        internal abstract byte[] Crypt(CryptoboxSession session, QuareLor.CBIOS.BoxKeyType keyType, byte[] data);

        internal abstract void WriteBoxKey(CryptoboxSession session, QuareLor.CBIOS.BoxKeyType keyType, QuareLor.CBIOS.IRijndaelCryptKey key, byte[] password);

        internal abstract byte[] ComputeRsa(CryptoboxSession session, bool encrypt, QuareLor.CBIOS.RSAKeyType keyType, byte[] data, byte[] password);

        /// <summary>
        /// These RSA and AES key-slot operations accept only CbuScCryptoboxSession, the type
        /// OpenCryptobox creates for BoxType.CbuSc.
        /// </summary>
        internal abstract QuareLor.CBIOS.CbuScRsaKeyInfo GetRsaKeyInfo(CbuScCryptoboxSession session, int keyIndex);

        internal abstract void SetRsaKey(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.ICbuScRsaKey key, QuareLor.CBIOS.CbuScRsaKeyInfo keyInfo);

        internal abstract void SetRsaKeyInfo(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.CbuScRsaKeyInfo keyInfo);

        internal abstract byte[] EncryptRsa(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.CbuScRsaKeyMode mode, byte[] data);

        internal abstract byte[] DecryptRsa(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.CbuScRsaKeyMode mode, byte[] data);

        internal abstract void SetAesKey(CbuScCryptoboxSession session, int keyIndex, byte[] key, QuareLor.CBIOS.CbuScAesKeyInfo keyInfo);

        internal abstract void SetAesKeyInfo(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.CbuScAesKeyInfo keyInfo);

        internal abstract QuareLor.CBIOS.CbuScAesKeyInfo GetAesKeyInfo(CbuScCryptoboxSession session, int keyIndex);

        internal abstract byte[] CryptAes(CbuScCryptoboxSession session, int keyIndex, QuareLor.CBIOS.CbuScAesKeyMode mode, byte[] data, byte[] iv);

        internal abstract void NotifyDisconnected(CryptoboxSession session);

        internal abstract System.DateTimeOffset GetBoxTime(CryptoboxSession session);

        internal abstract void WriteDataObject(CryptoboxSession session, int number, int typeCode, int ram, int offset, int doType);

        internal abstract void CheckDataObject(CryptoboxSession session, int number);

        internal abstract void ExecuteOperation(CryptoboxSession session, int number, int operation, byte[] data, int length, byte[] password);

        /// <summary>
        /// resultCode is passed by ref: it goes in as the expected size and comes back as the box's
        /// result code.
        /// </summary>
        internal abstract byte[] ReadDataObject(CryptoboxSession session, int number, ref int resultCode, int record, byte[] password);

        /// <summary>
        /// Subscription uses a lock-free compare-and-swap loop instead of a lock. Example: threads
        /// A and B both read the same handler X. A swaps in X+a first, so B's CompareExchange
        /// returns X+a instead of X. B then loops, combines onto X+a and stores X+a+b, and neither
        /// subscription is lost.
        /// </summary>
        public event System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> CryptoboxEvent
        {
            add
            {
                System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> expected;
                System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> current = cryptoboxEvent;
                do
                {
                    expected = current;
                    System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> previous = expected;
                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo>>(ref cryptoboxEvent, (System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo>)System.Delegate.Combine(previous, value), expected);
                } while (!ReferenceEquals(current, expected));
            }
            // This is the same retry loop as add, using Delegate.Remove. Removing a handler that
            // was never added leaves the delegate unchanged, so the swap still succeeds.
            remove
            {
                System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> expected;
                System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> current = cryptoboxEvent;
                do
                {
                    expected = current;
                    System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> previous = expected;
                    current = System.Threading.Interlocked.CompareExchange<System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo>>(ref cryptoboxEvent, (System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo>)System.Delegate.Remove(previous, value), expected);
                } while (!ReferenceEquals(current, expected));
            }
        }

        private System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> cryptoboxEvent;
        /// <summary>
        /// The handler field is read once into a local before the checks run. After cancellation
        /// the method returns false whatever is subscribed. Otherwise it compares 1 (no handler) or
        /// 0 (some handler) with ResourceData.GetInt(0).
        /// </summary>
        protected internal bool HasSubscribers()
        {
            System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> handler = cryptoboxEvent;
            if (CancelSource.IsCancellationRequested)
            {
                return false;
            }
            return (handler == null ? 1 : 0) == ResourceData.GetInt(0);
        }

        /// <summary>
        /// The local copy keeps a concurrent unsubscribe between the null check and the call from
        /// leaving a null delegate to invoke. The cancellation check suppresses events once
        /// shutdown has begun. Handlers run synchronously on the caller's thread, with this manager
        /// as the sender.
        /// </summary>
        protected internal virtual void RaiseCryptoboxEvent(QuareLor.CBIOS.CryptoboxEventInfo eventInfo)
        {
            System.EventHandler<QuareLor.CBIOS.CryptoboxEventInfo> handler = cryptoboxEvent;
            if (handler != null)
            {
                if (CancelSource.IsCancellationRequested)
                {
                    return;
                }
                handler(this, eventInfo);
            }
        }

        /// <summary>
        /// These are asynchronous box operations that also receive the session and take an address
        /// string, which the base passes through without using.
        /// </summary>
        internal abstract System.Threading.Tasks.Task<bool> CheckBoxAsync(CryptoboxSession session, string address);

        internal abstract System.Threading.Tasks.Task<byte[]> ReadBoxAsync(CryptoboxSession session, string address, bool flag, string name);

        internal abstract System.Threading.Tasks.Task WriteBoxAsync(CryptoboxSession session, string address, byte[] data);
    }
}
