/*
 * Reads single string values from an INI-format file through the Win32 GetPrivateProfileString
 * call, using a path fixed at construction; a missing section or key yields the empty default.
 */
namespace App.CryptoboxService {
    using System.Runtime.InteropServices;
    using System.Text;

    class IniFile
    {
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder returnedString, int size, string filePath);
        private string filePath;
        public IniFile(string path) { filePath = path; }
        public string ReadValue(string section, string key)
        {
            // The buffer holds 1024 characters including the terminator, so longer values come
            // back cut to 1023.
            var buffer = new StringBuilder(1024);
            GetPrivateProfileString(section, key, "", buffer, 1024, filePath);
            return buffer.ToString();
        }
    }
}
