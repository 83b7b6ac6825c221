using System;
using System.IO;

namespace App.CryptoboxService
{
    /// <summary>
    /// The part's number and string lookups. Numbers come from the table below, each with the caller
    /// whose logic needs that value (or marked free); a string is the neutral placeholder "#" + id
    /// unless the plain settings file QuareLor.settings beside the assembly sets that id.
    /// </summary>
    internal static class ResourceData
    {
        private static readonly int[] Values =
        {
            0,          // 0: Block.cs writes the 0x00 of 65537 with it; loops run while remaining > it
            1,          // 1: Block.cs writes the last 0x01 of 65537; Dispose(GetInt(1) != 0) means Dispose(true)
            3,          // 2: exponent[len - GetInt(2)] = 1 gives 65537 = 01 00 01; (DOType)3 = ExpirationDateRelative
            0,          // 3: unused
            2,          // 4: exponent[len - GetInt(4)] = 0; (BoxLoginInfo)2 = AdminLogin; NumberOfDays reads two words
            0, 0,       // 5, 6: unused
            4,          // 7: NumberOfDays reads GetInt(7) bytes holding two ushorts at 0 and 2
            16,         // 8: fixed password length (free; the stand-in box uses 16-byte passwords)
            0,          // 9: unused
            8,          // 10: BlockTransforms: key length * GetInt(10) = key bits
            0, 0,       // 11, 12: unused
            5,          // 13: (DOType)GetInt(13) = NumberOfDays; also the Counter type code
            13,         // 14: (DOType)GetInt(14) = NetLicense; also the Memory type code
            6, 7, 8, 9, // 15-18: type codes PasswordHash, NetLicense, Binding, GeoLicense (free, distinct)
            16, 17, 18, 19, 20, 21, 22, // 19-25: type codes of the Crypto objects (free, distinct)
            0,          // 26: unused
            1024,       // 27: CDOBase resizes the signature to CryptoHeader.buffer's SizeConst 1024
            20,         // 28: default size of the binding objects (free; the activation is 20 bytes)
            0x46,       // 29: (DoErrors)GetInt(29) for an unanchored zero day count: Expired
            0,          // 30: unused
            20,         // 31: (DOType)GetInt(31) = ClientGeoLicense; activation size 20
            65535,      // 32: NumberOfDays accepts values < GetInt(32) so the ushort cast cannot wrap
            int.MaxValue, // 33: the public "unlimited" count (free, above every day count and not 255)
            0, 0, 0, 0, 0, // 34-38: unused
            21,         // 39: (DOType)GetInt(39) = ServerGeoLicense
            11,         // 40: BlockTransforms: chunk = modulus - 11 (PKCS#1 v1.5 overhead)
            0,          // 41: unused
            32,         // 42: default size of the geo objects (free)
            0,          // 43: unused
            10,         // 44: (DOType)GetInt(44) = Memory
            255,        // 45: BlockTransforms' non-zero filler byte 0xFF; the box reports unlimited licences as 255
            0, 0, 0, 0, 0, 0, 0, // 46-52: unused
            47010,      // 53: default UDP port of the network scanner (free; the stand-in server answers on it)
        };

        internal static int GetInt(int id)
        {
            return Values[id];
        }
    }

    internal static class StringLookup
    {
        private const string SettingsFile = "QuareLor.settings";

        internal static string GetString(int id)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(StringLookup).Assembly.Location), SettingsFile);
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] pair = line.Split(new[] { '=' }, 2);
                    if (pair.Length == 2 && pair[0].Trim() == id.ToString())
                        return pair[1].Trim();
                }
            }
            return "#" + id;
        }

        internal static string Get(int id)
        {
            return GetString(id);
        }
    }

    internal static class StringTable
    {
        internal static string GetString(int id)
        {
            return StringLookup.GetString(id);
        }
    }
}
