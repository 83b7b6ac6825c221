/*
 * Enumerations of registry roots, open options, value types and view bits, plus small
 * general-purpose value sets; several mirror the numeric constants in RegistryHandles and
 * AccessRights.
 */
using System;

namespace App.Core
{
    internal enum RegistryHive
    {
        /// <summary>
        /// Each hive is the signed 32-bit form of its root handle: ClassesRoot -2147483648 is
        /// 0x80000000, and PerformanceText -2147483568 is 0x80000050.
        /// </summary>
        ClassesRoot = -2147483648,
        CurrentUser = -2147483647,
        LocalMachine = -2147483646,
        Users = -2147483645,
        PerformanceData = -2147483644,
        CurrentConfig = -2147483643,
        PerformanceText = -2147483568,
    }

    /// <summary>
    /// Flags lets options combine with bitwise OR, e.g. Volatile | OpenLink gives 0x09.
    /// </summary>
    [Flags]
    internal enum RegistryOptions
    {
        None = 0x00,
        Volatile = 0x01,
        CreateLink = 0x02,
        BackupRestore = 0x04,
        OpenLink = 0x08,
    }

    internal enum RegistryKeyDisposition
    {
        None = 0,
        CreatedNewKey = 1,
        OpenedExistingKey = 2,
    }

    internal enum RegistryValueKind
    {
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 7,
        QWord = 11,
        None = 0,
        Unknown = -1,
    }

    internal enum Wow64View
    {
        Default = 0,
        /// <summary>
        /// Same bits as AccessRights.KeyWow64_32Key and KeyWow64_64Key, so a view can be OR-ed into
        /// an access mask.
        /// </summary>
        Wow64_32Key = 0x0100,
        Wow64_64Key = 0x0200,
    }

    internal enum Priority
    {
        Low = 1,
        Medium = 2,
        High = 3,
    }

    internal enum Comparison
    {
        Less = -1,
        Equal = 0,
        Greater = 1,
    }

    internal enum Toggle
    {
        Off = 0,
        On = 1,
    }

    internal enum StatusCode
    {
        Started = 100,
        First = 1,
        Third = 3,
        Fifth = 5,
        Seventh = 7,
        Ninth = 9,
        Twelfth = 12,
        Thirteenth = 13,
        Paused = 101,
        Resumed = 102,
        Stopped = 103,
        Aborted = 104,
        Tenth = 10,
        Cancelled = 105,
        Completed = 106,
        Failed = 107,
        TimedOut = 108,
        Blocked = 109,
        Sixteenth = 16,
        Fourth = 4,
        /// <summary>
        /// Deferred and Thirteenth share 13, so they compare equal once cast, and converting 13
        /// back to a name yields only one of them.
        /// </summary>
        Deferred = 13,
        Eighth = 8,
        Idle = 0,
        Sixth = 6,
        Eleventh = 11,
        Fourteenth = 14,
    }

    internal enum Digit
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
    }
}
