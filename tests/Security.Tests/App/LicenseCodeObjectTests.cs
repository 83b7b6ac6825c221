using System;
using LogicNP.CryptoLicensing;
using Lorvirix.Platform;
using Xunit;

namespace Security.Tests.App
{
    public class LicenseCodeObjectTests
    {
        private const int File = (int)LicenseStorageMode.ToFile, Registry = (int)LicenseStorageMode.ToRegistry;

        [Fact]
        public void EveryConstructorFormRefusesACodeThatIsNotSigned()
        {
            string key = Licences.ValidationKey, path = Licences.RegistryPath();
            // The five forms are: key only; key and code; registry mode with its default path;
            // with a path; and with a path and a code.
            var forms = new[]
            {
                new LicenseCodeObject(key),
                new LicenseCodeObject(key, Licences.Code()),
                new LicenseCodeObject(Registry, 0, key),
                new LicenseCodeObject(Registry, 0, path, key),
                new LicenseCodeObject(Registry, 0, path, key, Licences.Code()),
            };

            foreach (LicenseCodeObject licence in forms)
            {
                // No private key exists for the validation key, so Apply always refuses. Every
                // flag, count and feature then reads as unset.
                Assert.False(licence.Apply(Licences.Code()));
                Assert.Equal(LicenseStatus.SignatureInvalid, licence.Status);
                Assert.False(licence.IsValid);
                Assert.False(licence.IsExpired);
                Assert.False(licence.IsEvaluation);
                Assert.False(licence.HasMaxInstancesExceeded);
                Assert.False(licence.IsFeaturePresent(1));

                ILicenseObject read = licence;
                ILicenseCodeObject code = licence;
                Assert.Equal(0, read.ID);
                Assert.Equal(0, read.Features);
                Assert.Equal(0, read.MaxInstances);
                Assert.Null(read.MachineCode);
                Assert.False(code.HasMaxInstances || code.HasDateExpires || code.HasUserData);
                // A refused code is still kept as LicenseCode, and the key is kept exactly as
                // given.
                Assert.Equal(Licences.Code(), code.LicenseCode);
                Assert.Equal(key, code.ValidationKey);
                licence.Dispose();
            }
        }

        [Fact]
        public void StatusSaysWhyACodeIsRefused()
        {
            // NotApplied holds only until a code is applied.
            Assert.Equal(LicenseStatus.NotApplied, new LicenseCodeObject(Licences.ValidationKey).Status);
            Assert.Equal(LicenseStatus.ValidationKeyInvalid, new LicenseCodeObject(null, Licences.Code()).Status);
            Assert.Equal(LicenseStatus.ValidationKeyInvalid, new LicenseCodeObject("not a key", Licences.Code()).Status);
            // Text that is not base64 is reported as CodeMalformed, and so is valid base64 that
            // does not form a code.
            Assert.Equal(LicenseStatus.CodeMalformed, new LicenseCodeObject(Licences.ValidationKey, "not base64!").Status);
            Assert.Equal(LicenseStatus.CodeMalformed, new LicenseCodeObject(Licences.ValidationKey, "AP8=").Status);

            // With no key given, Apply reports the key rather than the signature, so the key is
            // checked first.
            var licence = new LicenseCodeObject();
            Assert.False(licence.Apply(Licences.Code()));
            Assert.Equal(LicenseStatus.ValidationKeyInvalid, licence.Status);
        }

        [Fact]
        public void ACodeWithNoSignatureIsRefusedLikeAnyBadCode()
        {
            const string unsigned = "AAVJRD00Mg==";
            var licence = new LicenseCodeObject(Licences.ValidationKey);

            Assert.False(licence.Apply(unsigned));
            Assert.Equal(LicenseStatus.SignatureInvalid, licence.Status);
            // The registry constructor that takes a code reports the same status.
            Assert.Equal(LicenseStatus.SignatureInvalid, new LicenseCodeObject(Registry, 0, Licences.RegistryPath(), Licences.ValidationKey, unsigned).Status);
        }

        [Fact]
        public void ARefusedCodeStaysRefusedAfterAStatusReset()
        {
            var licence = new LicenseCodeObject(Licences.ValidationKey, Licences.Code());

            // Reading IsValid and IsExpired leaves the status at SignatureInvalid.
            Assert.False(licence.IsValid);
            Assert.False(licence.IsExpired);
            Assert.Equal(LicenseStatus.SignatureInvalid, licence.Status);
        }
    }
}
