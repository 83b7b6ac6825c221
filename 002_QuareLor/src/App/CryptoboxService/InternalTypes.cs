/*
 * Declares the internal enums and fixed-layout structs of the App.CryptoboxService namespace: a
 * two-state toggle, sets of numeric limit and size constants, a single marker value, a numeric
 * error-code set, and three structs with Pack = 1 sequential layout. The types hold no behaviour
 * and share no state; they only give names to integers and fix field order and byte size for
 * marshaling. Several enums reuse the same number under different names, so code that compares
 * these values compares numbers, not names.
 */
using System;
using System.Runtime.InteropServices;

namespace App.CryptoboxService
{
    /// <summary>
    /// Disabled is 0, so a default-initialized ToggleState field reads as Disabled.
    /// </summary>
    internal enum ToggleState
    {
        Disabled = 0,
        Enabled = 1
    }

    /// <summary>
    /// Limit1, Limit2, Limit3, Limit5 and Limit6 all equal 1, so at run time they are the same
    /// value: ToString may print any of those names, and a switch cannot list two of them as
    /// separate cases.
    /// </summary>
    internal enum NetworkLimit
    {
        Limit1 = 1,
        Limit2 = 1,
        Limit3 = 1,
        Limit4 = 3000,
        Limit5 = 1,
        Limit6 = 1,
        Limit7 = 2,
        Limit8 = 3,
        Limit9 = 12,
        Limit10 = 16,
        Limit11 = 24
    }

    /// <summary>
    /// Size1, Size2 and Size5 are all 32, Size3 and Size8 are 16, Size4 and Size9 are 6, and Size6
    /// and Size7 are 1; each such group is one value at run time.
    /// </summary>
    internal enum CryptoSize
    {
        Size1 = 32,
        Size2 = 32,
        Size3 = 16,
        Size4 = 6,
        Size5 = 32,
        Size6 = 1,
        Size7 = 1,
        Size8 = 16,
        Size9 = 6
    }

    /// <summary>
    /// Only Set = 1 is named, so default(Marker) is the unnamed value 0.
    /// </summary>
    internal enum Marker
    {
        Set = 1
    }

    /// <summary>
    /// Numbering runs 1 to 92 without 57 and 75, then continues at 256, 513 to 518 and 1024 to
    /// 1026; casting an unlisted number such as 57 still yields an ErrorCode, but Enum.IsDefined
    /// returns false for it.
    /// </summary>
    internal enum ErrorCode
    {
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12,
        Code13 = 13,
        Code14 = 14,
        Code15 = 15,
        Code16 = 16,
        Code17 = 17,
        Code18 = 18,
        Code19 = 19,
        Code20 = 20,
        Code21 = 21,
        Code22 = 22,
        Code23 = 23,
        Code24 = 24,
        Code25 = 25,
        Code26 = 26,
        Code27 = 27,
        Code28 = 28,
        Code29 = 29,
        Code30 = 30,
        Code31 = 31,
        Code32 = 32,
        Code33 = 33,
        Code34 = 34,
        Code35 = 35,
        Code36 = 36,
        Code37 = 37,
        Code38 = 38,
        Code39 = 39,
        Code40 = 40,
        Code41 = 41,
        Code42 = 42,
        Code43 = 43,
        Code44 = 44,
        Code45 = 45,
        Code46 = 46,
        Code47 = 47,
        Code48 = 48,
        Code49 = 49,
        Code50 = 50,
        Code51 = 51,
        Code52 = 52,
        Code53 = 53,
        Code54 = 54,
        Code55 = 55,
        Code56 = 56,
        Code58 = 58,
        Code59 = 59,
        Code60 = 60,
        Code61 = 61,
        Code62 = 62,
        Code63 = 63,
        Code64 = 64,
        Code65 = 65,
        Code66 = 66,
        Code67 = 67,
        Code68 = 68,
        Code69 = 69,
        Code70 = 70,
        Code71 = 71,
        Code72 = 72,
        Code73 = 73,
        Code74 = 74,
        Code76 = 76,
        Code77 = 77,
        Code78 = 78,
        Code79 = 79,
        Code80 = 80,
        Code81 = 81,
        Code82 = 82,
        Code83 = 83,
        Code84 = 84,
        Code85 = 85,
        Code86 = 86,
        Code87 = 87,
        Code88 = 88,
        Code89 = 89,
        Code90 = 90,
        Code91 = 91,
        Code92 = 92,
        Code256 = 256,
        Code513 = 513,
        Code514 = 514,
        Code515 = 515,
        Code516 = 516,
        Code517 = 517,
        Code518 = 518,
        Code1024 = 1024,
        Code1025 = 1025,
        Code1026 = 1026
    }

    /// <summary>
    /// Two consecutive 32-bit unsigned fields, LowPart then HighPart, with no padding: 8 bytes in
    /// all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TimeStamp
    {
        internal uint LowPart;
        internal uint HighPart;
    }

    /// <summary>
    /// Data is marshaled inline as 16 bytes, followed by a uint and an int, so the unmanaged block
    /// is 24 bytes; Length is signed while Flags is not.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct KeyBlob
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Data;
        internal uint Flags;
        internal int Length;
    }

    /// <summary>
    /// Four consecutive uints, Word0 first, giving a 16-byte block with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct QuadWord
    {
        internal uint Word0;
        internal uint Word1;
        internal uint Word2;
        internal uint Word3;
    }
}
