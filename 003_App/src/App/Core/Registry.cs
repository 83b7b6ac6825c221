using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace App.Core
{
    /// <summary>
    /// An open registry key (HKEY) for RegistryNative; the predefined roots are wrapped without ownership.
    /// </summary>
    internal sealed class Resolver : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal Resolver()
            : base(true)
        {
        }

        internal Resolver(IntPtr existing, bool ownsHandle)
            : base(ownsHandle)
        {
            SetHandle(existing);
        }

        protected override bool ReleaseHandle() => RegistryNative.RegCloseKey(handle) == 0;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal sealed class SECURITY_ATTRIBUTES
    {
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        public int bInheritHandle;
    }

    /// <summary>
    /// An open registry key in one WOW64 view; subkeys are opened in the same view.
    /// </summary>
    internal sealed class Handle : IDisposable
    {
        private const int FileNotFound = 2;
        private const int MoreData = 234;
        private readonly Resolver resolver;
        private readonly Wow64View view;

        internal Handle(Resolver resolver, Wow64View view)
        {
            this.resolver = resolver;
            this.view = view;
        }

        /// <summary>
        /// Null when the subkey does not exist.
        /// </summary>
        internal Handle OpenSubkey(string name, bool writable)
        {
            long access = writable ? AccessRights.KeyRead | AccessRights.KeyWrite : AccessRights.KeyRead;
            int rc = RegistryNative.RegOpenKeyEx(resolver, name, 0, (int)access | (int)view, out Resolver r);

            if (rc == FileNotFound)
                return null;

            Check(rc);
            return new Handle(r, view);
        }

        internal Handle CreateSubkey(string name)
        {
            Check(RegistryNative.RegCreateKeyEx(resolver, name, 0, null, (int)RegistryOptions.None,
                (int)(AccessRights.KeyRead | AccessRights.KeyWrite) | (int)view, null, out Resolver r, out int disposition));
            return new Handle(r, view);
        }

        /// <summary>
        /// Deletes the subkey, which holds no subkeys of its own here (RegistryNative lists none).
        /// </summary>
        internal void DeleteSubkeyTree(string name, bool throwOnMissing)
        {
            int rc = view == Wow64View.Default
                ? RegistryNative.RegDeleteKey(resolver, name)
                : RegistryNative.RegDeleteKeyEx(resolver, name, (int)view, 0);

            if (rc != FileNotFound || throwOnMissing)
                Check(rc);
        }

        /// <summary>
        /// The default (unnamed) value, or null when it is not set.
        /// </summary>
        internal object GetValue()
        {
            int type = 0, size = 0;
            int rc = RegistryNative.RegQueryValueEx(resolver, null, null, ref type, (byte[])null, ref size);

            if (rc == FileNotFound)
                return null;

            byte[] data = new byte[size];
            rc = RegistryNative.RegQueryValueEx(resolver, null, null, ref type, data, ref size);
            if (rc != MoreData)
                Check(rc);

            switch ((RegistryValueKind)type)
            {
                case RegistryValueKind.DWord:
                    return BitConverter.ToInt32(data, 0);
                case RegistryValueKind.QWord:
                    return BitConverter.ToInt64(data, 0);
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    return Encoding.Unicode.GetString(data, 0, size).TrimEnd('\0');
                case RegistryValueKind.MultiString:
                    return Encoding.Unicode.GetString(data, 0, size).TrimEnd('\0').Split('\0');
                default:
                    return data;
            }
        }

        /// <summary>
        /// A null name sets the default value; byte[], int, long and string values are kept as their kinds.
        /// </summary>
        internal void SetValue(string name, object value)
        {
            RegistryValueKind kind;
            byte[] data;

            if (value is byte[] bytes)
            {
                kind = RegistryValueKind.Binary;
                data = bytes;
            }
            else if (value is int i)
            {
                kind = RegistryValueKind.DWord;
                data = BitConverter.GetBytes(i);
            }
            else if (value is long l)
            {
                kind = RegistryValueKind.QWord;
                data = BitConverter.GetBytes(l);
            }
            else
            {
                kind = RegistryValueKind.String;
                data = Encoding.Unicode.GetBytes(Convert.ToString(value) + "\0");
            }

            Check(RegistryNative.RegSetValueEx(resolver, name, 0, (int)kind, data, data.Length));
        }

        public void Dispose() => resolver.Dispose();

        private static void Check(int rc)
        {
            if (rc != 0)
                throw new Win32Exception(rc);
        }
    }

    /// <summary>
    /// Opens keys from paths such as "HKEY_CURRENT_USER\Software\Name"; a path without a known root is read
    /// under HKEY_CURRENT_USER.
    /// </summary>
    internal static class HandleRegistry
    {
        internal static string GetKeyName(string path) => path.TrimEnd('\\').Substring(path.TrimEnd('\\').LastIndexOf('\\') + 1);

        /// <summary>
        /// The key at the full path, read-only, or null when it does not exist.
        /// </summary>
        internal static Handle FindKey(string path)
        {
            using (Handle root = Root(path, Wow64View.Default, out string rest))
                return root.OpenSubkey(rest, false);
        }

        internal static Handle OpenKey(string path) => OpenKey(path, Wow64View.Default);

        /// <summary>
        /// The parent of the key at the path, opened for writing and created when missing.
        /// </summary>
        internal static Handle OpenKey(string path, Wow64View view)
        {
            using (Handle root = Root(path, view, out string rest))
            {
                int cut = rest.TrimEnd('\\').LastIndexOf('\\');
                return root.CreateSubkey(cut < 0 ? "" : rest.Substring(0, cut));
            }
        }

        private static Handle Root(string path, Wow64View view, out string rest)
        {
            int cut = path.IndexOf('\\');
            string first = (cut < 0 ? path : path.Substring(0, cut)).ToUpperInvariant();
            RegistryHive hive;

            if (first == "HKEY_LOCAL_MACHINE" || first == "HKLM")
                hive = RegistryHive.LocalMachine;
            else if (first == "HKEY_CLASSES_ROOT" || first == "HKCR")
                hive = RegistryHive.ClassesRoot;
            else if (first == "HKEY_USERS" || first == "HKU")
                hive = RegistryHive.Users;
            else if (first == "HKEY_CURRENT_CONFIG" || first == "HKCC")
                hive = RegistryHive.CurrentConfig;
            else if (first == "HKEY_CURRENT_USER" || first == "HKCU")
                hive = RegistryHive.CurrentUser;
            else
            {
                rest = path;
                return new Handle(new Resolver(new IntPtr((int)RegistryHive.CurrentUser), false), view);
            }

            rest = cut < 0 ? "" : path.Substring(cut + 1);
            return new Handle(new Resolver(new IntPtr((int)hive), false), view);
        }
    }
}
