using System;
using System.IO;
using System.Linq;
using System.Text;
using LogicNP.CryptoLicensing;
using Lorvirix.Platform;
using Xunit;

namespace Security.Tests.App
{
    public class LicenseStorageTests
    {
        private const int File = (int)LicenseStorageMode.ToFile, Registry = (int)LicenseStorageMode.ToRegistry;
        private const int Default = (int)LicenseCodeStorageMechanism.Default, Custom = (int)LicenseCodeStorageMechanism.Custom;

        [Fact]
        public void CustomStorageKeepsTheCodeEncryptedInTheRegistry()
        {
            // The evaluation code carries only "ID=1" and serves as the fallback when nothing is
            // stored.
            string path = Licences.RegistryPath(), code = Licences.Code(), evaluation = Licences.Code("ID=1");
            // The object is built with Default and switched to Custom before Save, so the
            // mechanism in force at Save time decides how the code is stored.
            var saved = new LicenseCodeObject(Registry, Default, path, Licences.ValidationKey, code) { StorageMechanism = Custom };

            Assert.True(saved.Save());
            Assert.True(saved.IsStored);
            // Registry keys map to folders under RegistryRoot. Custom storage writes a value file
            // named "=", and Default writes one named "=LicenseCode".
            string file = Path.Combine(Licences.RegistryRoot, path.Replace('\\', '/'), "=");
            byte[] stored = System.IO.File.ReadAllBytes(file);
            // The first 12 characters of the code must appear neither as UTF-16 nor as UTF-8 text,
            // so the stored bytes are not the plain code.
            Assert.DoesNotContain(code.Substring(0, 12), Encoding.Unicode.GetString(stored) + Encoding.UTF8.GetString(stored));

            // Load replaces the evaluation code passed in here with the stored code, and the
            // status then follows the loaded code.
            var loaded = new LicenseCodeObject(Registry, Custom, path, Licences.ValidationKey, evaluation);
            Assert.True(loaded.Load());
            Assert.Equal(code, loaded.LicenseCode);
            Assert.Equal(LicenseStatus.SignatureInvalid, loaded.Status);

            Assert.True(loaded.Remove());
            Assert.False(loaded.IsStored);
            Assert.False(System.IO.File.Exists(file));
            // After Remove, Load fails and LicenseCode falls back to the evaluation code.
            Assert.False(loaded.Load());
            Assert.Equal(evaluation, loaded.LicenseCode);
        }

        [Fact]
        public void CustomStorageLoadFallsBackToTheEvaluationCodeWhenNothingIsStored()
        {
            var licence = new LicenseCodeObject(Registry, Custom, Licences.RegistryPath(), Licences.ValidationKey, Licences.Code("ID=2"));

            Assert.False(licence.IsStored);
            Assert.False(licence.Load());
            Assert.Equal(Licences.Code("ID=2"), licence.LicenseCode);
            // With Custom storage, Remove returns true even when nothing was stored. With Default,
            // a second Remove returns false.
            Assert.True(licence.Remove());
        }

        [Fact]
        public void TheLibraryStoresCodesInFiles()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
            var saved = new LicenseCodeObject(File, Default, path, Licences.ValidationKey, Licences.Code());
            // StoragePath is kept as given.
            Assert.Equal(path, saved.StoragePath);
            Assert.True(saved.Save());

            var loaded = new LicenseCodeObject(File, Default, path, Licences.ValidationKey);
            Assert.True(loaded.Load());
            Assert.Equal(Licences.Code(), loaded.LicenseCode);
            Assert.False(loaded.IsValid);

            Assert.True(loaded.Remove());
            // Once the file is gone, a second Remove returns false.
            Assert.False(loaded.Remove());
            Assert.False(new LicenseCodeObject(File, Default, path, Licences.ValidationKey).Load());
            Assert.False(System.IO.File.Exists(path));
        }

        [Fact]
        public void TheLibraryStoresCodesInTheRegistryThatIsStoredReads()
        {
            string path = Licences.RegistryPath();
            string value = Path.Combine(Licences.RegistryRoot, path.Replace('\\', '/'), "=LicenseCode");
            var saved = new LicenseCodeObject(Registry, Default, path, Licences.ValidationKey, Licences.Code());
            Assert.True(saved.Save());
            Assert.True(saved.IsStored);
            Assert.True(System.IO.File.Exists(value));

            var loaded = new LicenseCodeObject(Registry, Default, path, Licences.ValidationKey);
            Assert.True(loaded.Load());
            Assert.Equal(Licences.Code(), loaded.LicenseCode);
            Assert.True(loaded.Remove());
            Assert.False(System.IO.File.Exists(value));
            Assert.False(loaded.IsStored);
            Assert.False(loaded.Remove());
            Assert.False(loaded.Load());
        }

        [Fact]
        public void StoragePathAndToStringNameTheModeAndPath()
        {
            string path = Licences.RegistryPath();

            // ToString gives the mode, the path in single quotes, then the mechanism.
            Assert.Equal("Registry @ '" + path + "' using Default", new LicenseCodeObject(Registry, Default, path, Licences.ValidationKey).ToString());
            Assert.Null(new LicenseCodeObject(Licences.ValidationKey).StoragePath);
            // File mode with no path falls back to a default path ending in ".lic".
            Assert.EndsWith(".lic", new LicenseCodeObject(File, Default, Licences.ValidationKey).StoragePath);
        }
    }
}
