/*
 * Defines public box enums and small value structs: a box type with Unknown = -1, model and login
 * codes starting at 1, internal key kinds, a two-byte firmware version and six integer RAM sizes.
 */
using System.Security.Cryptography;
using QuareLor;

namespace QuareLor.CBIOS
{
    public enum BoxType
    {
        Unknown = -1,
        Cbu = 0,
        CbuSc = 1
    }

    /// <summary>
    /// Values start at 1, so default(BoxModelInfo) is the unnamed value 0.
    /// </summary>
    public enum BoxModelInfo
    {
        VERSA = 1, // CBU
        XS = 2,    // CBU-SC
        XL = 3,    // CBU-SC
    }

    public enum BoxLoginInfo
    {
        UserLogin = 1,
        AdminLogin = 2
    }

    internal enum BoxKeyType
    {
        Session = 0,
        Private = 1,
        Fixed = 2
    }

    public struct BoxVersion
    {
        public byte HiFwVersion;
        public byte LowFwVersion;
    };

    public struct BoxRAMSize
    {
        public int Ram;
        public int Ram1;
        public int Ram2;
        public int Ram3;
        public int Ram4;
        public int Ram5;
    };
}
