using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using QuareLor;
using QuareLor.CBIOS;
using QuareLor.Network;
using Xunit;

namespace Security.Tests.QuareLor
{
    /// <summary>
    /// The box jobs of the first issue, through Bellatra as a caller uses it, against the stand-in
    /// box server. BOX1 is a Cbu box (passwords user1/admin1, 2 licences, rule Default); SC01 a CbuSc
    /// box (user2/admin2, 3 licences, rule IP1license; RSA and AES slot 1 need the admin).
    /// </summary>
    public class BoxJobTests : BoxServerTest
    {
        /// <summary>
        /// 32 bytes, two AES blocks. At offset 200 they fit every RAM region used below.
        /// </summary>
        private static readonly byte[] Data = Encoding.ASCII.GetBytes("0123456789abcdef0123456789ABCDEF");

        [Fact]
        public void OpenBox_GivesTheNamedBoxWithItsInfo()
        {
            var box = Open("BOX1", 5);
            Assert.Equal(1001, box.BoxName);
            Assert.Equal("LABEL-BOX1", Encoding.ASCII.GetString(box.Label));
            Assert.Equal("SN-0001", Encoding.ASCII.GetString(box.SerialNumber));
            Assert.Equal(BoxType.Cbu, box.BoxType);
            Assert.Equal(BoxModelInfo.VERSA, box.ModelInfo);
            // Firmware 2.5. RAM1 holds 256 bytes and RAM2 1024, and the range checks below rely on
            // these sizes.
            Assert.Equal(new byte[] { 2, 5 }, new[] { box.FirmwareVersion.HiFwVersion, box.FirmwareVersion.LowFwVersion });
            Assert.Equal(new[] { 256, 1024, 4096 }, new[] { box.MemorySize.Ram1, box.MemorySize.Ram2, box.MemorySize.Ram3 });
            Assert.Equal(77, box.DeveloperID);
            Assert.Equal(new Uri("smartos://127.0.0.1:" + Port + "/BOX1"), box.GetURI());
            box.CheckBox();
            Assert.True(box.Close());
            box.Dispose();

            // disposed at once, while a busy thread pool has not started the box's watcher yet
            var busy = new ManualResetEventSlim();
            // 256 work items block the thread pool for about 500 ms, so Dispose runs before the
            // box's watcher has started. Disposing must still succeed then.
            for (int i = 0; i < 256; i++)
                ThreadPool.QueueUserWorkItem(_ => busy.Wait());
            new Thread(() => { Thread.Sleep(500); busy.Set(); }).Start();
            Open("BOX1").Dispose();
        }

        [Fact]
        public void OpenBox_BlankNameOpensTheFirstBox_UnknownNameThrows()
        {
            // An empty name opens the first box, BOX1 (1001).
            Assert.Equal(1001, Open("").BoxName);
            Assert.Throws<QuareLorException>(() => Open("NOSUCH"));
        }

        [Fact]
        public void Ram_WriteThenRead_ReturnsTheBytes_InEveryRegion_WithAndWithoutPassword()
        {
            var box = Open("BOX1");
            foreach (RAMType ram in Enum.GetValues(typeof(RAMType)))
            {
                // Each write and read is done once without a password and once with one, so the
                // password is optional in both directions.
                box.WriteRAM(ram, Data, 200);
                Assert.Equal(Data, box.ReadRAM(ram, 200, Data.Length, "user1"));
                box.WriteRAM(ram, Data.Reverse().ToArray(), 200, "admin1");
                Assert.Equal(Data.Reverse(), box.ReadRAM(ram, 200, Data.Length));
            }
        }

        [Fact]
        public void Ram_WrongPasswordOrRangePastTheRegion_IsRefused()
        {
            var box = Open("BOX1");
            Assert.Throws<QuareLorException>(() => box.ReadRAM(RAMType.RAM1, 0, 4, "wrong"));
            Assert.Throws<QuareLorException>(() => box.WriteRAM(RAMType.RAM1, Data, 0, "wrong"));
            // 250 + 7 = 257 passes RAM1's 256 bytes by one, and 1000 + 32 = 1032 passes RAM2's
            // 1024.
            Assert.Throws<QuareLorException>(() => box.ReadRAM(RAMType.RAM1, 250, 7));
            Assert.Throws<QuareLorException>(() => box.WriteRAM(RAMType.RAM2, Data, 1000));
        }

        [Fact]
        public void Login_AsAdminAndUser_LoginInfoFollows_SetPasswordThenLoginWithTheNewOne()
        {
            var box = Open("BOX1");
            box.Login(CryptoboxLoginType.Admin, "admin1");
            Assert.Equal(BoxLoginInfo.AdminLogin, box.LoginInfo);
            Assert.True(box.Logout());
            // After Logout no login flag is set.
            Assert.Equal((BoxLoginInfo)0, box.LoginInfo);
            box.Login(CryptoboxLoginType.User, "user1");
            Assert.Equal(BoxLoginInfo.UserLogin, box.LoginInfo);
            box.SetPassword(CryptoboxLoginType.User, "user1", "new-user");
            box.Login(CryptoboxLoginType.User, "new-user");
            // Once the password is changed, the old one is refused.
            Assert.Throws<QuareLorException>(() => box.Login(CryptoboxLoginType.User, "user1"));
        }

        [Fact]
        public void Login_OrSetPassword_WithAWrongPassword_IsRefused_AndLoginInfoStays()
        {
            var box = Open("BOX1");
            box.Login(CryptoboxLoginType.User, "user1");
            // The admin login refuses the user's password, and the failed attempts leave the user
            // login in place.
            Assert.Throws<QuareLorException>(() => box.Login(CryptoboxLoginType.Admin, "user1"));
            Assert.Throws<QuareLorException>(() => box.SetPassword(CryptoboxLoginType.Admin, "wrong", "x"));
            Assert.Equal(BoxLoginInfo.UserLogin, box.LoginInfo);
        }

        [Fact]
        public void Licences_AreHeldUpToTheCount_AndGivenBackByUnlockAndDispose()
        {
            var box = Open("BOX1");
            box.SetAppLicenses(new AppLicensesRule { LicensesCount = 2, Rule = LicenseRule.Default }, "admin1");
            Assert.Equal(2, box.GetAppLicenses().LicensesCount);
            var first = box.NonRuleLockLicense();
            var second = box.RuleLockLicense();
            // A rule lock and a non-rule lock both count against the two licences, so a third lock
            // is refused.
            Assert.Equal(0, box.CheckAppLicenses().LicensesCount);
            Assert.Throws<QuareLorException>(() => box.NonRuleLockLicense());
            // Unlock and Dispose each give one licence back.
            Assert.True(first.Unlock());
            second.Dispose();
            Assert.Equal(2, box.CheckAppLicenses().LicensesCount);
            // Only the admin password may set the licence rule.
            Assert.Throws<QuareLorException>(() => box.SetAppLicenses(new AppLicensesRule { LicensesCount = 9 }, "user1"));
        }

        [Fact]
        public void Licences_RuleLock_KeepsTheRule_OneLicencePerAddress_NonRuleLockDoesNot()
        {
            // SC01's rule IP1license allows one rule lock per address, so the second rule lock
            // from this address is refused. A non-rule lock ignores the rule and takes one more
            // licence, leaving 1 of the 3 free.
            var box = Open("SC01");
            Assert.Equal(LicenseRule.IP1license, box.GetAppLicenses().Rule);
            box.RuleLockLicense();
            Assert.Throws<QuareLorException>(() => box.RuleLockLicense());
            box.NonRuleLockLicense();
            Assert.Equal(1, box.CheckAppLicenses().LicensesCount);
        }

        [Fact]
        public void Rand_Rijndael_AndInternalRsa()
        {
            var box = Open("BOX1");
            Assert.Equal(100, box.Rand(100).Length);
            var key = Bellatra.CreateRijndaelCryptKey();
            box.SetSessionKey(key);
            // The same key goes into the session slot and the private slot, so CryptSession and
            // CryptPrivate agree while the fixed key gives other output.
            box.SetPrivateKey(key, "admin1");
            var session = box.CryptSession(Data);
            // Only the first 32 bytes are compared, since the output may be longer than the input.
            Assert.NotEqual(Data, session.Take(Data.Length));
            // The same key and data always give the same output.
            Assert.Equal(session, box.CryptSession(Data));
            Assert.Equal(session, box.CryptPrivate(Data));
            Assert.NotEqual(session, box.CryptFixed(Data));
            box.SetSessionKey(Bellatra.CreateRijndaelCryptKey());
            Assert.NotEqual(session, box.CryptSession(Data));
            foreach (RSAKeyType type in Enum.GetValues(typeof(RSAKeyType)))
            {
                // Encryption needs the user password and decryption does not.
                var sealedData = box.RSAEncryptInternal(type, Data, "user1");
                Assert.NotEqual(Data, sealedData);
                Assert.Equal(Data, box.RSADecryptInternal(type, sealedData));
            }
        }

        [Fact]
        public void CbuSc_RsaAndAesSlots()
        {
            var box = (ICbuScCryptobox)Open("SC01");
            var rsa = Bellatra.CreateCbuScRsaKey();
            // Bits are the modulus length in bytes times 8, so 128 bytes give 1024 bits.
            var rsaInfo = new CbuScRsaKeyInfo { bits = rsa.Modulus.Length * 8, access = CbuScKeyAccess.USE_ACCESS_ALWAYS | CbuScKeyAccess.SET_ACCESS_ALWAYS };
            box.SetKeyRSA(0, rsa, rsaInfo);
            box.SetKeyInfoRSA(0, rsaInfo);
            Assert.Equal(rsaInfo, box.GetKeyInfoRSA(0));
            var sealedData = box.EncryptRSA(0, CbuScRsaKeyMode.PublKey, Data);
            Assert.Equal(Data, box.DecryptRSA(0, CbuScRsaKeyMode.PrivKey, sealedData));
            var aesKey = new byte[16];
            RandomNumberGenerator.Create().GetBytes(aesKey);
            // USE_ACCESS_UPW requires the user login before CryptAES. Setting the key is always
            // allowed.
            var aesInfo = new CbuScAesKeyInfo { length = 16, access = CbuScKeyAccess.USE_ACCESS_UPW | CbuScKeyAccess.SET_ACCESS_ALWAYS };
            box.SetKeyAES(0, aesKey, aesInfo);
            box.SetKeyInfoAES(0, aesInfo);
            Assert.Equal(aesInfo, box.GetKeyInfoAES(0));
            box.Login(CryptoboxLoginType.User, "user2");
            var iv = new byte[16];
            var cbc = box.CryptAES(0, CbuScAesKeyMode.CBC_ENCRYPT, iv, Data);
            Assert.NotEqual(Data, cbc);
            Assert.Equal(Data, box.CryptAES(0, CbuScAesKeyMode.CBC_DECRYPT, iv, cbc));
            // 21 bytes is not a multiple of 16, but OFB run twice with the same IV restores data
            // of any length. CBC gets the 32-byte data, two whole blocks.
            var odd = Data.Take(21).ToArray();
            Assert.Equal(odd, box.CryptAES(0, CbuScAesKeyMode.OFB, iv, box.CryptAES(0, CbuScAesKeyMode.OFB, iv, odd)));
        }

        [Fact]
        public void CbuSc_AKeyWhoseAccessNeedsTheAdmin_IsRefusedUntilTheAdminLogsIn()
        {
            var box = (ICbuScCryptobox)Open("SC01");
            var info = box.GetKeyInfoAES(1);
            Assert.Equal(CbuScKeyAccess.USE_ACCESS_APW | CbuScKeyAccess.SET_ACCESS_APW, info.access);
            var key = new byte[32];
            // Slot 1 needs the admin, so setting it is refused with no login and again with the
            // user login.
            Assert.Throws<QuareLorException>(() => box.SetKeyAES(1, key, info));
            box.Login(CryptoboxLoginType.User, "user2");
            Assert.Throws<QuareLorException>(() => box.SetKeyAES(1, key, info));
            box.Login(CryptoboxLoginType.Admin, "admin2");
            box.SetKeyAES(1, key, info);
            Assert.Equal(16, box.CryptAES(1, CbuScAesKeyMode.OFB, new byte[16], new byte[16]).Length);
            // A new box session has no admin login, so the slot is refused there: a login belongs
            // to its session.
            Assert.Throws<QuareLorException>(() => ((ICbuScCryptobox)Open("SC01")).CryptAES(1, CbuScAesKeyMode.OFB, new byte[16], new byte[16]));
        }

        [Fact]
        public void NetworkManager_ScansAndOpensBoxes_AndRaisesCryptoboxEvent()
        {
            var cbm = Bellatra.CreateNetworkCBManager();
            var events = new List<CryptoboxEventInfo>();
            cbm.CryptoboxEvent += (s, e) => { lock (events) events.Add(e); };
            // Port is passed as a string here and as an int elsewhere, so both Connect overloads
            // are used.
            cbm.Connect("127.0.0.1", Port.ToString());
            Assert.True(cbm.IsConnected);
            var handles = cbm.ScanBoxes();
            Assert.Equal(new[] { 1001, 2002 }, handles.Select(h => h.BoxName));
            Assert.Equal(BoxType.CbuSc, handles[1].BoxType);
            Assert.Equal("SN-0002", Encoding.ASCII.GetString(handles[1].SerialNumber));
            Assert.IsAssignableFrom<ICbuScCryptobox>(handles[1].Open());
            Assert.Equal(1001, cbm.OpenByIndex(0).BoxName);
            Assert.Equal(2002, cbm.OpenByName(2002, 3).BoxName);
            // Events arrive on another thread, hence the lock and WaitFor. EventId carries the box
            // id.
            Server("add name=NEW1 id=3003 type=0");
            Assert.True(WaitFor(events, e => e.EventType == CryptoboxEventType.BoxAttached && e.EventId == 3003));
            Server("remove NEW1");
            Assert.True(WaitFor(events, e => e.EventType == CryptoboxEventType.BoxRemoved && e.EventId == 3003));
            Assert.True(cbm.Disconnect());
            Assert.False(cbm.IsConnected);
        }

        [Fact]
        public void NetworkManager_UnknownIndexOrName_AndARemovedBox_AreRefused()
        {
            var cbm = Bellatra.CreateNetworkCBManager();
            cbm.Connect("127.0.0.1", Port);
            // Only two boxes exist, so index 2 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => cbm.OpenByIndex(2));
            Assert.Throws<QuareLorException>(() => cbm.OpenByName(4711));
            var box = cbm.OpenByName(1001);
            Server("remove BOX1");
            // A box opened before its removal fails its check afterwards.
            Assert.Throws<QuareLorException>(() => box.CheckBox());
        }

        private static bool WaitFor(List<CryptoboxEventInfo> events, Func<CryptoboxEventInfo, bool> match)
        {
            // Polls up to 100 times at 100 ms, about 10 s, before giving up.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                lock (events)
                    if (events.Any(match))
                        return true;
            return false;
        }

        /// <summary>
        /// Broadcasts: runs only inside the loopback-only namespace of test.sh (unshare -rn).
        /// </summary>
        [Fact]
        public void NetworkScanner_FindsTheServerOnce_WithItsPortAndBoxCount()
        {
            // Fails at once outside the namespace, so the broadcast never leaves the machine.
            Assert.True(NetworkInterface.GetAllNetworkInterfaces().All(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback),
                "a scan broadcasts: run it only inside unshare -rn (test.sh)");
            var found = new List<ServerInfo>();
            var scanner = Bellatra.CreateNetworkScaner();
            scanner.ServerFound += (s, e) => { lock (found) found.Add(e); };
            scanner.ScanNetwork();
            // A fixed 2 s wait for replies. Assert.Single then requires exactly one reply.
            Thread.Sleep(2000);
            var server = Assert.Single(found);
            Assert.Equal("127.0.0.1", server.Name);
            Assert.Equal(Port, server.Port);
            Assert.Equal(2, server.BoxCount);
        }

        /// <summary>
        /// The local manager asks the Windows service controller first; under Mono that stops at
        /// ServiceController.GetServices, which throws NotImplementedException.
        /// </summary>
        [Fact]
        public void LocalManager_StopsAtTheWindowsServiceController_UnderMono()
        {
            var cbm = Bellatra.CreateLocalCBManager();
            Assert.Throws<NotImplementedException>(() => cbm.IsServiceRunning());
            Assert.Throws<NotImplementedException>(() => cbm.Start());
            Assert.False(cbm.IsRunning);
        }

        [Fact]
        public void Dispose_DisposesWhatItMade()
        {
            var cbm = Bellatra.CreateNetworkCBManager();
            cbm.Connect("127.0.0.1", Port);
            var box = Open("BOX1");
            box.NonRuleLockLicense();
            // Disposing Bellatra disconnects the managers it made and closes its boxes, which
            // releases the locked licence, so a new Bellatra sees both licences free.
            Bellatra.Dispose();
            Assert.False(cbm.IsConnected);
            Assert.Throws<QuareLorException>(() => box.CheckBox());
            using (var other = new Bellatra())
                Assert.Equal(2, other.OpenBox(new Uri("smartos://127.0.0.1:" + Port + "/BOX1")).CheckAppLicenses().LicensesCount);
            // A second Dispose must not throw.
            Bellatra.Dispose();
        }
    }
}
