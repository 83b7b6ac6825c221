using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuareLor;
using QuareLor.CBIOS;
using QuareLor.Network;

namespace App.CryptoboxService
{
    /// <summary>
    /// Box manager that reaches the boxes through a box server over TCP (stubs/CryptoboxServer stands
    /// in for it). The server's box id is the handle of each box; each session gets a server session
    /// id on its first call. Frames: request = op byte, box id, session id, app id, an int list and a
    /// blob list (length -1 = null); reply = status 0 with an int list and a blob list, or status 1
    /// with a message, thrown here as a QuareLorException.
    /// </summary>
    internal class RuntimeHost : CryptoboxManagerBase, INetworkCBManager
    {
        /// <summary>
        /// Port used when none is given (a URI without port gives -1); the stand-in server listens on
        /// it by default.
        /// </summary>
        internal const int DefaultPort = 47011;

        /// <summary>
        /// Guards the socket, its reader and writer, and the session map. Every request and its
        /// reply are exchanged under this lock, so the watcher's polls and callers' frames never
        /// interleave on the stream.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Maps each session to its server session id. Ids come from ++lastSession, so the first is
        /// 1, and 0 is sent for calls made without a session.
        /// </summary>
        private readonly Dictionary<CryptoboxSession, int> sessions = new Dictionary<CryptoboxSession, int>();
        private int lastSession;
        private TcpClient client;
        private BinaryReader reader;
        private BinaryWriter writer;
        private CancellationTokenSource watch;

        /// <summary>
        /// Period in ms of the session watcher's presence ping and of the box-list poll that raises
        /// CryptoboxEvent.
        /// </summary>
        internal uint NotifyInterval { get; set; } = 500;

        public string ServerName { get; private set; }

        public string ServerPort { get; private set; }

        public bool IsConnected
        {
            get { return client != null && client.Connected; }
        }

        public override bool IsRunning
        {
            get { return IsConnected; }
        }

        public void Connect(string server, int port)
        {
            // Any earlier connection is closed first, which cancels its watcher and forgets all
            // server session ids.
            Disconnect();
            // A URI without a port gives -1, so any value of zero or less falls back to
            // DefaultPort.
            port = port <= 0 ? DefaultPort : port;
            var tcp = new TcpClient();
            // The connection is made before any field changes, so a failed connect throws and
            // leaves the host disconnected.
            tcp.Connect(server, port);
            lock (gate)
            {
                client = tcp;
                reader = new BinaryReader(tcp.GetStream());
                // Writes are buffered until Call flushes, so each request frame goes out in one
                // piece.
                writer = new BinaryWriter(new BufferedStream(tcp.GetStream()));
            }
            ServerName = server;
            ServerPort = port.ToString();
            watch = new CancellationTokenSource();
            var token = watch.Token;
            // The list is taken before the watcher starts, so boxes already present at connect are
            // not reported as attached.
            var known = Call(1, null, new int[0]).I;
            // The token is captured here, so a later Connect that replaces watch does not affect
            // this watcher.
            Task.Run(() => WatchBoxes(known, token));
        }

        public void Connect(string server, string port)
        {
            Connect(server, int.Parse(port));
        }

        public bool Disconnect()
        {
            lock (gate)
            {
                if (client == null)
                    return false;
                watch.Cancel();
                client.Close();
                client = null;
                // Sessions get new server ids after a reconnect. lastSession is not reset, so the
                // numbering keeps increasing.
                sessions.Clear();
                return true;
            }
        }

        protected internal override void Start()
        {
            // Reconnects only if an earlier Connect recorded a server.
            if (!IsConnected && ServerName != null)
                Connect(ServerName, ServerPort);
        }

        protected internal override void Stop()
        {
            Disconnect();
        }

        protected override void Dispose(bool disposing)
        {
            Disconnect();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Polls the server's box list and raises BoxAttached / BoxRemoved (EventId = BoxName) for
        /// each box it gained or lost.
        /// </summary>
        private async Task WatchBoxes(int[] known, CancellationToken token)
        {
            // Errors are swallowed, so a failed poll just retries after the next period. On
            // cancel, Task.Delay throws, the exception is caught, and the loop condition ends the
            // task.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay((int)NotifyInterval, token).ConfigureAwait(false);
                    var now = Call(1, null, new int[0]).I;
                    // known is updated even when nobody is subscribed, so changes seen without
                    // subscribers are never reported later.
                    if (HasSubscribers())
                    {
                        // Set differences of box ids. For example, known {5, 7} and now {7, 9}
                        // raise BoxAttached for 9 and BoxRemoved for 5.
                        foreach (var id in now.Except(known))
                            RaiseCryptoboxEvent(new CryptoboxEventInfo { EventType = CryptoboxEventType.BoxAttached, EventId = id });
                        foreach (var id in known.Except(now))
                            RaiseCryptoboxEvent(new CryptoboxEventInfo { EventType = CryptoboxEventType.BoxRemoved, EventId = id });
                    }
                    // Reached only after a successful poll. A failed poll keeps the old list, so
                    // its changes are reported at the next success.
                    known = now;
                }
                catch (Exception)
                {
                }
            }
        }

        private class Reply
        {
            internal int[] I;
            internal byte[][] B;
        }

        private Reply Call(int op, BoxInfo box, int[] ints, params byte[][] blobs)
        {
            int sid = 0, app = 0;
            var session = box as CryptoboxSession;
            lock (gate)
            {
                if (client == null)
                    throw new QuareLorException("not connected to a box server");
                // A session gets its server id on its first call and keeps it until
                // NotifyDisconnected or Disconnect.
                if (session != null && !sessions.TryGetValue(session, out sid))
                    sessions[session] = sid = ++lastSession;
                if (session != null)
                    app = session.AppId;
                writer.Write((byte)op);
                writer.Write(box == null ? 0 : (int)box.Handle);
                writer.Write(sid);
                writer.Write(app);
                writer.Write(ints.Length);
                Array.ForEach(ints, writer.Write);
                writer.Write(blobs.Length);
                foreach (var b in blobs)
                {
                    // -1 marks null, so the server can tell a null blob from an empty one.
                    writer.Write(b == null ? -1 : b.Length);
                    if (b != null)
                        writer.Write(b);
                }
                writer.Flush();
                // A nonzero status is followed only by a length-prefixed message string, which
                // becomes the exception text.
                if (reader.ReadInt32() != 0)
                    throw new QuareLorException(reader.ReadString());
                var reply = new Reply { I = new int[reader.ReadInt32()] };
                for (int i = 0; i < reply.I.Length; i++)
                    reply.I[i] = reader.ReadInt32();
                reply.B = new byte[reader.ReadInt32()][];
                for (int i = 0; i < reply.B.Length; i++)
                    reply.B[i] = reader.ReadBytes(reader.ReadInt32());
                return reply;
            }
        }

        private byte[] Get(int op, BoxInfo box, params int[] ints)
        {
            // Sends no blobs and returns the first reply blob, or null when the reply has none.
            return Call(op, box, ints, new byte[0][]).B.FirstOrDefault();
        }

        public override IBoxHandle[] ScanBoxes()
        {
            return Call(1, null, new int[0]).I.Select(id => (IBoxHandle)new BoxHandle(this, id)).ToArray();
        }

        public override ICryptobox OpenByIndex(int boxIndex, int appID)
        {
            var boxes = ScanBoxes();
            if (boxIndex < 0 || boxIndex >= boxes.Length)
                throw new ArgumentOutOfRangeException("boxIndex");
            // The index refers to this fresh scan, so it can point to a different box than an
            // earlier scan did.
            return OpenCryptobox(boxIndex, appID, ((BoxInfo)boxes[boxIndex]).Handle);
        }

        public override ICryptobox OpenByName(int boxName, int appID)
        {
            var ids = Call(1, null, new int[0]).I;
            // Here a box's name is its server box id, so the name is also used as the handle.
            int index = Array.IndexOf(ids, boxName);
            if (index < 0)
                throw new QuareLorException("no box named " + boxName);
            return OpenCryptobox(index, appID, boxName);
        }

        internal override BoxData ResolveInfo(BoxInfo info, int index)
        {
            // index is not sent: op 2 always returns the same twelve ints and the label, serial
            // and name blobs. Ram is the sum of the three banks, so 128 + 256 + 512 gives 896.
            var r = Call(2, info, new int[0]);
            return new BoxData
            {
                BoxType = (BoxType)r.I[0],
                BoxName = r.I[1],
                ModelInfo = (BoxModelInfo)r.I[2],
                FirmwareVersion = new BoxVersion { HiFwVersion = (byte)r.I[3], LowFwVersion = (byte)r.I[4] },
                MemorySize = new BoxRAMSize { Ram = r.I[5] + r.I[6] + r.I[7], Ram1 = r.I[5], Ram2 = r.I[6], Ram3 = r.I[7] },
                DeveloperID = r.I[8],
                CbiosVersion = r.I[9],
                IsMPI = r.I[10] != 0,
                IsLocked = r.I[11] != 0,
                Label = r.B[0],
                SerialNumber = r.B[1],
                Name = Encoding.ASCII.GetString(r.B[2]),
            };
        }

        internal override byte[] ReadData(BoxInfo info, int index)
        {
            // Blob index 0 is the label, 1 the serial and 2 the name. Any other index throws.
            return Call(2, info, new int[0]).B[index];
        }

        internal override string ReadName(BoxInfo info)
        {
            return ResolveInfo(info, 0).Name;
        }

        internal override void BuildUri(BoxInfo info, UriBuilder builder)
        {
            builder.Scheme = "smartos";
            builder.Host = ServerName;
            // Needs an earlier Connect, because ServerPort is null until then.
            builder.Port = int.Parse(ServerPort);
            builder.Path = ReadName(info).Trim();
        }

        internal override AppInfo QueryRecord(BoxInfo info, int id, int index)
        {
            return new AppInfo(id, ResolveInfo(info, index).MemorySize);
        }

        internal override bool IsAvailable(BoxInfo info)
        {
            try
            {
                // Only QuareLorException (a status 1 reply or no connection) counts as
                // unavailable. Socket and stream errors propagate to the caller.
                Get(2, info);
                return true;
            }
            catch (QuareLorException)
            {
                return false;
            }
        }

        internal override void CheckBox(CryptoboxSession session)
        {
            Get(2, session);
        }

        internal override byte[] ReadRam(CryptoboxSession session, RAMType ramType, int offset, int length, byte[] password)
        {
            return Call(3, session, new[] { (int)ramType, offset, length }, password).B[0];
        }

        internal override void WriteRam(CryptoboxSession session, RAMType ramType, byte[] data, int offset, byte[] password)
        {
            Call(4, session, new[] { (int)ramType, offset }, data, password);
        }

        internal override void Login(CryptoboxSession session, CryptoboxLoginType loginType, byte[] password)
        {
            Call(5, session, new[] { (int)loginType }, password);
        }

        internal override void LogoutBox(CryptoboxSession session)
        {
            Get(6, session);
        }

        /// <summary>
        /// The box's random generator gives length bytes.
        /// </summary>
        internal override byte[] Rand(CryptoboxSession session, uint length)
        {
            return Get(13, session, (int)length);
        }

        /// <summary>
        /// The box changes the password when oldPassword is right.
        /// </summary>
        internal override void SetPassword(CryptoboxSession session, CryptoboxLoginType loginType, byte[] oldPassword, byte[] newPassword)
        {
            Call(7, session, new[] { (int)loginType }, oldPassword, newPassword);
        }

        internal override void SetLicenseRule(CryptoboxSession session, AppLicensesRule rule, byte[] password)
        {
            // The count comes before the rule, the same order ToRule reads back.
            Call(8, session, new[] { rule.LicensesCount, (int)rule.Rule }, password);
        }

        internal override AppLicensesRule GetLicenseRule(CryptoboxSession session)
        {
            return ToRule(Call(9, session, new int[0]));
        }

        /// <summary>
        /// CheckAppLicenses: the rule with the count of licences still free.
        /// </summary>
        internal override AppLicensesRule ReadLicenseRule(CryptoboxSession session)
        {
            return ToRule(Call(10, session, new int[0]));
        }

        private static AppLicensesRule ToRule(Reply r)
        {
            return new AppLicensesRule { LicensesCount = r.I[0], Rule = (LicenseRule)r.I[1] };
        }

        internal override ILicenseLock CreateLicenseLock(CryptoboxSession session)
        {
            // Op 11 with 0 creates the lock; with 1, as in OpenLicenseLock, it opens an existing
            // one.
            Get(11, session, 0);
            return new BoxLicenseLock(session);
        }

        internal override ILicenseLock OpenLicenseLock(CryptoboxSession session)
        {
            Get(11, session, 1);
            return new BoxLicenseLock(session);
        }

        internal override void LockBox(CryptoboxSession session)
        {
            Get(12, session);
        }

        /// <summary>
        /// The box encrypts data with its session, private or fixed Rijndael key.
        /// </summary>
        internal override byte[] Crypt(CryptoboxSession session, BoxKeyType keyType, byte[] data)
        {
            return Call(15, session, new[] { (int)keyType }, data).B[0];
        }

        internal override void WriteBoxKey(CryptoboxSession session, BoxKeyType keyType, IRijndaelCryptKey key, byte[] password)
        {
            // The key and IV go as separate blobs, with the password last.
            Call(14, session, new[] { (int)keyType }, key.Key, key.IV, password);
        }

        internal override byte[] ComputeRsa(CryptoboxSession session, bool encrypt, RSAKeyType keyType, byte[] data, byte[] password)
        {
            return Call(16, session, new[] { encrypt ? 1 : 0, (int)keyType }, data, password).B[0];
        }

        internal override CbuScRsaKeyInfo GetRsaKeyInfo(CbuScCryptoboxSession session, int keyIndex)
        {
            var r = Call(17, session, new[] { keyIndex });
            return new CbuScRsaKeyInfo { bits = r.I[0], access = (CbuScKeyAccess)r.I[1] };
        }

        internal override void SetRsaKey(CbuScCryptoboxSession session, int keyIndex, ICbuScRsaKey key, CbuScRsaKeyInfo keyInfo)
        {
            Call(18, session, new[] { keyIndex, keyInfo.bits, (int)keyInfo.access }, key.Modulus, key.Exponent);
        }

        internal override void SetRsaKeyInfo(CbuScCryptoboxSession session, int keyIndex, CbuScRsaKeyInfo keyInfo)
        {
            Get(19, session, keyIndex, keyInfo.bits, (int)keyInfo.access);
        }

        /// <summary>
        /// EncryptRSA with the slot's key.
        /// </summary>
        internal override byte[] EncryptRsa(CbuScCryptoboxSession session, int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            // The first int selects the direction: 1 encrypts and DecryptRsa sends 0.
            return Call(20, session, new[] { 1, keyIndex, (int)mode }, data).B[0];
        }

        /// <summary>
        /// DecryptRSA with the slot's key.
        /// </summary>
        internal override byte[] DecryptRsa(CbuScCryptoboxSession session, int keyIndex, CbuScRsaKeyMode mode, byte[] data)
        {
            return Call(20, session, new[] { 0, keyIndex, (int)mode }, data).B[0];
        }

        internal override void SetAesKey(CbuScCryptoboxSession session, int keyIndex, byte[] key, CbuScAesKeyInfo keyInfo)
        {
            Call(22, session, new[] { keyIndex, keyInfo.length, (int)keyInfo.access }, key);
        }

        internal override void SetAesKeyInfo(CbuScCryptoboxSession session, int keyIndex, CbuScAesKeyInfo keyInfo)
        {
            Get(23, session, keyIndex, keyInfo.length, (int)keyInfo.access);
        }

        internal override CbuScAesKeyInfo GetAesKeyInfo(CbuScCryptoboxSession session, int keyIndex)
        {
            var r = Call(21, session, new[] { keyIndex });
            return new CbuScAesKeyInfo { length = r.I[0], access = (CbuScKeyAccess)r.I[1] };
        }

        internal override byte[] CryptAes(CbuScCryptoboxSession session, int keyIndex, CbuScAesKeyMode mode, byte[] data, byte[] iv)
        {
            return Call(24, session, new[] { keyIndex, (int)mode }, data, iv).B[0];
        }

        /// <summary>
        /// The session is closed: the box logs it out and takes back its licences.
        /// </summary>
        internal override void NotifyDisconnected(CryptoboxSession session)
        {
            // The server is told first. If that call throws, the session keeps its id.
            Get(25, session);
            lock (gate)
                sessions.Remove(session);
        }

        internal override DateTimeOffset GetBoxTime(CryptoboxSession session)
        {
            // The first blob holds an Int64 of milliseconds since the Unix epoch, read in this
            // machine's byte order.
            return DateTimeOffset.FromUnixTimeMilliseconds(BitConverter.ToInt64(Get(26, session), 0));
        }

        /// <summary>
        /// Registers a data object that the box keeps: its number (GetSize), type code, RAM, offset and DOType.
        /// </summary>
        internal override void WriteDataObject(CryptoboxSession session, int number, int typeCode, int ram, int offset, int doType)
        {
            Get(27, session, number, typeCode, ram, offset, doType);
        }

        internal override void CheckDataObject(CryptoboxSession session, int number)
        {
            Get(28, session, number);
        }

        /// <summary>
        /// Applies operation to data object number, with length bytes of data; password is the
        /// password (or, for a signed operation, the payload carries the signature).
        /// </summary>
        internal override void ExecuteOperation(CryptoboxSession session, int number, int operation, byte[] data, int length, byte[] password)
        {
            Call(29, session, new[] { number, operation, length }, data, password);
        }

        /// <summary>
        /// Reads the given record of data object number; resultCode goes in as the expected size and comes
        /// back as the box's result code, with null data on failure.
        /// </summary>
        internal override byte[] ReadDataObject(CryptoboxSession session, int number, ref int resultCode, int record, byte[] password)
        {
            var r = Call(30, session, new[] { number, resultCode, record }, password);
            // The box's result code replaces the expected size the caller passed in.
            resultCode = r.I[0];
            return r.B.FirstOrDefault();
        }

        internal override Task<bool> CheckBoxAsync(CryptoboxSession session, string address)
        {
            // Runs on the thread pool but still waits for gate, so it never overlaps another
            // request.
            return Task.Run(() => Call(31, session, new int[0], Encoding.UTF8.GetBytes(address)).I[0] != 0);
        }

        internal override Task<byte[]> ReadBoxAsync(CryptoboxSession session, string address, bool flag, string name)
        {
            // A null name travels as a -1 length blob.
            return Task.Run(() => Call(32, session, new[] { flag ? 1 : 0 }, Encoding.UTF8.GetBytes(address), name == null ? null : Encoding.UTF8.GetBytes(name)).B[0]);
        }

        internal override Task WriteBoxAsync(CryptoboxSession session, string address, byte[] data)
        {
            return Task.Run(() => Call(33, session, new int[0], Encoding.UTF8.GetBytes(address), data));
        }
    }
}
