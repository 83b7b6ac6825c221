/*
 * Declares P/Invoke bindings to the Win32 registry functions in advapi32, plus the numeric access
 * rights and predefined roots those calls take. A caller picks a root from RegistryHandles, opens
 * or creates a key with a mask built from AccessRights, reads or writes values through the
 * returned handle, then closes it with RegCloseKey. The functions return a Win32 status code as
 * int instead of throwing, and SetLastError keeps the thread's last error readable afterwards.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace App.Core
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each of these
    /// calls.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class RegistryNative
    {
        /// <summary>
        /// Both RegCloseKey overloads bind the same export, one for a raw IntPtr and one for a
        /// Resolver; the reliability contract declares that closing succeeds without corrupting
        /// state, so it may run inside constrained execution regions.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "RegCloseKey"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern int RegCloseKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "RegCloseKey"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern int RegCloseKey(Resolver hKey);

        /// <summary>
        /// With CharSet.Auto and no suffix on the entry point, the marshaler binds the Unicode
        /// export on Unicode Windows; BestFitMapping false stops unmappable characters being
        /// swapped for look-alikes. On success hkResult holds the key and lpdwDisposition is 1 or
        /// 2, matching RegistryKeyDisposition.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegCreateKeyEx")]
        public static extern int RegCreateKeyEx(Resolver hKey, string lpSubKey, Int32 Reserved, string lpClass, Int32 dwOptions, Int32 samDesired, SECURITY_ATTRIBUTES lpSecurityAttributes, out Resolver hkResult, out Int32 lpdwDisposition);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegDeleteKey")]
        public static extern int RegDeleteKey(Resolver hKey, string lpSubKey);

        /// <summary>
        /// samDesired carries a view bit such as KeyWow64_32Key to pick which registry view the key
        /// is deleted from.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegDeleteKeyEx")]
        public static extern int RegDeleteKeyEx(Resolver hKey, string lpSubKey, Int32 samDesired, Int32 Reserved);

        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "RegFlushKey")]
        public static extern int RegFlushKey(Resolver hKey);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegOpenKeyEx")]
        public static extern int RegOpenKeyEx(Resolver hKey, string lpSubKey, Int32 ulOptions, Int32 samDesired, out Resolver hkResult);

        /// <summary>
        /// The Int32[] parameters act as optional out pointers: null skips that field, while a
        /// one-element array receives its value.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegQueryInfoKey")]
        public static extern int RegQueryInfoKey(Resolver hKey, [Out] StringBuilder lpClass, Int32[] lpcbClass, IntPtr lpReserved, ref Int32 lpcSubKeys, Int32[] lpcbMaxSubKeyLen, Int32[] lpcbMaxClassLen, ref Int32 lpcValues, Int32[] lpcbMaxValueNameLen, Int32[] lpcbMaxValueLen, Int32[] lpcbSecurityDescriptor, Int32[] lpftLastWriteTime);

        /// <summary>
        /// lpcbData counts bytes both ways: going in, the buffer size; coming out, the bytes
        /// written. lpType receives a code matching RegistryValueKind.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(Resolver hKey, string lpValueName, Int32[] lpReserved, ref Int32 lpType, [Out] byte[] lpData, ref Int32 lpcbData);

        /// <summary>
        /// The size is still in bytes here, so a 10-char buffer is passed as 20.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(Resolver hKey, string lpValueName, Int32[] lpReserved, ref Int32 lpType, [Out] char[] lpData, ref Int32 lpcbData);

        /// <summary>
        /// The integer overloads read DWord or QWord data straight into a variable, with lpcbData 4
        /// for Int32 and 8 for Int64.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(Resolver hKey, string lpValueName, Int32[] lpReserved, ref Int32 lpType, ref Int32 lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(Resolver hKey, string lpValueName, Int32[] lpReserved, ref Int32 lpType, ref Int64 lpData, ref Int32 lpcbData);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegSetValueEx")]
        public static extern int RegSetValueEx(Resolver hKey, string lpValueName, Int32 Reserved, Int32 dwType, byte[] lpData, Int32 cbData);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegSetValueEx")]
        public static extern int RegSetValueEx(Resolver hKey, string lpValueName, Int32 Reserved, Int32 dwType, ref Int32 lpData, Int32 cbData);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegSetValueEx")]
        public static extern int RegSetValueEx(Resolver hKey, string lpValueName, Int32 Reserved, Int32 dwType, ref Int64 lpData, Int32 cbData);

        /// <summary>
        /// cbData is a byte count that includes the terminating null, so with the Unicode export
        /// "abc" needs (3 + 1) * 2 = 8.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false, EntryPoint = "RegSetValueEx")]
        public static extern int RegSetValueEx(Resolver hKey, string lpValueName, Int32 Reserved, Int32 dwType, string lpData, Int32 cbData);
    }

    /// <summary>
    /// The masks are Int64 while the native calls take an Int32 samDesired, so they must be
    /// narrowed to Int32 before being passed.
    /// </summary>
    [ComVisible(true)]
    internal static class AccessRights
    {
        public const Int64 DeleteAccess = (0x00010000L);
        public const Int64 ReadControlAccess = (0x00020000L);
        public const Int64 WriteDacAccess = (0x00040000L);
        public const Int64 WriteOwnerAccess = (0x00080000L);
        public const Int64 SynchronizeAccess = (0x00100000L);
        public const Int64 StandardRightsRequired = (0x000F0000L);
        public const Int64 StandardRightsRead = ReadControlAccess;
        public const Int64 StandardRightsWrite = ReadControlAccess;
        public const Int64 StandardRightsExecute = ReadControlAccess;
        public const Int64 KeyAllAccess = (0x001F0000L);
        public const Int64 MaxValueMask = (0x0000FFFFL);
        public const Int64 KeyQueryValue = (0x0001L);
        public const Int64 KeySetValue = (0x0002L);
        public const Int64 KeyCreateSubKey = (0x0004L);
        public const Int64 KeyEnumerateSubKeys = (0x0008L);
        public const Int64 KeyNotify = (0x0010L);
        public const Int64 KeyCreateLink = (0x0020L);
        public const Int64 KeyWow64_64Key = (0x0200L);
        public const Int64 KeyWow64_32Key = (0x0100L);
        /// <summary>
        /// Covers both view bits: 0x100 | 0x200 = 0x300.
        /// </summary>
        public const Int64 KeyWow64Mask = (0x0300L);
        /// <summary>
        /// KeyRead is 0x20000 | 0x1 | 0x8 | 0x10 = 0x20019; clearing SynchronizeAccess changes
        /// nothing because that bit is never set here, and KeyExecute ends up equal to it.
        /// </summary>
        public const Int64 KeyRead = (StandardRightsRead | KeyQueryValue | KeyEnumerateSubKeys | KeyNotify) & (~SynchronizeAccess);
        public const Int64 KeyWrite = (StandardRightsWrite | KeySetValue | KeyCreateSubKey) & (~SynchronizeAccess);
        public const Int64 KeyExecute = KeyRead & (~SynchronizeAccess);
        /// <summary>
        /// 0xF0000 | 0x20019 | 0x20006 | 0x20 gives 0xF003F.
        /// </summary>
        public const Int64 KeyAllAccessMask = (StandardRightsRequired | KeyRead | KeyWrite | KeyCreateLink) & (~SynchronizeAccess);
    }

    /// <summary>
    /// Predefined roots as positive Int64 values; each matches a RegistryHive member read as signed
    /// 32-bit, e.g. HKeyCustomOne 0x80000005 equals RegistryHive.CurrentConfig, while
    /// HKeyPerformanceNlsText has no RegistryHive counterpart.
    /// </summary>
    [ComVisible(true)]
    internal static class RegistryHandles
    {
        public const Int64 HKeyClassesRoot = 0x80000000L;
        public const Int64 HKeyCurrentUser = 0x80000001L;
        public const Int64 HKeyLocalMachine = 0x80000002L;
        public const Int64 HKeyUsers = 0x80000003L;
        public const Int64 HKeyPerformanceData = 0x80000004L;
        public const Int64 HKeyPerformanceText = 0x80000050L;
        public const Int64 HKeyPerformanceNlsText = 0x80000060L;
        public const Int64 HKeyCustomOne = 0x80000005L;
        public const Int64 HKeyCustomTwo = 0x80000006L;
        public const Int64 HKeyCustomThree = 0x80000007L;
    }
}
