using System;
using System.Text;
using App.Core;
using Lorvirix.Platform;
using QuareLor;
using QuareLor.CBIOS;
using QuareLor.DO;

namespace Example
{
    /// <summary>
    /// Uses the box library against the stand-in box server (stubs/CryptoboxServer); its TCP port
    /// is the first argument.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "47011";
            using (var bellatra = new Bellatra())
            {
                ICryptobox box = bellatra.OpenBox(new Uri("smartos://127.0.0.1:" + port + "/BOX1"), 7);
                Console.WriteLine("box {0} {1} {2}, label {3}, firmware {4}.{5}, RAM1 {6} bytes, at {7}", box.BoxName, box.BoxType, box.ModelInfo,
                    Encoding.ASCII.GetString(box.Label), box.FirmwareVersion.HiFwVersion, box.FirmwareVersion.LowFwVersion, box.MemorySize.Ram1, box.GetURI());
                box.WriteRAM(RAMType.RAM1, Encoding.ASCII.GetBytes("hello"), 16, "user1");
                Console.WriteLine("RAM1 at 16: " + Encoding.ASCII.GetString(box.ReadRAM(RAMType.RAM1, 16, 5)));
                box.Login(CryptoboxLoginType.User, "user1");
                Console.WriteLine("logged in: " + box.LoginInfo);
                Console.WriteLine("random: " + BitConverter.ToString(box.Rand(8)));
                DataObjectPart(bellatra, box);
                AppPart(bellatra, port);
            }
        }

        /// <summary>
        /// A data object kept in box RAM: a number of days in a partition connected to the box.
        /// </summary>
        private static void DataObjectPart(Bellatra bellatra, ICryptobox box)
        {
            var partition = bellatra.CreatePartition();
            var days = (INumberOfDays)bellatra.CreateDataObject(DOType.NumberOfDays);
            days.Offset = 64;
            partition.Add(days);
            partition.Connect(box);
            days.Set(30, "user1");
            days.Verify();
            Console.WriteLine("days left: {0}", days.Value);
        }

        /// <summary>
        /// The App part (003): a licence code kept encrypted in the registry stand-in (custom storage), the
        /// licensee details from user data, and the box wrappers. No code verifies, so the licence is refused.
        /// </summary>
        private static void AppPart(Bellatra bellatra, string port)
        {
            const string path = @"HKEY_CURRENT_USER\Software\Example\Licence", key = "example validation key";
            var licence = new LicenseCodeObject(2, (int)LicenseCodeStorageMechanism.Custom, path, key, "AAVJRD00Mg==");
            Console.WriteLine("licence saved: {0}, stored: {1}, loaded back: {2}, status: {3}, removed: {4}",
                licence.Save(), licence.IsStored, new LicenseCodeObject(2, 1, path, key).Load(), licence.Status, licence.Remove());
            var user = new LicenseUserData(licence.ParseUserData("#858=Ann\n#877=Berg\n#1057=0"));
            Console.WriteLine("licensee {0} {1}, contact {2} {3}, volume {4}", user.FirstName, user.LastName, user.ContactFirstName, user.ContactLastName, user.Volume);
            var manager = bellatra.CreateNetworkCBManager();
            manager.Connect("127.0.0.1", port);
            foreach (IBoxHandle handle in manager.ScanBoxes())
            {
                var box = new BoxHandleWrapper(new BoxContext(), handle);
                Console.WriteLine("scanned box {0} ({1}, {2}), label {3}, serial {4}, at {5}", box.BoxName, box.BoxType, box.ModelInfo, box.Label, box.SerialNumber, box.Uri);
            }

            using (var opened = new CryptoboxHandle(new BoxContext(), bellatra.OpenBox(new Uri("smartos://127.0.0.1:" + port + "/BOX1"), 7)))
                Console.WriteLine("opened box {0}, developer {1}, locked {2}", opened.BoxName, opened.DeveloperId, opened.IsLocked);
        }
    }
}
