// Stands in for the hardware protection boxes (Cbu and CbuSc) and the network server that shares them.
// QuareLor's RuntimeHost talks to it over TCP on 127.0.0.1; the network scanner's UDP discovery is answered here.
// Boxes come from boxes.txt beside the exe; their state (RAM, passwords, licences, keys, clock) lives in memory.
// Usage: CryptoboxServer.exe [tcpPort=47011] [scanPort=47010] [dataFile]
// Stdin: "add <box line as in boxes.txt>", "remove <name>", "clock <name> <seconds>" (moves its clock), "stop";
// the end of stdin stops it too.
// Frames (both ways little-endian): request = op byte, box id, session id, app id, int list, blob list;
// reply = status int (0 ok) then int list and blob list, or (status 1) an error message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

class Slot { public int Size, Access; public byte[] N, D, Key; }

class Sess { public Box Box; public int Login; public byte[] Key, IV; }

// A data object that the box keeps (one per application and object number): DOType, value, unlimited flag,
// binding/geo status and pending challenge.
class Dobj { public int DoType, Status; public long Value, BoundAt; public bool Unlimited; public byte[] Hash, Challenge; public double[] Geo = new double[3]; }

class Box
{
    public string Name;
    public int Id, Type, Model, FwHi, FwLo, Dev, Cbios, Count, Rule;
    public long ClockOffset;
    public byte[][] Ram;
    public byte[] User, Admin, Label, Serial, Fixed, PrivKey, PrivIV;
    public List<KeyValuePair<Sess, string>> Held = new List<KeyValuePair<Sess, string>>();
    public Slot[] Rsa, Aes, Internal = new Slot[3];
    // Data objects by "app/number" and firmware requests by "app/project".
    public Dictionary<string, Dobj> Objects = new Dictionary<string, Dobj>();
    public Dictionary<string, byte[]> Requests = new Dictionary<string, byte[]>();

    public static Box Parse(string line)
    {
        var v = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
        Func<string, string, string> get = (k, d) => v.ContainsKey(k) ? v[k] : d;
        Func<string, int> num = s => s.StartsWith("0x") ? Convert.ToInt32(s, 16) : int.Parse(s);
        var fw = get("fw", "1.0").Split('.');
        var b = new Box
        {
            Name = v["name"].PadRight(8), Id = num(v["id"]), Type = num(get("type", "0")), Model = num(get("model", "1")),
            FwHi = num(fw[0]), FwLo = num(fw[1]), Dev = num(get("dev", "0")), Cbios = num(get("cbios", "0")),
            Count = num(get("licences", "1")), Rule = num(get("rule", "0")), ClockOffset = long.Parse(get("clock", "0")),
            Ram = get("ram", "256,0,0").Split(',').Select(s => new byte[num(s)]).ToArray(),
            User = Pw(get("user", "")), Admin = Pw(get("admin", "")),
            Label = Encoding.ASCII.GetBytes(get("label", "")), Serial = Encoding.ASCII.GetBytes(get("serial", "")),
            Fixed = Enumerable.Range(0, 16).Select(i => Convert.ToByte(get("fixed", new string('0', 32)).Substring(2 * i, 2), 16)).ToArray(),
        };
        if (b.Type == 1)
        {
            b.Rsa = Enumerable.Range(0, 16).Select(i => new Slot { Access = 0x11 }).ToArray();
            b.Aes = Enumerable.Range(0, 32).Select(i => new Slot { Size = 16, Access = 0x11 }).ToArray();
            foreach (var kind in new[] { "rsa", "aes" })
                foreach (var s in get(kind, "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':')))
                {
                    var slot = (kind == "rsa" ? b.Rsa : b.Aes)[num(s[0])];
                    slot.Size = num(s[1]);
                    slot.Access = num(s[2]);
                }
        }
        return b;
    }

    // Passwords are 16-byte keys: the UTF-8 text padded with zeros, as the library sends them.
    public static byte[] Pw(string s)
    {
        var b = Encoding.UTF8.GetBytes(s);
        Array.Resize(ref b, Math.Max(16, b.Length));
        return b;
    }
}

static class Program
{
    static readonly List<Box> Boxes = new List<Box>();
    static readonly Guid ServerId = Guid.NewGuid();
    static int tcpPort;
    static TcpListener listener;
    static UdpClient udp;

    static void Main(string[] args)
    {
        tcpPort = args.Length > 0 ? int.Parse(args[0]) : 47011;
        int scanPort = args.Length > 1 ? int.Parse(args[1]) : 47010;
        string data = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "boxes.txt");
        foreach (var line in File.ReadAllLines(data).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            Boxes.Add(Box.Parse(line));
        listener = new TcpListener(IPAddress.Loopback, tcpPort);
        listener.Start();
        Start(() => { while (true) { var c = listener.AcceptTcpClient(); Start(() => Serve(c)); } });
        try
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, scanPort));
            Start(() => Discovery());
        }
        catch (SocketException e)
        {
            Console.WriteLine("no discovery on UDP " + scanPort + ": " + e.Message);
        }
        Console.WriteLine("listening on 127.0.0.1:" + tcpPort + " with " + Boxes.Count + " boxes");
        string cmd;
        while ((cmd = Console.ReadLine()) != null && cmd != "stop")
        {
            try
            {
                lock (Boxes)
                {
                    if (cmd.StartsWith("add "))
                        Boxes.Add(Box.Parse(cmd.Substring(4)));
                    else if (cmd.StartsWith("remove "))
                        Boxes.RemoveAll(b => b.Name.Trim() == cmd.Substring(7).Trim());
                    else if (cmd.StartsWith("clock "))
                        foreach (var b in Boxes.Where(b => b.Name.Trim() == cmd.Split(' ')[1]))
                            b.ClockOffset += long.Parse(cmd.Split(' ')[2]);
                    Console.WriteLine("boxes: " + string.Join(" ", Boxes.Select(b => b.Name.Trim())));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        // Closing the sockets first lets the runtime stop the threads blocked on them at once.
        listener.Stop();
        if (udp != null)
            udp.Close();
        Environment.Exit(0);
    }

    static void Start(ThreadStart run)
    {
        new Thread(run) { IsBackground = true }.Start();
    }

    // Answers the scanner's TimeStamp{1,1} request with a KeyBlob: server GUID, Flags = TCP port, Length = box count.
    static void Discovery()
    {
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            var req = udp.Receive(ref from);
            if (req.Length != 8 || BitConverter.ToUInt32(req, 0) != 1 || BitConverter.ToUInt32(req, 4) != 1)
                continue;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(ServerId.ToByteArray());
            w.Write((uint)tcpPort);
            lock (Boxes)
                w.Write(Boxes.Count);
            udp.Send(ms.ToArray(), (int)ms.Length, from);
        }
    }

    static void Serve(TcpClient client)
    {
        string ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
        var sessions = new Dictionary<int, Sess>();
        try
        {
            using (client)
            {
                var r = new BinaryReader(client.GetStream());
                var w = new BinaryWriter(new BufferedStream(client.GetStream()));
                while (true)
                {
                    int op = r.ReadByte(), box = r.ReadInt32(), sid = r.ReadInt32(), app = r.ReadInt32();
                    var ints = Enumerable.Range(0, r.ReadInt32()).Select(i => r.ReadInt32()).ToArray();
                    var blobs = Enumerable.Range(0, r.ReadInt32()).Select(i => r.ReadInt32()).Select(n => n < 0 ? null : r.ReadBytes(n)).ToArray();
                    var oi = new List<int>();
                    var ob = new List<byte[]>();
                    try
                    {
                        lock (Boxes)
                            Handle(op, box, sid, app, ip, sessions, ints, blobs, oi, ob);
                        w.Write(0);
                        w.Write(oi.Count);
                        oi.ForEach(w.Write);
                        w.Write(ob.Count);
                        foreach (var b in ob)
                        {
                            w.Write(b.Length);
                            w.Write(b);
                        }
                    }
                    catch (Exception e)
                    {
                        w.Write(1);
                        w.Write(e.Message);
                    }
                    w.Flush();
                }
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            // A dropped connection closes its sessions and gives back their licences.
            lock (Boxes)
                foreach (var b in Boxes)
                    b.Held.RemoveAll(h => sessions.ContainsValue(h.Key));
        }
    }

    static void Need(bool ok, string message)
    {
        if (!ok)
            throw new InvalidOperationException(message);
    }

    static bool Same(byte[] given, byte[] stored)
    {
        return given != null && given.Length <= stored.Length && given.Concat(new byte[stored.Length - given.Length]).SequenceEqual(stored);
    }

    // A password given with an operation must be the user's or the admin's; none given means no check.
    static void CheckPw(Box b, byte[] pw)
    {
        Need(pw == null || Same(pw, b.User) || Same(pw, b.Admin), "wrong password");
    }

    // One nibble of CbuScKeyAccess: 1 always, 2 user logged in, 3 admin logged in, 4 this application holds no licence lock.
    static void Allowed(Sess s, int level, string what)
    {
        Need(level == 1 || level == 2 && s.Login > 0 || level == 3 && s.Login == 2 || level == 4 && !s.Box.Held.Any(h => h.Key == s),
            "access denied: " + what + " needs " + (level == 2 ? "the user" : level == 3 ? "the admin" : level == 4 ? "no lock" : "a right it never has"));
    }

    static void Handle(int op, int boxId, int sid, int app, string ip, Dictionary<int, Sess> sessions, int[] I, byte[][] B, List<int> oi, List<byte[]> ob)
    {
        if (op == 1)
        {
            oi.AddRange(Boxes.Select(x => x.Id));
            return;
        }
        var b = Boxes.FirstOrDefault(x => x.Id == boxId);
        Need(b != null, "box " + boxId + " not found");
        Sess s;
        if (!sessions.TryGetValue(sid, out s) || s.Box != b)
            sessions[sid] = s = new Sess { Box = b };
        Func<int, Slot> rsa = i => { Need(b.Type == 1, "not a CbuSc box"); return b.Rsa[i]; };
        Func<int, Slot> aes = i => { Need(b.Type == 1, "not a CbuSc box"); return b.Aes[i]; };
        switch (op)
        {
            case 2: // box info; also the presence check
                oi.AddRange(new[] { b.Type, b.Id, b.Model, b.FwHi, b.FwLo, b.Ram[0].Length, b.Ram[1].Length, b.Ram[2].Length, b.Dev, b.Cbios, 0, b.Held.Count > 0 ? 1 : 0 });
                ob.AddRange(new[] { b.Label, b.Serial, Encoding.ASCII.GetBytes(b.Name) });
                break;
            case 3: // read RAM: ram, offset, size; password
            case 4: // write RAM: ram, offset; data, password
                CheckPw(b, B[op == 3 ? 0 : 1]);
                Need(I[0] >= 1 && I[0] <= 3, "no such RAM region");
                var ram = b.Ram[I[0] - 1];
                int size = op == 3 ? I[2] : B[0].Length;
                Need(I[1] >= 0 && size >= 0 && I[1] + size <= ram.Length, "range past the end of RAM" + I[0]);
                if (op == 3)
                    ob.Add(ram.Skip(I[1]).Take(size).ToArray());
                else
                    Array.Copy(B[0], 0, ram, I[1], size);
                break;
            case 5: // login: type (0 admin, 1 user); password
                Need(Same(B[0], I[0] == 0 ? b.Admin : b.User), "wrong password");
                s.Login = I[0] == 0 ? 2 : 1;
                break;
            case 6: // logout
                s.Login = 0;
                break;
            case 7: // set password: type; old, new
                Need(Same(B[0], I[0] == 0 ? b.Admin : b.User), "wrong password");
                Need(B[1] != null && B[1].Length <= 16, "bad new password");
                var pw = B[1].Concat(new byte[16 - B[1].Length]).ToArray();
                if (I[0] == 0) b.Admin = pw; else b.User = pw;
                break;
            case 8: // set licence rule: count (-1 = unlimited, kept as 255), rule; admin password
                Need(Same(B[0], b.Admin), "wrong password");
                Need(I[0] >= -1 && I[0] <= 255 && I[1] >= 0 && I[1] <= 3, "bad licence rule");
                b.Count = I[0] < 0 ? 255 : I[0];
                b.Rule = I[1];
                break;
            case 9: // licence rule
            case 10: // licences still free under the rule (255 = unlimited)
                oi.Add(op == 9 || b.Count == 255 ? b.Count : b.Count - b.Held.Count);
                oi.Add(b.Rule);
                break;
            case 11: // take a licence: 1 = with the rule check (rules 1-3 allow one licence per client address)
                Need(b.Count == 255 || b.Held.Count < b.Count, "no licence left (" + b.Count + " in use)");
                Need(I[0] == 0 || b.Rule == 0 || !b.Held.Any(h => h.Value == ip), "licence rule " + b.Rule + ": this address holds one already");
                b.Held.Add(new KeyValuePair<Sess, string>(s, ip));
                break;
            case 12: // give back one licence
                Need(b.Held.Remove(b.Held.FirstOrDefault(h => h.Key == s)), "no licence held");
                break;
            case 13: // random bytes
                Need(I[0] >= 0 && I[0] <= 65535, "bad length");
                ob.Add(new byte[I[0]]);
                RandomNumberGenerator.Create().GetBytes(ob[0]);
                break;
            case 14: // set Rijndael key: type 0 session, 1 private; key, IV, password
                Need(I[0] != 2, "the fixed key cannot be set");
                Need(B[0] != null && new[] { 16, 24, 32 }.Contains(B[0].Length) && B[1] != null && B[1].Length == 16, "bad key");
                if (I[0] == 0)
                {
                    s.Key = B[0];
                    s.IV = B[1];
                }
                else
                {
                    CheckPw(b, B[2]);
                    b.PrivKey = B[0];
                    b.PrivIV = B[1];
                }
                break;
            case 15: // Rijndael encrypt (CBC, PKCS7) with the session, private or fixed key
                var key = I[0] == 0 ? s.Key : I[0] == 1 ? b.PrivKey : b.Fixed;
                Need(key != null, "key not set");
                using (var rj = Rijndael.Create())
                    ob.Add(rj.CreateEncryptor(key, I[0] == 0 ? s.IV : I[0] == 1 ? b.PrivIV : new byte[16]).TransformFinalBlock(B[0], 0, B[0].Length));
                break;
            case 16: // internal RSA pair: encrypt flag, type (1 distributor public, 2 client private); data, password
                CheckPw(b, B[1]);
                Need(I[1] == 1 || I[1] == 2, "bad RSA key type");
                var pair = b.Internal[I[1]];
                if (pair == null)
                    using (var gen = new RSACryptoServiceProvider(1024))
                    {
                        var p = gen.ExportParameters(true);
                        pair = b.Internal[I[1]] = new Slot { N = p.Modulus, D = p.D };
                    }
                bool usePublic = (I[0] == 1) == (I[1] == 1);
                ob.Add(Rsa(pair.N, usePublic ? new byte[] { 1, 0, 1 } : pair.D, B[0], I[0] == 1, true, usePublic));
                break;
            case 17: // RSA slot info: index
                oi.Add(rsa(I[0]).Size);
                oi.Add(rsa(I[0]).Access);
                break;
            case 18: // set RSA slot key: index, bits, access; modulus, private exponent
            case 19: // set RSA slot info: index, bits, access
                Allowed(s, rsa(I[0]).Access & 0xF, "setting RSA key " + I[0]);
                if (op == 18)
                {
                    Need(B[0] != null && B[1] != null && B[0].Length * 8 == I[1], "key does not match its size");
                    rsa(I[0]).N = B[0];
                    rsa(I[0]).D = B[1];
                }
                rsa(I[0]).Size = I[1];
                rsa(I[0]).Access = I[2];
                break;
            case 20: // RSA slot crypt: encrypt flag, index, mode (1 public, 2 private key; 0x10 no padding); data
                var slot = rsa(I[1]);
                Allowed(s, slot.Access >> 4, "RSA key " + I[1]);
                Need(slot.N != null, "RSA key " + I[1] + " not set");
                bool pub = (I[2] & 3) == 1;
                ob.Add(Rsa(slot.N, pub ? new byte[] { 1, 0, 1 } : slot.D, B[0], I[0] == 1, (I[2] & 0x10) == 0, pub));
                break;
            case 21: // AES slot info: index
                oi.Add(aes(I[0]).Size);
                oi.Add(aes(I[0]).Access);
                break;
            case 22: // set AES slot key: index, length, access; key
            case 23: // set AES slot info: index, length, access
                Allowed(s, aes(I[0]).Access & 0xF, "setting AES key " + I[0]);
                if (op == 22)
                {
                    Need(B[0] != null && B[0].Length == I[1] && new[] { 16, 24, 32 }.Contains(I[1]), "bad AES key length");
                    aes(I[0]).Key = B[0];
                }
                aes(I[0]).Size = I[1];
                aes(I[0]).Access = I[2];
                break;
            case 24: // AES slot crypt: index, mode (1 OFB, 2 CBC encrypt, 3 CBC decrypt); data, IV
                var a = aes(I[0]);
                Allowed(s, a.Access >> 4, "AES key " + I[0]);
                Need(a.Key != null, "AES key " + I[0] + " not set");
                Need(B[1] != null && B[1].Length == 16, "IV must be 16 bytes");
                using (var alg = System.Security.Cryptography.Aes.Create())
                {
                    alg.Padding = PaddingMode.None;
                    if (I[1] == 1)
                    {
                        alg.Mode = CipherMode.ECB;
                        var enc = alg.CreateEncryptor(a.Key, new byte[16]);
                        var fb = B[1];
                        var res = new byte[B[0].Length];
                        for (int i = 0; i < res.Length; i++)
                        {
                            if (i % 16 == 0)
                                fb = enc.TransformFinalBlock(fb, 0, 16);
                            res[i] = (byte)(B[0][i] ^ fb[i % 16]);
                        }
                        ob.Add(res);
                        break;
                    }
                    Need(I[1] == 2 || I[1] == 3, "bad AES mode");
                    Need(B[0].Length % 16 == 0, "CBC data must be whole 16-byte blocks");
                    alg.Mode = CipherMode.CBC;
                    var t = I[1] == 2 ? alg.CreateEncryptor(a.Key, B[1]) : alg.CreateDecryptor(a.Key, B[1]);
                    ob.Add(t.TransformFinalBlock(B[0], 0, B[0].Length));
                }
                break;
            case 25: // close the session: logout and give back its licences
                b.Held.RemoveAll(h => h.Key == s);
                sessions.Remove(sid);
                break;
            case 26: // box clock
                ob.Add(BitConverter.GetBytes(DateTimeOffset.UtcNow.AddSeconds(b.ClockOffset).ToUnixTimeMilliseconds()));
                break;
            case 27: // register a data object: number, type code, ram, offset, DOType
                var key27 = app + "/" + I[0];
                if (!b.Objects.ContainsKey(key27))
                    b.Objects[key27] = new Dobj { DoType = I[4] };
                break;
            case 28: // check a data object: number
                Need(b.Objects.ContainsKey(app + "/" + I[0]), "data object " + I[0] + " not registered");
                break;
            case 29: // data object operation: number, operation, length; data, password or signed payload
                Need(b.Objects.ContainsKey(app + "/" + I[0]), "data object " + I[0] + " not registered");
                Operate(b, b.Objects[app + "/" + I[0]], I[1], B[0], B[1], s);
                break;
            case 30: // read a data object: number, expected size, record; password. Replies result code and data.
                Dobj d;
                if (!b.Objects.TryGetValue(app + "/" + I[0], out d) || !Same(B[0] ?? b.User, b.User) && !Same(B[0], b.Admin))
                {
                    oi.Add(d == null ? 2 : 5);
                    break;
                }
                oi.Add(0);
                ob.Add(Read(d, I[1], I[2], s));
                break;
            case 31: // firmware request generated for this project?
                oi.Add(b.Requests.ContainsKey(app + "/" + Encoding.UTF8.GetString(B[0])) ? 1 : 0);
                break;
            case 32: // firmware request: regenerate flag; project, description
                var rk = app + "/" + Encoding.UTF8.GetString(B[0]);
                if (I[0] == 1 || !b.Requests.ContainsKey(rk))
                {
                    var nonce = new byte[16];
                    RandomNumberGenerator.Create().GetBytes(nonce);
                    b.Requests[rk] = BitConverter.GetBytes(b.Id).Concat(nonce).Concat(B[1] ?? new byte[0]).ToArray();
                }
                ob.Add(b.Requests[rk]);
                break;
            case 33: // activation: project, data (the SHA-1 of the pending request)
                var ak = app + "/" + Encoding.UTF8.GetString(B[0]);
                Need(b.Requests.ContainsKey(ak), "no request generated for this project");
                Need(B[1] != null && B[1].SequenceEqual(SHA1.Create().ComputeHash(b.Requests[ak])), "activation refused");
                b.Requests.Remove(ak);
                break;
            default:
                throw new NotSupportedException("operation " + op + " not supported");
        }
    }

    // DOType numbers of the objects the box keeps (QuareLor.DO.DOType).
    const int CryptoExpirationDateTime = 0, CryptoPasswordHash = 11, CryptoServerBinding = 15, ServerBinding = 17, CryptoServerGeo = 19, ServerGeo = 21;

    // Operations (DOOperationType): 1 set, 2 inc, 3 dec, 4 clear, 5 unlimited, 6 verify, 17 signed unlimited.
    // Crypto objects take set, inc and unlimited only with a signature from the distributor key in RSA slot 0.
    static void Operate(Box b, Dobj d, int op, byte[] data, byte[] last, Sess s)
    {
        bool crypto = d.DoType % 2 == 0 && d.DoType <= 8 || d.DoType == CryptoPasswordHash || d.DoType == CryptoServerBinding || d.DoType == CryptoServerGeo;
        bool binding = d.DoType == ServerBinding || d.DoType == CryptoServerBinding, geo = d.DoType == ServerGeo || d.DoType == CryptoServerGeo;
        if (crypto && (op == 1 || op == 2 || op == 5 || op == 17) && !(binding && op == 2))
            data = Signed(b, data);
        else
            CheckPw(b, last);
        long n = data == null || data.Length == 0 ? 1 : data.Length >= 8 ? BitConverter.ToInt64(data, 0) : BitConverter.ToInt32(data, 0);
        long now = DateTimeOffset.UtcNow.AddSeconds(b.ClockOffset).ToUnixTimeSeconds();
        switch (op)
        {
            case 1:
                if (binding || geo)
                {
                    d.Status = 1;
                    d.BoundAt = now;
                    if (geo && data.Length >= 24)
                        d.Geo = Enumerable.Range(0, 3).Select(i => BitConverter.ToDouble(data, 8 * i)).ToArray();
                }
                else if (d.DoType == CryptoPasswordHash)
                    d.Hash = MD5.Create().ComputeHash(data);
                else
                    d.Value = n;
                d.Unlimited = false;
                break;
            case 2:
                if (binding)
                {
                    Need(d.Challenge != null && data != null && data.SequenceEqual(d.Challenge), "activation refused");
                    d.Status = 2;
                }
                else
                    d.Value = (d.DoType == CryptoExpirationDateTime ? Math.Max(d.Value, now) : d.Value) + n;
                break;
            case 3:
            case 6:
                if (d.DoType == CryptoPasswordHash)
                    Need(op == 6 && d.Hash != null && d.Hash.SequenceEqual(MD5.Create().ComputeHash(data)), "password hash does not match");
                else if (binding || geo)
                    Need(d.Status == (binding ? 2 : 1), binding ? "binding not activated" : "geo licence not bound");
                else if (d.DoType == CryptoExpirationDateTime)
                {
                    Need(d.Unlimited || op == 3 || now <= d.Value, "expired");
                    if (op == 3)
                        d.Value -= n;
                }
                else if (!d.Unlimited)
                {
                    Need(d.Value >= n, "used up");
                    d.Value -= n;
                }
                break;
            case 4:
                d.Value = d.Status = 0;
                d.Hash = d.Challenge = null;
                d.Unlimited = false;
                break;
            case 17:
                d.Unlimited = true;
                break;
            default:
                throw new InvalidOperationException("operation " + op + " needs a signature or is not supported");
        }
    }

    // Record 0: the value (int, or Unix seconds for a date; unlimited reads int.MaxValue), binding status, or geo status;
    // record 1: a new 20-byte activation challenge (binding) or the coordinates (geo).
    static byte[] Read(Dobj d, int size, int record, Sess s)
    {
        var r = new byte[Math.Max(size, 0)];
        bool binding = d.DoType == ServerBinding || d.DoType == CryptoServerBinding, geo = d.DoType == ServerGeo || d.DoType == CryptoServerGeo;
        if (binding && record == 1)
        {
            Need(d.Status >= 1, "not bound");
            RandomNumberGenerator.Create().GetBytes(r);
            d.Challenge = r;
        }
        else if (geo && record == 1)
            for (int i = 0; i < 3; i++)
                BitConverter.GetBytes(d.Geo[i]).CopyTo(r, 8 + 8 * i);
        else if (geo)
        {
            r[0] = (byte)d.Status;
            r[1] = (byte)(d.Status == 0 ? 1 : 0);
            BitConverter.GetBytes((uint)d.BoundAt).CopyTo(r, 4);
        }
        else if (binding)
            r[0] = (byte)d.Status;
        else
            BitConverter.GetBytes(d.Unlimited ? (d.DoType == CryptoExpirationDateTime ? DateTimeOffset.MaxValue.ToUnixTimeSeconds() : int.MaxValue) : d.Value).Take(r.Length).ToArray().CopyTo(r, 0);
        return r;
    }

    // A signed payload: data length, signature length, the signature in a 1024-byte field, 7 bytes, then the data.
    // The signature is "CDOS" then the SHA-1 of the box name (int) and the data, encrypted with the distributor's
    // private key; the box checks it with the public key in its RSA slot 0.
    static byte[] Signed(Box b, byte[] payload)
    {
        Need(payload != null && payload.Length >= 1039, "a signature is needed");
        int length = BitConverter.ToInt32(payload, 0), sigLength = BitConverter.ToInt32(payload, 4);
        var sig = payload.Skip(8).Take(sigLength).ToArray();
        var data = payload.Skip(1039).Take(length).ToArray();
        var key = b.Rsa == null ? null : b.Rsa[0];
        Need(key != null && key.N != null, "no distributor key in RSA slot 0");
        Need(sig.Length > 4 && Encoding.ASCII.GetString(sig, 0, 4) == "CDOS", "not a signature");
        byte[] hash;
        try
        {
            hash = Rsa(key.N, new byte[] { 1, 0, 1 }, sig.Skip(4).ToArray(), false, true, true);
        }
        catch (Exception)
        {
            throw new InvalidOperationException("signature refused");
        }
        Need(hash.SequenceEqual(SHA1.Create().ComputeHash(BitConverter.GetBytes(b.Id).Concat(data).ToArray())), "signature refused");
        return data;
    }

    static BigInteger Num(byte[] bigEndian)
    {
        return new BigInteger(bigEndian.Reverse().Concat(new byte[1]).ToArray());
    }

    // RSA in blocks of the modulus size; padded blocks are 00 02 random 00 data (public key) or 00 01 FF.. 00 data (private key).
    static byte[] Rsa(byte[] n, byte[] exp, byte[] data, bool encrypt, bool pad, bool publicKey)
    {
        int k = n.Length, chunk = encrypt && pad ? k - 11 : k;
        Need(data != null && data.Length > 0 && (encrypt && pad || data.Length % k == 0), "data not aligned to the " + k + "-byte key block");
        var result = new List<byte>();
        var rng = RandomNumberGenerator.Create();
        for (int o = 0; o < data.Length; o += chunk)
        {
            var part = data.Skip(o).Take(chunk).ToArray();
            if (encrypt && pad)
            {
                var filler = new byte[k - 3 - part.Length];
                for (int i = 0; i < filler.Length; i++)
                    do { if (publicKey) rng.GetBytes(filler, i, 1); else filler[i] = 0xFF; } while (filler[i] == 0);
                part = new byte[] { 0, (byte)(publicKey ? 2 : 1) }.Concat(filler).Concat(new byte[1]).Concat(part).ToArray();
            }
            var x = Num(part);
            Need(x < Num(n), "block value past the modulus");
            var le = BigInteger.ModPow(x, Num(exp), Num(n)).ToByteArray();
            var y = Enumerable.Range(0, k).Select(i => k - 1 - i < le.Length ? le[k - 1 - i] : (byte)0).ToArray();
            if (!encrypt && pad)
            {
                int zero = Array.IndexOf(y, (byte)0, 2);
                Need(y[0] == 0 && (y[1] == 1 || y[1] == 2) && zero >= 10, "padding error");
                y = y.Skip(zero + 1).ToArray();
            }
            result.AddRange(y);
        }
        return result.ToArray();
    }
}
