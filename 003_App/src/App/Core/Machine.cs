using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.Core
{
    /// <summary>
    /// Machine fingerprints as SHA-256 hashes of facts about this machine: the simplified code uses only the
    /// machine's identity (the OS machine id where there is one, else its name); the full code adds the
    /// processor count and the OS.
    /// </summary>
    internal static class Machine
    {
        internal static byte[] GetLocalMachineCode() =>
            Hash(Identity() + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform + "|" + Environment.Is64BitOperatingSystem);

        internal static byte[] GetLocalMachineCodeSimplified() => Hash(Identity());

        private static string Identity()
        {
            string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
            return id.Length > 0 ? id : Environment.MachineName;
        }

        private static byte[] Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        }
    }
}
