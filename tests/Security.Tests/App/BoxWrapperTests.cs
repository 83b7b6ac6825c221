using System;
using System.Linq;
using App.Core;
using QuareLor;
using QuareLor.CBIOS;
using Security.Tests.QuareLor;
using Xunit;

namespace Security.Tests.App
{
    /// <summary>
    /// The box wrappers over boxes of the stand-in box server (BOX1: Cbu, VERSA, developer 77; SC01: CbuSc, XS).
    /// </summary>
    public class BoxWrapperTests : BoxServerTest
    {
        [Fact]
        public void WrappersShowTheBoxAndDisposingTheHandleClosesItsSession()
        {
            var manager = Bellatra.CreateNetworkCBManager();
            manager.Connect("127.0.0.1", Port);
            // The scanned handle of SC01 (box name 2002) is wrapped without opening the box.
            var scanned = new BoxHandleWrapper(new BoxContext(), manager.ScanBoxes().Single(h => h.BoxName == 2002));

            // CbuSc shows as Comparison.Greater and its model as Priority.Medium. For BOX1 below,
            // Cbu shows as Equal and VERSA as Low.
            Assert.Equal((2002, Comparison.Greater, Priority.Medium, 77, false), (scanned.BoxName, scanned.BoxType, scanned.ModelInfo, scanned.DeveloperId, scanned.IsLocked));
            Assert.Equal(("LABEL-SC01", "SN-0002"), (scanned.Label, scanned.SerialNumber));
            Assert.Equal(new Uri("smartos://127.0.0.1:" + Port + "/SC01"), scanned.Uri);
            // The Uri is built once and then reused, so repeated reads return the same instance.
            Assert.Same(scanned.Uri, scanned.Uri);

            ICryptobox box = Open("BOX1");
            // This licence is held on the session the handle wraps. BOX1 has 2 licences: 1 is free
            // while the handle is open and 2 after it is disposed, so disposing closes that
            // session and gives the licence back.
            box.NonRuleLockLicense();
            using (var opened = new CryptoboxHandle(new BoxContext(), box))
            {
                Assert.Equal((1001, Comparison.Equal, Priority.Low, 77), (opened.BoxName, opened.BoxType, opened.ModelInfo, opened.DeveloperId));
                Assert.Equal(("LABEL-BOX1", "SN-0001"), (opened.Label, opened.SerialNumber));
                Assert.Equal(new Uri("smartos://127.0.0.1:" + Port + "/BOX1"), opened.Uri);
                Assert.Equal(1, Open("BOX1").CheckAppLicenses().LicensesCount);
            }

            Assert.Equal(2, Open("BOX1").CheckAppLicenses().LicensesCount);
        }

        [Fact]
        public void LabelAndSerialNumberLoseTheirTrailingNulPaddingOnly()
        {
            var wrapper = new BoxHandleWrapper(new BoxContext(), new PaddedHandle());

            // Only trailing NULs are cut: {0,65,66,0,0} gives "\0AB", so a leading NUL stays, and
            // so does the inner space of the serial number.
            Assert.Equal(("\0AB", "S 1"), (wrapper.Label, wrapper.SerialNumber));
        }

        /// <summary>A box handle whose label and serial number are padded with NULs, as a dongle gives them.</summary>
        private sealed class PaddedHandle : IBoxHandle
        {
            public byte[] Label => new byte[] { 0, 65, 66, 0, 0 };
            public byte[] SerialNumber => new byte[] { 83, 32, 49, 0 };
            /// <summary>
            /// Every other member throws, so the wrapper must read nothing but Label and
            /// SerialNumber for these two properties.
            /// </summary>
            public BoxType BoxType => throw new NotImplementedException();
            public int BoxName => throw new NotImplementedException();
            public BoxVersion FirmwareVersion => throw new NotImplementedException();
            public BoxModelInfo ModelInfo => throw new NotImplementedException();
            public BoxRAMSize MemorySize => throw new NotImplementedException();
            public int DeveloperID => throw new NotImplementedException();
            public int CbiosVersion => throw new NotImplementedException();
            public BoxLoginInfo LoginInfo => throw new NotImplementedException();
            public bool IsMPI => throw new NotImplementedException();
            public bool IsLocked => throw new NotImplementedException();
            public Uri GetURI() => throw new NotImplementedException();
            public ICryptoboxManager GetCryptoboxManager() => throw new NotImplementedException();
            public ICryptobox Open(int appID) => throw new NotImplementedException();
            public ICryptobox Open() => throw new NotImplementedException();
        }
    }
}
