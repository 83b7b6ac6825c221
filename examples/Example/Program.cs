using System;
using System.Text;
using QuareLor;
using QuareLor.CBIOS;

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
            }
        }
    }
}
