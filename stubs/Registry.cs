// Stand-in for the Windows registry, compiled into MYCCommon only off Windows. It holds the one
// value that Linux keeps too: HKLM\SOFTWARE\Microsoft\Cryptography\MachineGuid, read from
// /etc/machine-id, which is written once at install. Every other key and value is absent.
using System;
using System.IO;

namespace Microsoft.Win32 {
    internal static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey("");
    }

    internal sealed class RegistryKey : IDisposable
    {
        private const string CryptographyKey = @"SOFTWARE\Microsoft\Cryptography";
        private readonly string _path;

        internal RegistryKey(string path)
        {
            _path = path;
        }

        public RegistryKey OpenSubKey(string name)
        {
            string path = _path.Length == 0 ? name : _path + @"\" + name;
            return string.Equals(path, CryptographyKey, StringComparison.OrdinalIgnoreCase) ? new RegistryKey(path) : null;
        }

        public object GetValue(string name)
        {
            if (!string.Equals(_path, CryptographyKey, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(name, "MachineGuid", StringComparison.OrdinalIgnoreCase)
                || !File.Exists("/etc/machine-id"))
                return null;
            return File.ReadAllText("/etc/machine-id").Trim();
        }

        public void Dispose()
        {
        }
    }
}
