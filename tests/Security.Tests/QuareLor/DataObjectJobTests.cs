using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QuareLor;
using QuareLor.CBIOS;
using QuareLor.DO;
using Xunit;

namespace Security.Tests.QuareLor
{
    /// <summary>
    /// The data-object jobs, through Bellatra against the stand-in box server: objects kept in box RAM
    /// (BOX1) and objects the box keeps itself (SC01, whose RSA slot 0 gets the distributor's public key).
    /// </summary>
    public class DataObjectJobTests : BoxServerTest
    {
        /// <summary>
        /// Type, RAM and offset are set and the object is added before Connect, since placement
        /// can't change once connected.
        /// </summary>
        private T Create<T>(DOType type, IPartition partition, RAMType ram = RAMType.RAM1, int offset = 0) where T : IDataObject
        {
            var dataObject = (T)Bellatra.CreateDataObject(type);
            dataObject.Ram = ram;
            dataObject.Offset = offset;
            partition.Add(dataObject);
            return dataObject;
        }

        /// <summary>
        /// Saves the partition, disconnects it, and connects a copy loaded from the saved bytes, so
        /// only one of the two is ever connected to the box.
        /// </summary>
        private IPartition Reconnect(IPartition partition, ICryptobox box)
        {
            var stream = new MemoryStream();
            partition.Save(stream);
            partition.Disconnect();
            var loaded = Bellatra.CreatePartition();
            // A new stream over the saved bytes starts at position 0; the written stream is left
            // at its end.
            loaded.Load(new MemoryStream(stream.ToArray()));
            loaded.Connect(box);
            return loaded;
        }

        [Fact]
        public void Partition_ConnectsItsObjects_AndComesBackFromAStream()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var memory = Create<IMemory>(DOType.Memory, partition, RAMType.RAM2, 16);
            memory.Size = 8;
            Create<INetLicense>(DOType.NetLicense, partition);
            Assert.False(partition.IsConnected);
            partition.Connect(box);
            Assert.True(partition.IsConnected);
            // The box reports RAM1, RAM2 and RAM3 sizes of 256, 1024 and 4096.
            Assert.Equal(new[] { 256, 1024, 4096 }, new[] { partition.Ram1, partition.GetSize(RAMType.RAM2), partition.Ram3 });
            Assert.True(partition.AppID >= 0);
            // Placement is fixed once the partition is connected.
            Assert.Throws<InvalidOperationException>(() => memory.Offset = 20);

            var loaded = Reconnect(partition, box);
            Assert.False(partition.IsConnected);
            var objects = loaded.ToArray();
            Assert.Equal(new[] { DOType.Memory, DOType.NetLicense }, objects.Select(o => o.Type).ToArray());
            Assert.Equal(RAMType.RAM2, objects[0].Ram);
            Assert.Equal(16, objects[0].Offset);
            Assert.Equal(8, ((IMemory)objects[0]).Size);
        }

        [Fact]
        public void Partition_Reloaded_KeepsTheObjectsTheBoxKeepsApart()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            Create<IBinding>(DOType.ServerBinding, partition);
            Create<IGeoLicense>(DOType.ServerGeoLicense, partition);
            // The binding and geo licence state lives in the box, so the reloaded objects act on
            // it directly.
            var objects = Reconnect(partition, box).ToArray();
            ((IBinding)objects[0]).Bind();
            Assert.Equal(BindingStatus.Bound, ((IBinding)objects[0]).GetStatus());
            Assert.Equal(BindingStatus.Unbound, ((IGeoLicense)objects[1]).GetStatus().status);
        }

        [Fact]
        public void Memory_SetThenGet_InsideItsSize_AtItsPlaceInRam()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var memory = Create<IMemory>(DOType.Memory, partition, RAMType.RAM1, 100);
            memory.Size = 10;
            partition.Connect(box);
            // Offset 2 inside a memory at RAM1 offset 100 writes box RAM 102 to 104.
            memory.Set(new byte[] { 1, 2, 3 }, 2, "user1");
            Assert.Equal(new byte[] { 1, 2, 3 }, memory.Get(3, 2));
            Assert.Equal(new byte[] { 1, 2, 3 }, box.ReadRAM(RAMType.RAM1, 102, 3));
            // Offset 8 plus 4 bytes is 12, past the size of 10.
            Assert.Throws<ArgumentOutOfRangeException>(() => memory.Set(new byte[4], 8));
            Assert.Throws<QuareLorException>(() => memory.Set(new byte[1], 0, "wrong"));
            var again = (IMemory)Reconnect(partition, box).Single();
            // The reloaded object sees what was written earlier: bytes 0 and 1 were never set,
            // then 1, 2, 3.
            Assert.Equal(new byte[] { 0, 0, 1, 2, 3 }, again.Get(5, 0));
        }

        [Fact]
        public void NumberOfDays_StepsOncePerBoxDay_AndRefusesUsedUpDays()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var days = Create<INumberOfDays>(DOType.NumberOfDays, partition);
            partition.Connect(box);
            days.Set(2, (byte[])null);
            // The first Verify anchors on the current box day; Value stays 2 that day.
            days.Verify();
            Assert.Equal(2, days.Value);
            // The clock command moves the box clock by the given seconds; 86400 is one day.
            Server("clock BOX1 86400");
            // Two verifies on the same box day count once: 2 becomes 1.
            days.Verify();
            days.Verify();
            Assert.Equal(1, days.Value);
            Server("clock BOX1 86400");
            days.Verify();
            Assert.Equal(0, days.Value);
            Server("clock BOX1 86400");
            // With no days left, the next box day is refused.
            var refused = Assert.Throws<QuareLorException>(() => days.Verify());
            Assert.Equal(DoErrors.InvalidPrepareArgument, refused.Error);
            days.Unlimited();
            Assert.Equal(int.MaxValue, days.Value);
        }

        [Fact]
        public void ExpirationDateRelative_AnchorsOnFirstVerify_AndCountsDownOnTheBoxClock()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var relative = Create<IExpirationDateRelative>(DOType.ExpirationDateRelative, partition, RAMType.RAM1, 8);
            partition.Connect(box);
            relative.Set(3, (byte[])null);
            // Verify anchors the count; two box days later (172800 s) Value is 3 - 2 = 1 without
            // another Verify.
            relative.Verify();
            Assert.Equal(3, relative.Value);
            Server("clock BOX1 172800");
            Assert.Equal(1, relative.Value);
            relative.Inc(5);
            Assert.Equal(6, relative.Value);
            // Dec past zero stops at 0 rather than going negative.
            relative.Dec(10);
            Assert.Equal(0, relative.Value);
            relative.Clear();
            Assert.Equal(DoErrors.Expired, Assert.Throws<QuareLorException>(() => relative.Verify()).Error);
        }

        [Fact]
        public void ExpirationDateRelative_VerifyRefusesADateThatHasRunOut_OrABoxDayBeforeItsAnchor()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var relative = Create<IExpirationDateRelative>(DOType.ExpirationDateRelative, partition);
            partition.Connect(box);
            relative.Set(5, (byte[])null);
            relative.Verify();
            // A box day before the anchor is refused with InvalidPrepareArgument.
            Server("clock BOX1 -86400");
            Assert.Equal(DoErrors.InvalidPrepareArgument, Assert.Throws<QuareLorException>(() => relative.Verify()).Error);
            // Net of the step back this is day 4 after the anchor, still inside 5 days; the next
            // step reaches day 6, which has run out.
            Server("clock BOX1 432000");
            relative.Verify();
            Server("clock BOX1 172800");
            Assert.Equal(0, relative.Value);
            Assert.Equal(DoErrors.InvalidPrepareArgument2, Assert.Throws<QuareLorException>(() => relative.Verify()).Error);
        }

        [Fact]
        public void ExpirationDateAndTime_VerifyRefusesAnExpiredDate()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var expiry = Create<IExpirationDateAndTime>(DOType.ExpirationDateAndTime, partition, RAMType.RAM3, 0);
            partition.Connect(box);
            var end = DateTimeOffset.UtcNow.AddDays(1);
            expiry.Set(end, "admin1");
            // The expiry is kept to whole seconds, so only seconds are compared.
            Assert.Equal(end.ToUnixTimeSeconds(), expiry.ExpirationTime.ToUnixTimeSeconds());
            expiry.Verify();
            expiry.Inc(TimeSpan.FromDays(1));
            // After Inc the end is two days out; 1.5 days later (129600 s) half a day is left. One
            // more day passes it.
            Server("clock BOX1 129600");
            expiry.Verify();
            Assert.True(expiry.TimeLeft < TimeSpan.FromDays(1));
            Server("clock BOX1 86400");
            Assert.Equal(DoErrors.InvalidPrepareArgument2, Assert.Throws<QuareLorException>(() => expiry.Verify()).Error);
            expiry.Unlimited();
            expiry.Verify();
            Assert.Equal(DateTimeOffset.MaxValue, expiry.Get((byte[])null));
        }

        [Fact]
        public void CounterAndTimeAllowed_TakeUntilUsedUp()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            // Counter at RAM1 offset 40 and TimeAllowed at 44 sit four bytes apart.
            var counter = Create<IDOIntPartialBase>(DOType.Counter, partition, RAMType.RAM1, 40);
            var minutes = Create<ITimeAllowed>(DOType.TimeAllowed, partition, RAMType.RAM1, 44);
            partition.Connect(box);
            counter.Value = 2;
            ((IDOVerifiable)counter).Verify();
            counter.Inc(3);
            Assert.Equal(4, counter.Value);
            counter.Dec(4);
            Assert.Equal(DoErrors.NoUsageCounter, Assert.Throws<QuareLorException>(() => ((IDOVerifiable)counter).Verify()).Error);
            minutes.Set(30, "user1");
            // 30 minutes less 25 leaves 5, so asking for 6 is refused.
            minutes.Verify(25);
            Assert.Equal(5, minutes.Value);
            Assert.Throws<QuareLorException>(() => minutes.Verify(6));
            // 70000 is outside the range TimeAllowed accepts.
            Assert.Throws<ArgumentOutOfRangeException>(() => minutes.Value = 70000);
        }

        [Fact]
        public void PasswordHash_VerifiesOnlyTheSetPassword()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var hash = Create<IPasswordHash>(DOType.PasswordHash, partition, RAMType.RAM2, 0);
            partition.Connect(box);
            hash.Set("secret");
            hash.Verify("secret");
            Assert.Equal(DoErrors.HashError, Assert.Throws<QuareLorException>(() => hash.Verify("other")).Error);
        }

        [Fact]
        public void NetLicense_SetsTheBoxRule_AndKeepsTheCountInRange()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var licence = Create<INetLicense>(DOType.NetLicense, partition);
            partition.Connect(box);
            // Setting the licence also sets the box's application licence rule.
            licence.Set(new AppLicensesRule { LicensesCount = 5, Rule = LicenseRule.Default }, "admin1");
            Assert.Equal(5, licence.Get().LicensesCount);
            Assert.Equal(5, box.GetAppLicenses().LicensesCount);
            // 5 + 3 = 8; Dec 20 stops at 0, and a Dec at 0 throws.
            licence.Inc(3, "admin1");
            licence.Dec(20, "admin1");
            Assert.Equal(0, licence.Value);
            Assert.Throws<InvalidOperationException>(() => licence.Dec(1, "admin1"));
            licence.Set(new AppLicensesRule { LicensesCount = int.MaxValue }, "admin1");
            Assert.Equal(int.MaxValue, licence.Get().LicensesCount);
            // 300 is refused while int.MaxValue is accepted.
            Assert.Throws<ArgumentOutOfRangeException>(() => licence.Set(new AppLicensesRule { LicensesCount = 300 }, "admin1"));
            // The same Set under "user1" is refused by the box.
            Assert.Throws<QuareLorException>(() => licence.Set(new AppLicensesRule { LicensesCount = 1 }, "user1"));
        }

        [Fact]
        public void ServerBindingAndGeoLicense_BindAndActivateThroughTheBox()
        {
            var box = Open("BOX1");
            var partition = Bellatra.CreatePartition();
            var binding = Create<IBinding>(DOType.ServerBinding, partition);
            var geo = Create<IGeoLicense>(DOType.ServerGeoLicense, partition);
            partition.Connect(box);
            Assert.Equal(BindingStatus.Unbound, binding.GetStatus());
            binding.Bind();
            Assert.Equal(BindingStatus.Bound, binding.GetStatus());
            // Verify is refused while only bound; activation needs the 20 bytes GenerateActivation
            // gives, not any 20 bytes.
            Assert.Throws<QuareLorException>(() => binding.Verify());
            Assert.Throws<QuareLorException>(() => binding.Activate(new byte[20]));
            var activation = binding.GenerateActivation();
            Assert.Equal(20, activation.Length);
            binding.Activate(activation);
            Assert.Equal(BindingStatus.Activated, binding.GetStatus());
            binding.Verify();
            // After Clear, Set with the UTF-8 name brings the binding back to Bound.
            binding.Clear("user1");
            binding.Set(Encoding.UTF8.GetBytes("user1"));
            Assert.Equal(BindingStatus.Bound, binding.GetStatus());

            Assert.True(geo.GetStatus().isNeedToBind);
            geo.Bind();
            var status = geo.GetStatus();
            Assert.Equal(BindingStatus.Bound, status.status);
            Assert.False(status.isNeedToBind);
            // The bind timestamp comes from the box clock and must lie within 5 minutes of local
            // UTC.
            Assert.True(Math.Abs((DateTimeOffset.UtcNow - status.timestamp).TotalMinutes) < 5);
            Assert.Equal(0, geo.Get(100).latitude);
            Assert.Throws<NotSupportedException>(() => geo.Set(new GeoData()));
        }

        [Fact]
        public void ClientBindingAndGeoLicense_AndTheirCryptoTwins_AreNotSupported()
        {
            // Client-side kinds fail at creation; an unknown type number fails with a
            // QuareLorException instead.
            foreach (var type in new[] { DOType.ClientBinding, DOType.CryptoClientBinding, DOType.ClientGeoLicense, DOType.CryptoClientGeoLicense })
                Assert.Throws<NotSupportedException>(() => Bellatra.CreateDataObject(type));
            Assert.Throws<QuareLorException>(() => Bellatra.CreateDataObject((DOType)99));
        }

        [Fact]
        public void CryptoObjects_TakeOnlySignaturesOfTheDistributorKeyTheBoxHolds()
        {
            var box = (ICbuScCryptobox)Open("SC01");
            var rsa = new RSACryptoServiceProvider(1024);
            var pair = rsa.ExportParameters(true);
            var distributor = Bellatra.CreateBellatraRsaKey();
            distributor.Import(pair);
            var publicHalf = Bellatra.CreateCbuScRsaKey();
            publicHalf.Import(rsa.ExportParameters(false));
            // The distributor's public half goes into RSA slot 0, keeping that slot's current key
            // info.
            box.SetKeyRSA(0, publicHalf, box.GetKeyInfoRSA(0));
            var partition = Bellatra.CreatePartition();
            var counter = Create<ICDOIntBase>(DOType.CryptoCounter, partition);
            var password = Create<ICryptoPasswordHash>(DOType.CryptoPasswordHash, partition);
            var expiry = Create<ICryptoExpirationDateTime>(DOType.CryptoExpirationDateTime, partition);
            partition.Connect(box);
            var signer = Bellatra.CreateCDOSignature();

            // A signature from the imported key and one made from the raw RSA parameters are both
            // accepted; 5 + 2 - 3 = 4.
            counter.Set(5, signer.Create(5, box.BoxName, distributor));
            counter.Inc(2, signer.Create(2, box.BoxName, pair));
            counter.Dec(3);
            Assert.Equal(4, counter.Value);
            // Refused: a key the box doesn't hold, a different box name, and a signed value that
            // differs from the one set.
            Assert.Throws<QuareLorException>(() => counter.Set(9, signer.Create(9, box.BoxName, Bellatra.CreateBellatraRsaKey())));
            Assert.Throws<QuareLorException>(() => counter.Set(9, signer.Create(9, box.BoxName + 1, distributor)));
            Assert.Throws<QuareLorException>(() => counter.Set(9, signer.Create(8, box.BoxName, distributor)));
            counter.Unlimited(signer.Create(box.BoxName, distributor));
            Assert.Equal(int.MaxValue, counter.Value);

            password.Set("secret", signer.Create("secret", box.BoxName, distributor));
            password.Verify("secret");
            Assert.Throws<QuareLorException>(() => password.Verify("other"));

            var end = DateTimeOffset.UtcNow.AddHours(1);
            expiry.Set(end, signer.Create(end, box.BoxName, distributor));
            expiry.Verify();
            Assert.Equal(end.ToUnixTimeSeconds(), expiry.ExpirationTime.ToUnixTimeSeconds());
            // Two box hours pass an end one hour out; Inc 3 hours moves it past the box clock
            // again.
            Server("clock SC01 7200");
            Assert.Throws<QuareLorException>(() => expiry.Verify());
            expiry.Inc(TimeSpan.FromHours(3), signer.Create(TimeSpan.FromHours(3), box.BoxName, distributor));
            expiry.Verify();
        }

        [Fact]
        public void CryptoBindingAndGeoLicense_NeverActOnTheirPlainTwinsState()
        {
            var box = Open("SC01");
            var partition = Bellatra.CreatePartition();
            var binding = Create<IBinding>(DOType.ServerBinding, partition);
            var cryptoBinding = Create<ICryptoBinding>(DOType.CryptoServerBinding, partition);
            var geo = Create<IGeoLicense>(DOType.ServerGeoLicense, partition);
            var cryptoGeo = Create<ICryptoGeoLicense>(DOType.CryptoServerGeoLicense, partition);
            partition.Connect(box);
            // Plain Bind must leave the crypto twins Unbound, and unsigned bytes are refused by
            // them.
            binding.Bind();
            geo.Bind();
            Assert.Equal(BindingStatus.Unbound, cryptoBinding.GetStatus());
            Assert.Equal(BindingStatus.Unbound, cryptoGeo.GetStatus().status);
            Assert.Throws<QuareLorException>(() => cryptoBinding.Set(new byte[] { 1, 2, 3 }));
            Assert.Throws<QuareLorException>(() => cryptoGeo.Set(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void RumsManager_GeneratesARequest_AndTakesItsActivation()
        {
            var box = Open("BOX1");
            var rums = Bellatra.CreateRumsManager();
            const string project = "6b1f0d4e-project";
            // No request exists until one is received.
            Assert.False(rums.IsGeneratedRequestAsync(box, project).Result);
            var request = rums.ReceiveRequestAsync(box, project, false, "first").Result;
            Assert.True(rums.IsGeneratedRequestAsync(box, project).Result);
            // With false the stored request is returned again; the overload taking only a name
            // makes a new one.
            Assert.Equal(request, rums.ReceiveRequestAsync(box, project, false, "again").Result);
            var regenerated = rums.ReceiveRequestAsync(box, project, "new").Result;
            Assert.NotEqual(request, regenerated);
            // The activation must be the SHA-1 of the current request; the old request's hash is
            // refused, and the accepted one clears the pending request.
            Assert.ThrowsAny<Exception>(() => rums.ExecuteActivationAsync(box, project, SHA1.Create().ComputeHash(request)).Wait());
            rums.ExecuteActivationAsync(box, project, SHA1.Create().ComputeHash(regenerated)).Wait();
            Assert.False(rums.IsGeneratedRequestAsync(box, project).Result);
        }
    }
}
